<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.couponGroupList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>微信优惠券</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:HyperLink ID="hlkUrl" runat="server" NavigateUrl="~/Mobile/Student/CouponList.aspx" Target="_blank" Text="领券页"></asp:HyperLink>
        <asp:HyperLink ID="hlkMyUrl" runat="server" NavigateUrl="~/Mobile/Student/StuCoupon.aspx" Target="_blank" Text="我的优惠券页"></asp:HyperLink>
        <asp:Button ID="btnAdd" runat="server" Text="新增优惠券" PostBackUrl="couponGroupPost.aspx" />
        <asp:Button ID="btnClear" runat="server" Text="刷 新" OnClick="btnClear_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="CouponGroupID" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="CouponGroupID" HeaderText="编号" />
                <asp:HyperLinkField DataTextField="CouponGroupName" DataNavigateUrlFields="CouponGroupID" DataNavigateUrlFormatString="couponGroupPost.aspx?CouponGroupID={0}" HeaderText="主题" />
                <asp:BoundField DataField="AmountOfMoney" HeaderText="面额" DataFormatString="{0:f2}" />
                <asp:BoundField DataField="MaxBuyMoney" HeaderText="满额可用" DataFormatString="{0:f2}" />
                <asp:BoundField DataField="Amount" HeaderText="张数" />
                <asp:BoundField DataField="Progress" HeaderText="已领" />
                <asp:TemplateField HeaderText="领取方式"><ItemTemplate><%# GetTakeType(Eval("TakeType")) %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="StartDate" HeaderText="开始日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="EndDate" HeaderText="结束日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
