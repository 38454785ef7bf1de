<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Tools.EnvironInfo" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>运行环境</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="labInfo" runat="server"></asp:Label>
        <asp:Button ID="btnPost" runat="server" Text="重新绑定" OnClick="btnPost_Click" />
    </form>
</body>
</html>
