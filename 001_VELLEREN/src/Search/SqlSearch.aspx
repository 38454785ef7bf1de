<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" Inherits="VELLEREN.Search.SqlSearch" %>
<%@ Register Src="~/UserCol/CodeBox.ascx" TagPrefix="uc" TagName="CodeBox" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>SQL 查询</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:CodeBox ID="tbxSql" runat="server" />
        <div><asp:CheckBox ID="cbxExcel" runat="server" Text="导出 Excel" />
        <asp:Button ID="btnSelect" runat="server" Text="查 询" OnClick="btnSelect_Click" />
        <asp:LinkButton ID="lbnWX" runat="server" Text="发微信" OnClick="lbnWX_Click"></asp:LinkButton>
        <asp:LinkButton ID="lbnSMS" runat="server" Text="发短信" OnClick="lbnSMS_Click"></asp:LinkButton>
        <asp:LinkButton ID="lbnHighSMS" runat="server" Text="编程发短信" OnClick="lbnHighSMS_Click"></asp:LinkButton></div>
        <asp:Label ID="labMsg" runat="server" ForeColor="Red"></asp:Label>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="True" AllowSorting="True" OnSorting="GridView1_Sorting"></asp:GridView>
    </form>
</body>
</html>
