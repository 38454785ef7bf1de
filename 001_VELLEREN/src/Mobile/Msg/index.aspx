<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Msg.index" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>消息</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Literal ID="litHtml" runat="server"></asp:Literal>
    </form>
</body>
</html>
