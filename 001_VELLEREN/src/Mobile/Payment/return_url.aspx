<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Payment.Return_Url" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>支付宝付款结果</title>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>验证结果：</td><td><asp:Label ID="lbVerify" runat="server"></asp:Label></td></tr>
            <tr><td>支付宝交易号：</td><td><asp:Label ID="lbTrade_no" runat="server"></asp:Label></td></tr>
            <tr><td>订单号：</td><td><asp:Label ID="lbOut_trade_no" runat="server"></asp:Label></td></tr>
            <tr><td>金额：</td><td><asp:Label ID="lbTotal_fee" runat="server"></asp:Label></td></tr>
            <tr><td>商品名称：</td><td><asp:Label ID="lbSubject" runat="server"></asp:Label></td></tr>
            <tr><td>说明：</td><td><asp:Label ID="lbBody" runat="server"></asp:Label></td></tr>
            <tr><td>买家帐号：</td><td><asp:Label ID="lbBuyer_email" runat="server"></asp:Label></td></tr>
            <tr><td>交易状态：</td><td><asp:Label ID="lbTrade_status" runat="server"></asp:Label></td></tr>
        </table>
    </form>
</body>
</html>
