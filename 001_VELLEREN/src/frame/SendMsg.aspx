<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.frame.SendMsg" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
