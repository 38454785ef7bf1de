<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.HtmlBox.callftp" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>图片空间</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
