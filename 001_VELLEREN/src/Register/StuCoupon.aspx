<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.StuCoupon" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员优惠券</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        优惠券：<asp:DropDownList ID="ddlCoupon" runat="server" DataTextField="CouponGroupName" DataValueField="CouponGroupID"></asp:DropDownList>
        <asp:Button ID="btnAdd" runat="server" Text="发 放" OnClick="btnAdd_Click" />
        <asp:Literal ID="litMsg" runat="server"></asp:Literal>
        <asp:Repeater ID="Repeater1" runat="server" OnItemDataBound="Repeater1_ItemDataBound" OnItemCommand="Repeater1_ItemCommand">
            <ItemTemplate>
                <div class='<%# CouponStateStyle(Eval("State"), Eval("EndDate")) %>'>
                    <div id="divImage" runat="server" class="cover"></div>
                    <div id="divText" runat="server">￥<%# Eval("AmountOfMoney", "{0:0.##}") %>（满 <%# Eval("MaxBuyMoney", "{0:0.##}") %> 可用）</div>
                    <%# Eval("StartDate", "{0:yyyy-MM-dd}") %> 至 <%# Eval("EndDate", "{0:yyyy-MM-dd}") %> <%# CouponState(Eval("State"), Eval("EndDate")) %>
                    <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("CouponID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                </div>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
