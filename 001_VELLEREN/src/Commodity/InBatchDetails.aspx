<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Commodity.InBatchDetails" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>入库明细</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        条码：<asp:TextBox ID="tbxBarcode" runat="server" Width="120px"></asp:TextBox>
        分类：<asp:DropDownList ID="ddlCommodityType" runat="server" AutoPostBack="True" DataTextField="CommodityTypeName" DataValueField="CommodityTypeID" OnSelectedIndexChanged="ddlCommodityType_SelectedIndexChanged"></asp:DropDownList>
        商品：<asp:DropDownList ID="ddlCommodity" runat="server" DataTextField="CommodityName" DataValueField="CommodityID"></asp:DropDownList>
        仓库：<asp:DropDownList ID="ddlStoreroom" runat="server" DataTextField="StoreroomName" DataValueField="StoreroomID"></asp:DropDownList>
        日期：<asp:TextBox ID="tbxStartDate" runat="server" Width="80px"></asp:TextBox> 至 <asp:TextBox ID="tbxEndDate" runat="server" Width="80px"></asp:TextBox>
        <asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="BatchItemID" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="BatchID" HeaderText="单号" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" />
                <asp:BoundField DataField="CommodityName" HeaderText="商品" />
                <asp:BoundField DataField="Barcode" HeaderText="条码" />
                <asp:BoundField DataField="StoreroomName" HeaderText="仓库" />
                <asp:BoundField DataField="PurchasePrice" HeaderText="单价" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Amount" HeaderText="数量" />
                <asp:BoundField DataField="UnitName" HeaderText="单位" />
                <asp:BoundField DataField="TotalPrice" HeaderText="金额" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="ProviderName" HeaderText="供应商" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
