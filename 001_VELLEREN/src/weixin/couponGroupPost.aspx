<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.couponGroupPost" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>微信优惠券</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>主题：</td><td><asp:TextBox ID="tbxCouponGroupName" runat="server" MaxLength="100" Width="300px"></asp:TextBox></td></tr>
            <tr><td>封面图片：</td><td><asp:TextBox ID="tbxImage1" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr><td>领取成功图片：</td><td><asp:TextBox ID="tbxImage2" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr><td>领取失败图片：</td><td><asp:TextBox ID="tbxImage3" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr><td>开始日期：</td><td><asp:TextBox ID="tbxStartDate" runat="server"></asp:TextBox></td></tr>
            <tr><td>结束日期：</td><td><asp:TextBox ID="tbxEndDate" runat="server"></asp:TextBox></td></tr>
            <tr><td>面额：</td><td><asp:TextBox ID="tbxAmountOfMoney" runat="server"></asp:TextBox></td></tr>
            <tr><td>满额可用：</td><td><asp:TextBox ID="tbxMaxBuyMoney" runat="server"></asp:TextBox></td></tr>
            <tr><td>张数：</td><td><asp:TextBox ID="tbxAmount" runat="server"></asp:TextBox></td></tr>
            <tr><td>领取方式：</td><td><asp:DropDownList ID="ddlTakeType" runat="server">
                    <asp:ListItem Value="0">微信/内部发放</asp:ListItem>
                    <asp:ListItem Value="1">微信</asp:ListItem>
                    <asp:ListItem Value="2">内部发放</asp:ListItem>
                </asp:DropDownList></td></tr>
            <tr><td>说明：</td><td><asp:TextBox ID="tbxRemark" runat="server" TextMode="MultiLine" Rows="3" Width="300px"></asp:TextBox></td></tr>
            <tr><td>排序：</td><td><asp:TextBox ID="tbxOrders" runat="server" Width="60px"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
                <span id="__mt_labBack" runat="server" class="back"><a href="couponGroupList.aspx">返回</a></span></td></tr>
        </table>
    </form>
</body>
</html>
