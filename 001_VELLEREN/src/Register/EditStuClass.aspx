<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.EditStuClass" %>
<%@ Register Src="~/UserCol/EditQuantifiedCol.ascx" TagPrefix="uc" TagName="EditQuantifiedCol" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>修改选班</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table class="form">
            <tr><th>选班</th><td><asp:DropDownList ID="ddlScState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlScState_SelectedIndexChanged"><asp:ListItem Value="True">在班的</asp:ListItem><asp:ListItem Value="False">全部</asp:ListItem></asp:DropDownList>
                <asp:DropDownList ID="ddlClass" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClass_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><th>班级</th><td><asp:FormView ID="fvClass" runat="server"><ItemTemplate><%# Eval("ClassName") %> <%# Eval("TeacherName") %> <%# Eval("StartDate", "{0:yyyy-MM-dd}") %> <%# Eval("StuCount") %>/<%# Eval("PlanCount") %></ItemTemplate></asp:FormView></td></tr>
            <tr><th>课时</th><td><uc:EditQuantifiedCol ID="EditQuantifiedCol1" runat="server" Visible="false" /></td></tr>
            <tr><th>类型</th><td><asp:DropDownList ID="ddlContinueReg" runat="server"><asp:ListItem Value="1">新增</asp:ListItem><asp:ListItem Value="2">续报</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnSubmit" runat="server" Text="保 存" OnClick="btnSubmit_Click" />
    </form>
</body>
</html>
