<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Commodity.Commodity" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>商品</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        条码：<asp:TextBox ID="tbxBarcode" runat="server" Width="120px"></asp:TextBox>
        分类：<asp:DropDownList ID="ddlCommodityType" runat="server" AutoPostBack="True" DataTextField="CommodityTypeName" DataValueField="CommodityTypeID" OnSelectedIndexChanged="ddlCommodityType_SelectedIndexChanged"></asp:DropDownList>
        商品：<asp:DropDownList ID="ddlCommodity" runat="server" DataTextField="CommodityName" DataValueField="CommodityID"></asp:DropDownList>
        <asp:Button ID="btnGoto" runat="server" Text="查 询" OnClick="btnGoto_Click" />
        <asp:Button ID="btnAdd" runat="server" Text="新 增" OnClick="btnAdd_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="CommodityID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting" OnSelectedIndexChanging="GridView1_SelectedIndexChanging">
            <Columns>
                <asp:TemplateField><ItemTemplate><asp:ImageButton ID="ibnSelect" runat="server" CommandName="Select" ImageUrl="~/App_Themes/Default/node_close.gif" AlternateText="库存" /></ItemTemplate></asp:TemplateField>
                <asp:HyperLinkField DataTextField="CommodityName" DataNavigateUrlFields="CommodityID" DataNavigateUrlFormatString="PostCommodity.aspx?CommodityID={0}" HeaderText="名称" />
                <asp:TemplateField HeaderText="分类"><ItemTemplate><asp:Label ID="labCommodityTypeName" runat="server" Text='<%# Eval("CommodityTypeName") %>'></asp:Label></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Barcode" HeaderText="条码" />
                <asp:BoundField DataField="Specification" HeaderText="规格" />
                <asp:BoundField DataField="UnitName" HeaderText="单位" />
                <asp:BoundField DataField="PurchasePrice" HeaderText="进价" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="UnitPrice" HeaderText="售价" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Amount" HeaderText="库存" DataFormatString="{0:0}" />
                <asp:BoundField DataField="WarnAmount" HeaderText="警示数" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <asp:GridView ID="gvItems" runat="server" AutoGenerateColumns="False">
            <Columns>
                <asp:BoundField DataField="StoreroomName" HeaderText="仓库" />
                <asp:BoundField DataField="Amount" HeaderText="库存" DataFormatString="{0:0}" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
