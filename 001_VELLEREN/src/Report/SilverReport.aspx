<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Report.SilverReport" %>
<%@ Register Assembly="VELLEREN" Namespace="System.Web.UI.DataVisualization.Charting" TagPrefix="chart" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>统计图表</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Literal ID="litCode" runat="server"></asp:Literal>
        <chart:Chart ID="Chart1" runat="server"></chart:Chart>
    </form>
</body>
</html>
