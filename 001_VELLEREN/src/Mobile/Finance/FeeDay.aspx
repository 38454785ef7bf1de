<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Finance.FeeDay" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/Mobile/User_Col/col_LessonDay.ascx" TagPrefix="uc" TagName="col_LessonDay" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>当日收费</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <uc:col_LessonDay ID="col_LessonDay1" runat="server" />
        <asp:Button ID="btnUp" runat="server" Text="前一天" OnClick="btnUp_Click" />
        <b><asp:Label ID="labDateAndTime" runat="server"></asp:Label></b> <asp:Label ID="labMonth" runat="server"></asp:Label>
        <asp:Button ID="btnDown" runat="server" Text="后一天" OnClick="btnDown_Click" />
        <asp:Button ID="btnShow" runat="server" Text="今天" OnClick="btnShow_Click" />
        <asp:Repeater ID="repBlock" runat="server">
            <ItemTemplate>
                <div class="block"><a href='<%# "BillDetails.aspx?UserID=" + Eval("UserID") + "&today=" + Server.UrlEncode(Request.QueryString["today"]) %>'><b><%# Eval("TrueName") %></b></a> 收款 <%# Eval("PayMoney", "{0:0.00}") %></div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
