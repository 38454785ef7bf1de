<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.StuCoupon" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>我的优惠券</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <span id="__mt_labBack" runat="server" class="back"><a href="CouponList.aspx">领优惠券</a></span>
        <asp:Repeater ID="Repeater1" runat="server" OnItemDataBound="Repeater1_ItemDataBound">
            <ItemTemplate>
                <div id="divImage" runat="server" class="coupon"></div>
                <div id="divText" runat="server" class="coupon">券号 <%# Eval("CouponID") %> ￥<%# Eval("AmountOfMoney", "{0:f2}") %>（满 <%# Eval("MaxBuyMoney", "{0:f2}") %> 可用）</div>
                <p><%# Eval("StartDate", "{0:yyyy-MM-dd}") %> 至 <%# Eval("EndDate", "{0:yyyy-MM-dd}") %></p>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
