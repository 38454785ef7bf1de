<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.StuControlPanel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员控制面板</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <% string q = "StudentID=" + int.Parse(Request.QueryString["StudentID"]); %>
        <div class="controlpanel">
            <a href="StuBill.aspx?<%= q %>" target="__mt_panel">账单</a>
            <a href="StuPayment.aspx?<%= q %>" target="__mt_panel">钱包</a>
            <a href="StuProduct.aspx?<%= q %>" target="__mt_panel">消费明细</a>
            <a href="StuClass.aspx?<%= q %>" target="__mt_panel">选班</a>
            <a href="StuFeeItem.aspx?<%= q %>" target="__mt_panel">收费项目</a>
            <a href="PointsExchange.aspx?<%= q %>" target="__mt_panel">积分兑换</a>
        </div>
        <iframe name="__mt_panel" width="100%" height="600" frameborder="0" src="StuBill.aspx?<%= q %>"></iframe>
    </form>
</body>
</html>
