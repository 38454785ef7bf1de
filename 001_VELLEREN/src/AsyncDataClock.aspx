<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.AsyncDataClock" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>异步数据时钟</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
