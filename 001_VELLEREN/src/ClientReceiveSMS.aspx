<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.ClientReceiveSMS" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>短信接收</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
