<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Commodity.OutBatch" %>
<%@ Register Src="~/UserCol/ReportServer.ascx" TagPrefix="uc" TagName="ReportServer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>出库单</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:ReportServer ID="ReportServer1" runat="server" />
        <a href="StockOutput.aspx">新增出库</a>
        单号：<asp:TextBox ID="tbxBatchID" runat="server" Width="120px"></asp:TextBox>
        仓库：<asp:DropDownList ID="ddlStoreroom" runat="server" DataTextField="StoreroomName" DataValueField="StoreroomID"></asp:DropDownList>
        日期：<asp:TextBox ID="tbxStartDate" runat="server" Width="80px"></asp:TextBox> 至 <asp:TextBox ID="tbxEndDate" runat="server" Width="80px"></asp:TextBox>
        <asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="BatchID" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound" OnSelectedIndexChanging="GridView1_SelectedIndexChanging">
            <Columns>
                <asp:TemplateField><ItemTemplate><asp:ImageButton ID="ibnSelect" runat="server" CommandName="Select" ImageUrl="~/App_Themes/Default/node_close.gif" AlternateText="明细" /></ItemTemplate></asp:TemplateField>
                <asp:HyperLinkField DataTextField="BatchID" DataNavigateUrlFields="BatchID" DataNavigateUrlFormatString="StockOutput.aspx?BatchID={0}" HeaderText="单号" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" />
                <asp:BoundField DataField="ProviderName" HeaderText="供应商" />
                <asp:BoundField DataField="TotalAmount" HeaderText="数量" />
                <asp:BoundField DataField="TotalPurchasePrice" HeaderText="金额" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="TrueName" HeaderText="录入员" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
                <asp:TemplateField HeaderText="打印"><ItemTemplate><a href="#" onclick='return __mt_PrintConfirm(<%# Eval("BatchID") %>);'>打印</a></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <asp:GridView ID="gvItems" runat="server" AutoGenerateColumns="False">
            <Columns>
                <asp:BoundField DataField="CommodityName" HeaderText="商品" />
                <asp:BoundField DataField="StoreroomName" HeaderText="仓库" />
                <asp:BoundField DataField="PurchasePrice" HeaderText="进价" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Amount" HeaderText="数量" />
                <asp:BoundField DataField="UnitName" HeaderText="单位" />
                <asp:BoundField DataField="TotalPrice" HeaderText="金额" DataFormatString="{0:0.00}" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
