<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.WeiXin.VoucherCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>红包核销码</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <span id="__mt_labBack" runat="server" class="back"><a href="Voucher.aspx">返回</a></span>
        <p><img src='VoucherCode.aspx?code=1&amp;VoucherID=<%= Request.QueryString["VoucherID"] %>' alt="" /></p>
        <p>核销码：<asp:Label ID="labCode" runat="server"></asp:Label></p>
    </form>
</body>
</html>
