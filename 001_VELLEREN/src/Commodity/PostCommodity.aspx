<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Commodity.PostCommodity" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>商品</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:Ann ID="Ann1" runat="server" />
        <table>
            <tr><td>名称：</td><td><asp:TextBox ID="tbxCommodityName" runat="server" MaxLength="100"></asp:TextBox></td></tr>
            <tr><td>分类：</td><td><asp:DropDownList ID="ddlCommodityType" runat="server" DataTextField="CommodityTypeName" DataValueField="CommodityTypeID"></asp:DropDownList> <a href="CommodityType.aspx">分类管理</a></td></tr>
            <tr><td>单位：</td><td><asp:DropDownList ID="ddlUnit" runat="server" DataTextField="UnitName" DataValueField="UnitName"></asp:DropDownList> <a href="Unit.aspx">单位管理</a></td></tr>
            <tr><td>进价：</td><td><asp:TextBox ID="tbxPurchasePrice" runat="server">0</asp:TextBox></td></tr>
            <tr><td>售价：</td><td><asp:TextBox ID="tbxUnitPrice" runat="server">0</asp:TextBox></td></tr>
            <tr><td>规格：</td><td><asp:TextBox ID="tbxSpecification" runat="server"></asp:TextBox></td></tr>
            <tr><td>库存警示数：</td><td><asp:TextBox ID="tbxWarnAmount" runat="server">0</asp:TextBox></td></tr>
            <tr><td>积分兑换：</td><td><asp:DropDownList ID="ddlAllowPoints" runat="server">
                <asp:ListItem Value="0">不允许</asp:ListItem>
                <asp:ListItem Value="1">允许</asp:ListItem>
            </asp:DropDownList> 积分：<asp:TextBox ID="tbxPoints" runat="server" Width="60px">0</asp:TextBox></td></tr>
            <tr><td>状态：</td><td><asp:DropDownList ID="ddlLockState" runat="server">
                <asp:ListItem Value="0">锁定</asp:ListItem>
                <asp:ListItem Value="1">启用</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><td>条码：</td><td><asp:TextBox ID="tbxBarcode" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr><td>备注：</td><td><asp:TextBox ID="tbxRemark" runat="server" TextMode="MultiLine"></asp:TextBox></td></tr>
        </table>
        <asp:Button ID="btnAdd" runat="server" Text="保 存" OnClick="btnAdd_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="Commodity.aspx">返回</a></span>
    </form>
</body>
</html>
