<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin_Tools.AdjustAttendPrice" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>重建考勤单价</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        每批：<asp:DropDownList ID="ddlAmount" runat="server">
            <asp:ListItem Value="100">100</asp:ListItem>
            <asp:ListItem Value="500">500</asp:ListItem>
            <asp:ListItem Value="1000">1000</asp:ListItem>
            <asp:ListItem Value="0">全部</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnRe" runat="server" Text="重 建" OnClick="btnRe_Click" />
        进度：<asp:Label ID="labAllCount" runat="server"></asp:Label>
    </form>
</body>
</html>
