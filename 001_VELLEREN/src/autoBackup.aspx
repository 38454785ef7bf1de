<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.autoBackup" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>自动备份</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
