<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.IncomeTable" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>收支日历</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
        <asp:Label ID="labMonth" runat="server"></asp:Label>
        <asp:TextBox ID="tbxDateAndTime" runat="server" Width="90px"></asp:TextBox>
        <asp:Button ID="btnUp" runat="server" Text="上个月" OnClick="btnUp_Click" />
        <asp:Button ID="btnShow" runat="server" Text="本 月" OnClick="btnShow_Click" />
        <asp:Button ID="btnDown" runat="server" Text="下个月" OnClick="btnDown_Click" />
        <asp:Literal ID="litContent" runat="server"></asp:Literal>
    </form>
</body>
</html>
