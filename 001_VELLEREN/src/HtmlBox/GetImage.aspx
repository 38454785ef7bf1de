<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.HtmlBox.GetImage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>图片</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
