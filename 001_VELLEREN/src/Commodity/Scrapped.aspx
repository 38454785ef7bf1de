<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Commodity.Scrapped" %>
<%@ Register Src="~/UserCol/ReportServer.ascx" TagPrefix="uc" TagName="ReportServer" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>报损</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:ReportServer ID="ReportServer1" runat="server" />
        <a href="PostScrapped.aspx">新增报损</a>
        条码：<asp:TextBox ID="tbxBarcode" runat="server" Width="120px"></asp:TextBox>
        分类：<asp:DropDownList ID="ddlCommodityType" runat="server" AutoPostBack="True" DataTextField="CommodityTypeName" DataValueField="CommodityTypeID" OnSelectedIndexChanged="ddlCommodityType_SelectedIndexChanged"></asp:DropDownList>
        商品：<asp:DropDownList ID="ddlCommodity" runat="server" DataTextField="CommodityName" DataValueField="CommodityID"></asp:DropDownList>
        仓库：<asp:DropDownList ID="ddlStoreroom" runat="server" DataTextField="StoreroomName" DataValueField="StoreroomID"></asp:DropDownList>
        日期：<asp:TextBox ID="tbxStartDate" runat="server" Width="80px"></asp:TextBox> 至 <asp:TextBox ID="tbxEndDate" runat="server" Width="80px"></asp:TextBox>
        <asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="ScrappedID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:HyperLinkField DataTextField="DateAndTime" DataNavigateUrlFields="ScrappedID" DataNavigateUrlFormatString="PostScrapped.aspx?ScrappedID={0}" HeaderText="日期" />
                <asp:TemplateField HeaderText="类型"><ItemTemplate><%# Eval("ScrappedTypeID").ToString() == "1" ? "丢失" : "损坏" %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="CommodityName" HeaderText="商品" />
                <asp:BoundField DataField="StoreroomName" HeaderText="仓库" />
                <asp:BoundField DataField="Amount" HeaderText="数量" />
                <asp:BoundField DataField="UnitName" HeaderText="单位" />
                <asp:BoundField DataField="Remark" HeaderText="备注" />
                <asp:BoundField DataField="TrueName" HeaderText="录入员" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
                <asp:TemplateField HeaderText="打印"><ItemTemplate><a href="#" onclick='return __mt_PrintConfirm(<%# Eval("ScrappedID") %>);'>打印</a></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
