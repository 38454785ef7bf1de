<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.GetUserPhoto" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>员工照片</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
