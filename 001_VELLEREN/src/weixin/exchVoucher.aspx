<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.WeiXin.exchVoucher" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>红包核销</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" />
    </form>
</body>
</html>
