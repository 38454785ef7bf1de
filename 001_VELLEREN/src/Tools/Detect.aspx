<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Tools.Detect" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>网络检测</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
