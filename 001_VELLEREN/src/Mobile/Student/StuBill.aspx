<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.StuBill" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>我的账单</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="Form1" runat="server">
        <div id="face" runat="server"></div>
        <asp:Label ID="labName" runat="server"></asp:Label> <asp:Label ID="labSchoolName" runat="server"></asp:Label>
        <span id="__mt_labBack" runat="server" class="back"><a href="index.aspx">返回</a></span>
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <p><asp:ImageButton ID="ibnSelect" runat="server" CommandName="Select" CommandArgument='<%# Eval("BillID") %>' />
                    <%# Eval("BillID") %> <%# Eval("DateAndTime") %> <%# Eval("Payables") %>
                    <asp:HyperLink ID="hlkState" runat="server"></asp:HyperLink> <asp:HyperLink ID="hlkCode" runat="server" Visible="false" Text="支付"></asp:HyperLink>
                    <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("BillID") %>' Text="删除"></asp:LinkButton></p>
                <asp:Panel ID="plItem" runat="server"></asp:Panel>
            </ItemTemplate>
        </asp:Repeater>
        <asp:GridView ID="gvItems" runat="server"></asp:GridView>
    </form>
</body>
</html>
