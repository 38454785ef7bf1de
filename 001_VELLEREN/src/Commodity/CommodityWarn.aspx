<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Commodity.CommodityWarn" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>库存预警</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="CommodityID" OnRowDataBound="GridView1_RowDataBound" OnRowEditing="GridView1_RowEditing" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowUpdating="GridView1_RowUpdating" OnRowDeleting="GridView1_RowDeleting" OnSelectedIndexChanging="GridView1_SelectedIndexChanging">
            <Columns>
                <asp:TemplateField><ItemTemplate><asp:ImageButton ID="ibnSelect" runat="server" CommandName="Select" ImageUrl="~/App_Themes/Default/node_close.gif" AlternateText="库存" /></ItemTemplate></asp:TemplateField>
                <asp:HyperLinkField DataTextField="CommodityName" DataNavigateUrlFields="CommodityID" DataNavigateUrlFormatString="PostCommodity.aspx?CommodityID={0}" HeaderText="商品" />
                <asp:BoundField DataField="CommodityTypeName" HeaderText="分类" />
                <asp:BoundField DataField="UnitName" HeaderText="单位" />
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
