<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Commodity.PostOutBatch" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>出库录入</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div>
            条码：<asp:TextBox ID="tbxBarcode" runat="server" Width="120px"></asp:TextBox>
            分类：<asp:DropDownList ID="ddlCommodityType" runat="server" AutoPostBack="True" DataTextField="CommodityTypeName" DataValueField="CommodityTypeID" OnSelectedIndexChanged="ddlCommodityType_SelectedIndexChanged"></asp:DropDownList>
            商品：<asp:DropDownList ID="ddlCommodity" runat="server" AutoPostBack="True" DataTextField="CommodityName" DataValueField="CommodityID" OnSelectedIndexChanged="ddlCommodity_SelectedIndexChanged"></asp:DropDownList>
            进价：<asp:TextBox ID="tbxPurchasePrice" runat="server" Width="60px"></asp:TextBox>
            数量：<asp:TextBox ID="tbxAmount" runat="server" Width="40px"></asp:TextBox><asp:Label ID="labUnitName" runat="server"></asp:Label>
            仓库：<asp:DropDownList ID="ddlStoreroom" runat="server" DataTextField="StoreroomName" DataValueField="StoreroomID"></asp:DropDownList>
            <asp:Button ID="btnAddItem" runat="server" Text="添 加" OnClick="btnAddItem_Click" />
        </div>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="BatchItemID" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:BoundField DataField="CommodityName" HeaderText="商品" ReadOnly="True" />
                <asp:BoundField DataField="StoreroomName" HeaderText="仓库" ReadOnly="True" />
                <asp:TemplateField HeaderText="进价">
                    <ItemTemplate><%# Eval("PurchasePrice", "{0:0.00}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxPurchasePrice" runat="server" Text='<%# Eval("PurchasePrice", "{0:0.00}") %>' Width="60px"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="数量">
                    <ItemTemplate><%# Eval("Amount") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxAmount" runat="server" Text='<%# Eval("Amount") %>' Width="40px"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="UnitName" HeaderText="单位" ReadOnly="True" />
                <asp:BoundField DataField="TotalPrice" HeaderText="金额" ReadOnly="True" DataFormatString="{0:0.00}" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <table>
            <tr><td>单号：</td><td><asp:TextBox ID="tbxBatchID" runat="server" MaxLength="14"></asp:TextBox> <asp:CheckBox ID="cbxAutoID" runat="server" Text="自动编号" Checked="true" AutoPostBack="True" OnCheckedChanged="cbxAutoID_CheckedChanged" /></td></tr>
            <tr><td>日期：</td><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><td>供应商：</td><td><asp:DropDownList ID="ddlProvider" runat="server" DataTextField="ProviderName" DataValueField="ProviderID"></asp:DropDownList></td></tr>
            <tr><td>总数量：</td><td><asp:TextBox ID="tbxTotalAmount" runat="server" ReadOnly="True">0</asp:TextBox></td></tr>
            <tr><td>总金额：</td><td><asp:TextBox ID="tbxTotalPurchasePrice" runat="server" ReadOnly="True">0.00</asp:TextBox></td></tr>
            <tr><td>备注：</td><td><asp:TextBox ID="tbxRemark" runat="server" TextMode="MultiLine"></asp:TextBox></td></tr>
            <tr><td>录入员：</td><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="OutBatch.aspx">返回</a></span>
    </form>
</body>
</html>
