<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Tools.StudentBox" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>选择学员</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <iframe src="StudentList.aspx" frameborder="0" style="width: 100%; height: 560px;"></iframe>
</body>
</html>
