<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.WeiXin.VoucherManage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>红包活动</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Image ID="imgIco" runat="server" />
        <table>
            <tr><td>活动名称：</td><td><asp:TextBox ID="tbxVoucherGroupName" runat="server"></asp:TextBox></td></tr>
            <tr><td>标题：</td><td><asp:TextBox ID="tbxVoucherGroupName0" runat="server"></asp:TextBox></td></tr>
            <tr><td>说明：</td><td><asp:TextBox ID="tbxVoucherGroupName1" runat="server"></asp:TextBox></td></tr>
            <tr><td>金额：</td><td><asp:TextBox ID="tbxVoucherGroupName2" runat="server"></asp:TextBox></td></tr>
            <tr><td>份数：</td><td><asp:TextBox ID="tbxVoucherGroupName3" runat="server"></asp:TextBox></td></tr>
            <tr><td>开始日期：</td><td><asp:TextBox ID="tbxVoucherGroupName4" runat="server"></asp:TextBox></td></tr>
            <tr><td>结束日期：</td><td><asp:TextBox ID="tbxVoucherGroupName5" runat="server"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnPost" runat="server" Text="保 存" /></td></tr>
        </table>
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block"><%# Eval("VoucherGroupName") %> ￥<%# Eval("Money", "{0:f2}") %> 已领 <%# Eval("Progress") %>/<%# Eval("Amount") %></div>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
