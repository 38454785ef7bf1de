<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.SelectClassMode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>选班办理</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div class="block"><asp:LinkButton ID="lbn00" runat="server" CssClass="btn btn-default" Text="修改选班" OnClick="lbn00_Click"></asp:LinkButton></div>
        <div class="block"><asp:LinkButton ID="lbn01" runat="server" CssClass="btn btn-default" Text="直接选班" OnClick="lbn01_Click"></asp:LinkButton></div>
        <div class="block"><asp:LinkButton ID="lbn02" runat="server" CssClass="btn btn-default" Text="一对一开班" OnClick="lbn02_Click"></asp:LinkButton></div>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
