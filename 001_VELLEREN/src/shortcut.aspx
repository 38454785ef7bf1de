<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Shortcut" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>桌面快捷方式</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
