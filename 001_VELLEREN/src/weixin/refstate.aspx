<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.refstate" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>微信绑定状态</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnAcc" runat="server" Text="重计学员绑定状态" OnClick="btnAcc_Click" />
        <asp:Button ID="btnUserAcc" runat="server" Text="重计员工绑定状态" OnClick="btnUserAcc_Click" />
        <asp:Label ID="labMsg" runat="server"></asp:Label>
    </form>
</body>
</html>
