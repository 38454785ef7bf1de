<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.articleShow" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>文章</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <span id="__mt_labBack" runat="server" class="back"><a href="articleList.aspx">返回</a></span>
        <asp:Literal ID="litContent" runat="server"></asp:Literal>
    </form>
</body>
</html>
