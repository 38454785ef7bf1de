<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Search.Show" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>查询明细</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div><asp:Button ID="btnExportExcel" runat="server" Text="导出 Excel" OnClick="btnExportExcel_Click" />
        <asp:LinkButton ID="lbnWX" runat="server" Text="发微信" OnClick="lbnWX_Click"></asp:LinkButton>
        <asp:LinkButton ID="lbnSMS" runat="server" Text="发短信" OnClick="lbnSMS_Click"></asp:LinkButton>
        <asp:LinkButton ID="lbnHighSMS" runat="server" Text="编程发短信" OnClick="lbnHighSMS_Click"></asp:LinkButton></div>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" AllowSorting="True" OnSorting="GridView1_Sorting"></asp:GridView>
    </form>
</body>
</html>
