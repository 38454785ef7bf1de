<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.StuFileShow" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员档案查看</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
