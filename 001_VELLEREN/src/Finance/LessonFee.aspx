<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.MonthLesson" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>月度课消</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnUp" runat="server" Text="上个月" OnClick="btnUp_Click" />
        <asp:Label ID="labMonth" runat="server"></asp:Label>
        <asp:Button ID="btnDown" runat="server" Text="下个月" OnClick="btnDown_Click" />
        <asp:Button ID="btnShow" runat="server" Text="本 月" OnClick="btnShow_Click" />
        <asp:TextBox ID="tbxDateAndTime" runat="server" Visible="false"></asp:TextBox>
        <asp:Literal ID="litContent" runat="server"></asp:Literal>
    </form>
</body>
</html>
