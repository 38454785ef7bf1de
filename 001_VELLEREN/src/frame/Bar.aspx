<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Frame.Bar" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title></title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/frame.css" />
</head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
