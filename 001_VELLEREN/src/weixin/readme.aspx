<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.readme" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>微信接入说明</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <p>服务器地址：<%= baseUrl %>weixin/valid.aspx</p>
        <p>自动登录地址：<%= baseUrl %>weixin/autoLogin.aspx</p>
        <p>支付目录：<%= baseUrl %>weixin/</p>
    </form>
</body>
</html>
