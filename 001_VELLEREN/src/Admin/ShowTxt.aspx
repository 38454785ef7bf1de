<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.ShowTxt" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>日志文件</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
