<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.EasyAnalyzer.FeeSurplus" %>
<%@ Register Assembly="VELLEREN" Namespace="System.Web.UI.DataVisualization.Charting" TagPrefix="chart" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>校区剩余学费</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:CheckBoxList ID="cblColumn" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"></asp:CheckBoxList>
        图表：<asp:DropDownList ID="ddlChartType" runat="server" AutoPostBack="True" OnSelectedIndexChanged="ddlChartType_SelectedIndexChanged">
            <asp:ListItem Value="10">柱形图</asp:ListItem>
            <asp:ListItem Value="17">饼图</asp:ListItem>
        </asp:DropDownList>
        <div><asp:Button ID="Button1" runat="server" Text="计 算" OnClick="btnAcc_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="导出 Excel" OnClick="btnExportExcel_Click" /></div>
        <asp:Panel ID="Panel1" runat="server"><chart:Chart ID="Chart1" runat="server"></chart:Chart></asp:Panel>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" AllowSorting="True" OnSorting="GridView1_Sorting"></asp:GridView>
    </form>
</body>
</html>
