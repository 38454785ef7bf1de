<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.BuyStuClass" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>续费</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="labClassName" runat="server"></asp:Label></h3>
        <p>数量：<asp:DropDownList ID="ddlAmount" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlAmount_SelectedIndexChanged"><asp:ListItem Value="1">1</asp:ListItem></asp:DropDownList> <asp:Label ID="labUnitName" runat="server"></asp:Label></p>
        <p>金额：<asp:Label ID="labAllFee" runat="server"></asp:Label></p>
        <p><asp:Label ID="labFav" runat="server"></asp:Label></p>
        <asp:Button ID="btnBuy" runat="server" Text="购 买" OnClick="btnBuy_Click" />
    </form>
</body>
</html>
