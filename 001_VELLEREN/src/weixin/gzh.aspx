<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.gzh" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>微信公众服务号</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="labTitleName" runat="server"></asp:Label></h3>
        <div id="divGZ" runat="server"><img id="img2" runat="server" src="" alt="" /></div>
    </form>
</body>
</html>
