<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.CouponList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>优惠券列表</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <span id="__mt_labBack1" runat="server" class="back"><a href="StuCoupon.aspx">我的优惠券</a></span>
        <asp:Literal ID="litMsg" runat="server"></asp:Literal>
        <asp:Repeater ID="Repeater1" runat="server" OnItemDataBound="Repeater1_ItemDataBound">
            <ItemTemplate>
                <a href='CouponList.aspx?action=add&amp;id=<%# Eval("CouponGroupID") %>'>
                    <div id="divImage" runat="server" class="coupon"></div>
                    <div id="divText" runat="server" class="coupon"><%# Eval("CouponGroupName") %> ￥<%# Eval("AmountOfMoney", "{0:f2}") %>（满 <%# Eval("MaxBuyMoney", "{0:f2}") %> 可用）</div>
                </a>
                <p><%# Eval("StartDate", "{0:yyyy-MM-dd}") %> 至 <%# Eval("EndDate", "{0:yyyy-MM-dd}") %>，剩 <%# (int)Eval("Amount") - (int)Eval("Progress") %> 张</p>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
