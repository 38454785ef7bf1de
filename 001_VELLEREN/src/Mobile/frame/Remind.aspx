<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.frame.Remind" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>提醒</title>
</head>
<body>
    <form id="form1" runat="server">
        <a href="index.aspx">首页</a>
    </form>
</body>
</html>
