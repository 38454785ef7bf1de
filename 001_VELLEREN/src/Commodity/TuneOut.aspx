<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Commodity.TuneOut" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>调拨</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <a href="TuneOutList.aspx">调拨记录</a>
        条码：<asp:TextBox ID="tbxBarcode" runat="server" Width="120px"></asp:TextBox>
        分类：<asp:DropDownList ID="ddlCommodityType" runat="server" AutoPostBack="True" DataTextField="CommodityTypeName" DataValueField="CommodityTypeID" OnSelectedIndexChanged="ddlCommodityType_SelectedIndexChanged"></asp:DropDownList>
        商品：<asp:DropDownList ID="ddlCommodity" runat="server" DataTextField="CommodityName" DataValueField="CommodityID"></asp:DropDownList>
        仓库：<asp:DropDownList ID="ddlStoreroom" runat="server" DataTextField="StoreroomName" DataValueField="StoreroomID"></asp:DropDownList>
        <asp:Button ID="btnGoto" runat="server" Text="查 询" OnClick="btnGoto_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StoCommodityID" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="CommodityName" HeaderText="商品" />
                <asp:BoundField DataField="StoreroomName" HeaderText="仓库" />
                <asp:BoundField DataField="Amount" HeaderText="库存" DataFormatString="{0:0}" />
                <asp:BoundField DataField="PurchasePrice" HeaderText="进价" DataFormatString="{0:0.00}" />
                <asp:HyperLinkField Text="调拨" DataNavigateUrlFields="StoCommodityID" DataNavigateUrlFormatString="PostTuneOut.aspx?StoCommodityID={0}" HeaderText="调拨" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
