<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.dz_FeeDay" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>当日收款</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
        <asp:Label ID="labDateAndTime" runat="server"></asp:Label>
        <asp:Button ID="btnUp" runat="server" Text="前一天" OnClick="btnUp_Click" />
        <asp:Button ID="btnShow" runat="server" Text="今 天" OnClick="btnShow_Click" />
        <asp:Button ID="btnDown" runat="server" Text="后一天" OnClick="btnDown_Click" />
        <table class="mt-tablecol">
            <tr><th>工号</th><th>收款人</th><th>收款金额</th></tr>
            <asp:Repeater ID="repBlock" runat="server">
                <ItemTemplate>
                    <tr><td><%# Eval("UserID") %></td><td><a href='dz_BillDetails.aspx?UserID=<%# Eval("UserID") %>&amp;today=<%# Server.UrlEncode(Request.QueryString["today"]) %>'><%# Eval("TrueName") %></a></td><td><%# Eval("PayMoney", "{0:0.00}") %></td></tr>
                </ItemTemplate>
            </asp:Repeater>
        </table>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
