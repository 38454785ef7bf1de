<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.dz_BillDetails" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>收款明细</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
        <asp:Label ID="labTitle" runat="server"></asp:Label>
        <table class="mt-tablecol">
            <tr><th>付款方式</th><th>收款金额</th></tr>
            <asp:Repeater ID="repAll" runat="server" OnItemCommand="repAll_ItemCommand" OnItemDataBound="repAll_ItemDataBound">
                <ItemTemplate>
                    <tr><td><asp:LinkButton ID="lbnSelect" runat="server" CommandName="Select" CommandArgument='<%# Eval("PayMethodID") %>' Text='<%# Eval("PayMethodName") %>'></asp:LinkButton></td>
                        <td><asp:Label ID="labPay" runat="server" Text='<%# Eval("PayMoney", "{0:0.00}") %>'></asp:Label></td></tr>
                </ItemTemplate>
            </asp:Repeater>
        </table>
        <table class="mt-tablecol">
            <asp:Repeater ID="repBlock" runat="server">
                <ItemTemplate>
                    <tr><td><%# Eval("DateAndTime", "{0:HH:mm}") %></td><td><%# Eval("StudentName") %>（<%# Eval("StudentID") %>）</td><td><%# Eval("PaymentTypeName") %></td><td><%# Eval("PayMethodName") %></td><td><%# Eval("PayMoney", "{0:0.00}") %></td></tr>
                </ItemTemplate>
            </asp:Repeater>
        </table>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
