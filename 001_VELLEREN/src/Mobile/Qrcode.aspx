<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Qrcode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>二维码</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <div class="block">手机版：<br /><asp:Image ID="imgQrcode1" runat="server" /></div>
        <div class="block">手机客户端：<br /><asp:Image ID="imgQrcode2" runat="server" /></div>
    </form>
</body>
</html>
