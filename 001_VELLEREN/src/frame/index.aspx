<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Frame.Index" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/frame.css" />
</head>
<body></body>
</html>
