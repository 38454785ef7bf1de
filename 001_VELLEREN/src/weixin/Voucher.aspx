<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.WeiXin.Voucher" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>红包</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Image ID="imgIco" runat="server" />
        <div id="divHB" runat="server">暂无可领的红包。</div>
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block"><%# Eval("VoucherGroupName") %> ￥<%# Eval("Money", "{0:f2}") %>
                    <asp:LinkButton ID="lbnAdd" runat="server" CommandName="Add" CommandArgument='<%# Eval("VoucherGroupID") %>' Text="领取"></asp:LinkButton></div>
            </ItemTemplate>
        </asp:Repeater>
        <div id="divMyHB" runat="server" visible="false">
            <asp:Repeater ID="repHongBao" runat="server" OnItemCommand="repHongBao_ItemCommand" OnItemDataBound="repHongBao_ItemDataBound">
                <ItemTemplate>
                    <div class="block"><a href='VoucherCode.aspx?VoucherID=<%# Eval("VoucherID") %>'><%# Eval("VoucherGroupName") %> ￥<%# Eval("Money", "{0:f2}") %></a></div>
                </ItemTemplate>
            </asp:Repeater>
        </div>
    </form>
</body>
</html>
