<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.PointsExchange" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>积分兑换</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <p>学员：<asp:Label ID="labStudentName" runat="server"></asp:Label> 积分：<asp:Label ID="labPoints" runat="server"></asp:Label></p>
        商品：<asp:DropDownList ID="ddlCommodity" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCommodity_SelectedIndexChanged"></asp:DropDownList>
        数量：<asp:TextBox ID="tbxAmount" runat="server" Width="50px"></asp:TextBox> <asp:Label ID="labUnitName" runat="server"></asp:Label>
        仓库：<asp:DropDownList ID="ddlStoreroom" runat="server" DataTextField="StoreroomName" DataValueField="StoreroomID"></asp:DropDownList>
        <asp:Button ID="btnPost" runat="server" Text="兑 换" OnClick="btnPost_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="ExchangeID" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" ReadOnly="true" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
                <asp:BoundField DataField="CommodityName" HeaderText="商品" ReadOnly="true" />
                <asp:BoundField DataField="StoreroomName" HeaderText="仓库" ReadOnly="true" />
                <asp:BoundField DataField="Points" HeaderText="单价积分" ReadOnly="true" />
                <asp:TemplateField HeaderText="数量">
                    <ItemTemplate><%# Eval("Amount") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxAmount" runat="server" Width="50px" Text='<%# Eval("Amount") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="TrueName" HeaderText="经办人" ReadOnly="true" />
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
