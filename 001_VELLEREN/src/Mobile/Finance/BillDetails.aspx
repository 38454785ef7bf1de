<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Finance.BillDetails" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>收款明细</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <h3><asp:Label ID="labTitle" runat="server"></asp:Label></h3>
        <asp:Repeater ID="repAll" runat="server" OnItemCommand="repAll_ItemCommand" OnItemDataBound="repAll_ItemDataBound">
            <ItemTemplate>
                <div class="block"><asp:Label ID="labPay" runat="server" Text='<%# Eval("PayMethodName") %>'></asp:Label> <asp:LinkButton ID="lbnSelect" runat="server" CommandName="Select" CommandArgument='<%# Eval("PayMethodID") %>' Text="明细"></asp:LinkButton> <%# Eval("PayMoney", "{0:0.00}") %></div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Repeater ID="repBlock" runat="server">
            <ItemTemplate>
                <div class="block"><%# Eval("StudentID") %> <%# Eval("StudentName") %> <%# Eval("PaymentTypeName") %> <%# Eval("PayMethodName") %> <%# Eval("PayMoney", "{0:0.00}") %> <%# Eval("DateAndTime", "{0:HH:mm}") %></div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
