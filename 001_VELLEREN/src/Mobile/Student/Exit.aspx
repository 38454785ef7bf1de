<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.Exit" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>退出</title>
</head>
<body>
    <form id="form1" runat="server">
        <p><asp:Label ID="labMessage" runat="server"></asp:Label></p>
        <a href="../Login.aspx">重新登录</a>
    </form>
</body>
</html>
