<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.User.Reminder" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>系统提醒</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="labTitle" runat="server"></asp:Label></h3>
        <asp:Label ID="labRemark" runat="server"></asp:Label>
        <asp:Button ID="btnExportExcel" runat="server" Text="导出 Excel" OnClick="btnExportExcel_Click" />
        <asp:LinkButton ID="lbnWX" runat="server" Text="微信通知" OnClick="lbnWX_Click"></asp:LinkButton>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" AllowSorting="True" OnSorting="GridView1_Sorting" OnRowDataBound="GridView1_RowDataBound"></asp:GridView>
    </form>
</body>
</html>
