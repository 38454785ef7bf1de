<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.SignlnTest" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>签到时段测试</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
