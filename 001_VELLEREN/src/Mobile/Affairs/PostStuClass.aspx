<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Affairs.PostStuClass" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/Mobile/User_Col/col_StuControlPanel.ascx" TagPrefix="uc" TagName="col_StuControlPanel" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<%@ Register Src="~/UserCol/QuantifiedCol.ascx" TagPrefix="uc" TagName="QuantifiedCol" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>学员选班</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <uc:col_StuControlPanel ID="col_StuControlPanel1" runat="server" />
        <uc:Ann ID="Ann1" runat="server" />
        <asp:FormView ID="fvClass" runat="server">
            <ItemTemplate>
                <p>班级：<%# Eval("ClassName") %>（<%# Eval("ClassID") %>） 科目：<%# Eval("CourseName") %> 校区：<%# Eval("SchoolName") %></p>
            </ItemTemplate>
        </asp:FormView>
        <table class="form">
            <tr><th>课时</th><td><uc:QuantifiedCol ID="QuantifiedCol1" runat="server" /></td></tr>
            <tr><th>状态</th><td><asp:DropDownList ID="ddlScState" runat="server"><asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="2">插班</asp:ListItem><asp:ListItem Value="3">转班</asp:ListItem><asp:ListItem Value="4">休学</asp:ListItem><asp:ListItem Value="5">退班</asp:ListItem><asp:ListItem Value="6">弃学</asp:ListItem><asp:ListItem Value="0">离班</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><th>续报</th><td><asp:DropDownList ID="ddlContinueReg" runat="server"><asp:ListItem Value="1">新增</asp:ListItem><asp:ListItem Value="2">续报</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr><th>报名点</th><td><asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
            <tr><th></th><td><asp:CheckBox ID="cbxSMS" runat="server" Text="发送短信" /></td></tr>
        </table>
        <asp:Button ID="btnSave" runat="server" Text="保 存" OnClick="btnSave_Click" />
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
