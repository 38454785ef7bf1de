<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Tools.signin_awm" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>微信签到二维码</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr id="tr11" runat="server"><td><asp:Image ID="imgTwoCode" runat="server" AlternateText="微信扫码签到" /></td></tr>
        </table>
    </form>
</body>
</html>
