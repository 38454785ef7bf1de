<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Search.Search" %>
<%@ Register Assembly="VELLEREN" Namespace="System.Web.UI.DataVisualization.Charting" TagPrefix="chart" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>查询</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="labSearchName" runat="server"></asp:Label></h3>
        <asp:Panel ID="panelParams" runat="server"></asp:Panel>
        <asp:CheckBoxList ID="cblColumn" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"></asp:CheckBoxList>
        图表：<asp:DropDownList ID="ddlChartType" runat="server" AutoPostBack="True" OnSelectedIndexChanged="ddlChartType_SelectedIndexChanged">
            <asp:ListItem Value="10">柱形图</asp:ListItem>
            <asp:ListItem Value="17">饼图</asp:ListItem>
        </asp:DropDownList>
        <div><asp:Button ID="btnPost" runat="server" Text="查 询" OnClick="btnPost_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="导出 Excel" OnClick="btnExportExcel_Click" />
        <asp:LinkButton ID="lbnWX" runat="server" Text="发微信" OnClick="lbnWX_Click"></asp:LinkButton>
        <asp:LinkButton ID="lbnSMS" runat="server" Text="发短信" OnClick="lbnSMS_Click"></asp:LinkButton>
        <asp:LinkButton ID="lbnHighSMS" runat="server" Text="编程发短信" OnClick="lbnHighSMS_Click"></asp:LinkButton></div>
        <asp:Literal ID="litRemark" runat="server"></asp:Literal>
        <asp:Panel ID="Panel1" runat="server"><chart:Chart ID="Chart1" runat="server"></chart:Chart></asp:Panel>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" AllowSorting="True" OnSorting="GridView1_Sorting" OnRowDataBound="GridView1_RowDataBound"></asp:GridView>
    </form>
</body>
</html>
