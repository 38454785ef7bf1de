<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Commodity.PostScrapped" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>报损登记</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div><asp:RadioButtonList ID="cblScrappedTypeID" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="0" Selected="True">损坏</asp:ListItem>
            <asp:ListItem Value="1">丢失</asp:ListItem>
        </asp:RadioButtonList></div>
        <div>日期：<asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></div>
        <div id="divCommodityPost" runat="server">
            条码：<asp:TextBox ID="tbxBarcode" runat="server" Width="120px"></asp:TextBox>
            分类：<asp:DropDownList ID="ddlCommodityType" runat="server" AutoPostBack="True" DataTextField="CommodityTypeName" DataValueField="CommodityTypeID" OnSelectedIndexChanged="ddlCommodityType_SelectedIndexChanged"></asp:DropDownList>
            商品：<asp:DropDownList ID="ddlCommodity" runat="server" AutoPostBack="True" DataTextField="CommodityName" DataValueField="CommodityID" OnSelectedIndexChanged="ddlCommodity_SelectedIndexChanged"></asp:DropDownList>
            数量：<asp:TextBox ID="tbxAmount" runat="server" Width="40px"></asp:TextBox><asp:Label ID="labUnitName" runat="server"></asp:Label>
            仓库：<asp:DropDownList ID="ddlStoreroom" runat="server" DataTextField="StoreroomName" DataValueField="StoreroomID"></asp:DropDownList>
        </div>
        <div id="divCommodityShow" runat="server">
            商品：<asp:Label ID="labCommodityName" runat="server"></asp:Label>
            数量：<asp:TextBox ID="tbxAmount2" runat="server" Width="40px"></asp:TextBox><asp:Label ID="labUnitName2" runat="server"></asp:Label>
            仓库：<asp:Label ID="labStoreroomName" runat="server"></asp:Label>
        </div>
        <table>
            <tr><td>备注：</td><td><asp:TextBox ID="tbxRemark" runat="server" TextMode="MultiLine"></asp:TextBox></td></tr>
            <tr><td>录入员：</td><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="Scrapped.aspx">返回</a></span>
    </form>
</body>
</html>
