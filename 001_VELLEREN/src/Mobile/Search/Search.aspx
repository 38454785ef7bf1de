<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Search.Search" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Assembly="VELLEREN" Namespace="System.Web.UI.DataVisualization.Charting" TagPrefix="chart" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>查询</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <h3><asp:Label ID="labSearchName" runat="server"></asp:Label></h3>
        <asp:Panel ID="panelParams" runat="server"></asp:Panel>
        <asp:CheckBoxList ID="cblColumn" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"></asp:CheckBoxList>
        <table>
            <tr id="trChart" runat="server"><td>图表：<asp:DropDownList ID="ddlChartType" runat="server" AutoPostBack="True" OnSelectedIndexChanged="ddlChartType_SelectedIndexChanged">
                <asp:ListItem Value="10">柱形图</asp:ListItem>
                <asp:ListItem Value="17">饼图</asp:ListItem>
            </asp:DropDownList></td></tr>
        </table>
        <div><asp:Button ID="btnPost" runat="server" Text="查 询" OnClick="btnPost_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="导出 Excel" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnWX" runat="server" Text="发微信" OnClick="btnWX_Click" />
        <asp:ImageButton ID="ibnSMS" runat="server" AlternateText="发短信" ImageUrl="~/images/sms.gif" OnClick="ibnSMS_Click" />
        <asp:ImageButton ID="ibnHighSMS" runat="server" AlternateText="编程发短信" ImageUrl="~/images/sms.gif" OnClick="ibnHighSMS_Click" /></div>
        <asp:Literal ID="litRemark" runat="server"></asp:Literal>
        <asp:Panel ID="Panel1" runat="server"><chart:Chart ID="Chart1" runat="server"></chart:Chart></asp:Panel>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" AllowSorting="True" OnSorting="GridView1_Sorting" OnRowDataBound="GridView1_RowDataBound"></asp:GridView>
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
