<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.SendBug" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>发送错误报告</title>
</head>
<body>
    <form id="Form1" runat="server">
    </form>
</body>
</html>
