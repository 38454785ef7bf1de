<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Search.SearchShow" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>查询结果</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div><asp:Button ID="btnExportExcel" runat="server" Text="导出 Excel" OnClick="btnExportExcel_Click" />
        <asp:Button ID="btnWX" runat="server" Text="发微信" OnClick="btnWX_Click" />
        <asp:ImageButton ID="ibnSMS" runat="server" AlternateText="发短信" ImageUrl="~/images/sms.gif" OnClick="ibnSMS_Click" />
        <asp:ImageButton ID="ibnHighSMS" runat="server" AlternateText="编程发短信" ImageUrl="~/images/sms.gif" OnClick="ibnHighSMS_Click" /></div>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" AllowSorting="True" OnSorting="GridView1_Sorting"></asp:GridView>
    </form>
</body>
</html>
