<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Register.Arrearage" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>欠费</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <h3><asp:Label ID="labTitle" runat="server" Text="欠费"></asp:Label></h3>
        <asp:Repeater ID="repBlock" runat="server">
            <ItemTemplate>
                <div class="block">
                    <b><%# Eval("BillID") %></b> <%# Eval("StudentID") %> <%# Eval("StudentName") %> <%# Eval("Phone") %>
                    应收 <%# Eval("Payables", "{0:0.00}") %> 已收 <%# Eval("Payed", "{0:0.00}") %> 欠 <%# Eval("Arrearage", "{0:0.00}") %> <%# Eval("DateAndTime", "{0:yyyy-MM-dd}") %>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
