<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Affairs.EditStuClass" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/Mobile/User_Col/col_StuControlPanel.ascx" TagPrefix="uc" TagName="col_StuControlPanel" %>
<%@ Register Src="~/UserCol/EditQuantifiedCol.ascx" TagPrefix="uc" TagName="EditQuantifiedCol" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>选班办理</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <uc:col_StuControlPanel ID="col_StuControlPanel1" runat="server" />
        <table id="tabPost" runat="server" class="form">
            <tr><th>已选班级</th><td><asp:DropDownList ID="ddlClass" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClass_SelectedIndexChanged"></asp:DropDownList>
                <asp:DropDownList ID="ddlScState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlScState_SelectedIndexChanged"><asp:ListItem Value="True">在读</asp:ListItem><asp:ListItem Value="False">全部</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>课时</th><td><uc:EditQuantifiedCol ID="EditQuantifiedCol1" runat="server" Visible="false" /></td></tr>
            <tr><th>类型</th><td><asp:DropDownList ID="ddlContinueReg" runat="server"><asp:ListItem Value="-1">待定</asp:ListItem><asp:ListItem Value="0">试听</asp:ListItem><asp:ListItem Value="1">新增</asp:ListItem><asp:ListItem Value="2">续报</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:FormView ID="fvClass" runat="server">
            <ItemTemplate>
                <div class="block">班级：<%# Eval("ClassName") %>（<%# Eval("ClassID") %>） <%# Eval("TeacherName") %> <%# Eval("TimeRule") %> 人数：<%# Eval("StuCount") %>/<%# Eval("PlanCount") %></div>
            </ItemTemplate>
        </asp:FormView>
        <asp:Button ID="btnSubmit" runat="server" Text="保 存" OnClick="btnSubmit_Click" />
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
