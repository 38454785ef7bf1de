<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.signIn_readme" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>微信签到</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <p>学员在微信中打开签到页签到：<asp:HyperLink ID="hlkUrl" runat="server" NavigateUrl="signIn.aspx" Target="_blank">微信签到</asp:HyperLink></p>
    </form>
</body>
</html>
