<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.Search" %>
<%@ Register Assembly="VELLEREN" Namespace="System.Web.UI.DataVisualization.Charting" TagPrefix="asp" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>查询</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <span id="__mt_labBack" runat="server" class="back"><a href="searchList.aspx">返回</a></span>
        <h3><asp:Label ID="labSearchName" runat="server"></asp:Label></h3>
        <asp:Literal ID="litRemark" runat="server"></asp:Literal>
        <table>
            <tr><td><asp:Panel ID="panelParams" runat="server"></asp:Panel></td></tr>
            <tr><td><asp:CheckBoxList ID="cblColumn" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"></asp:CheckBoxList></td></tr>
            <tr id="trChart" runat="server"><td>图表：<asp:DropDownList ID="ddlChartType" runat="server" AutoPostBack="True" OnSelectedIndexChanged="ddlChartType_SelectedIndexChanged">
                    <asp:ListItem Value="10">柱形图</asp:ListItem>
                    <asp:ListItem Value="17">饼图</asp:ListItem>
                </asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="查 询" OnClick="btnPost_Click" />
        <asp:Panel ID="Panel1" runat="server"><asp:Chart ID="Chart1" runat="server"></asp:Chart></asp:Panel>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" AllowSorting="True" OnSorting="GridView1_Sorting" OnRowDataBound="GridView1_RowDataBound"></asp:GridView>
    </form>
</body>
</html>
