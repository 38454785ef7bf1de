<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Payment.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>支付宝付款</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>订单号：</td><td><asp:Label ID="labOut_trade_no" runat="server"></asp:Label></td></tr>
            <tr><td>金额：</td><td><asp:Label ID="labTotal_fee" runat="server"></asp:Label></td></tr>
            <tr><td>说明：</td><td><asp:Label ID="labBody" runat="server"></asp:Label></td></tr>
        </table>
        <asp:Label ID="labButton" runat="server"></asp:Label>
    </form>
</body>
</html>
