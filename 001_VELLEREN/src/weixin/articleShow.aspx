<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.articleShow" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Literal ID="litContent" runat="server"></asp:Literal>
    </form>
</body>
</html>
