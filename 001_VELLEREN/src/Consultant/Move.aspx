<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Consultant.Move" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>潜在学员转移</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <table class="form">
            <tr><th>转移给</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlUser" /></td></tr>
            <tr><th>校区</th><td><asp:DropDownList ID="ddlSchoolChange" runat="server"><asp:ListItem Value="0">不变</asp:ListItem><asp:ListItem Value="1">转到该员工的校区</asp:ListItem></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="转 移" OnClick="btnPost_Click" />
        <asp:Label ID="labMsg" runat="server"></asp:Label>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
