<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.frame.Exit" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>退出系统</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/frame.css" />
</head>
<body>
    <form id="form1" runat="server">
        <p><asp:Label ID="labMessage" runat="server"></asp:Label></p>
        <p><a href="../Login.aspx" target="_top">重新登录</a></p>
    </form>
</body>
</html>
