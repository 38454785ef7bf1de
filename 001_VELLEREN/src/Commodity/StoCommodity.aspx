<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Commodity.StoCommodity" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>库存</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        条码：<asp:TextBox ID="tbxBarcode" runat="server" Width="120px"></asp:TextBox>
        分类：<asp:DropDownList ID="ddlCommodityType" runat="server" AutoPostBack="True" DataTextField="CommodityTypeName" DataValueField="CommodityTypeID" OnSelectedIndexChanged="ddlCommodityType_SelectedIndexChanged"></asp:DropDownList>
        商品：<asp:DropDownList ID="ddlCommodity" runat="server" DataTextField="CommodityName" DataValueField="CommodityID"></asp:DropDownList>
        仓库：<asp:DropDownList ID="ddlStoreroom" runat="server" DataTextField="StoreroomName" DataValueField="StoreroomID"></asp:DropDownList>
        <asp:Button ID="btnGoto" runat="server" Text="查 询" OnClick="btnGoto_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="CommodityID" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="CommodityName" HeaderText="商品" />
                <asp:BoundField DataField="Barcode" HeaderText="条码" />
                <asp:BoundField DataField="StoreroomName" HeaderText="仓库" />
                <asp:BoundField DataField="StoCommodity_Amount" HeaderText="库存" DataFormatString="{0:0}" />
                <asp:BoundField DataField="UnitName" HeaderText="单位" />
                <asp:BoundField DataField="Amount" HeaderText="总库存" DataFormatString="{0:0}" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <asp:GridView ID="gvItems" runat="server" AutoGenerateColumns="False"></asp:GridView>
    </form>
</body>
</html>
