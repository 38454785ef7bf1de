<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.searchList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>查询</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <div id="face" runat="server"></div>
        <asp:Label ID="labName" runat="server"></asp:Label> <asp:Label ID="labSchoolName" runat="server"></asp:Label>
        <span id="__mt_labBack" runat="server" class="back"><a href="Cover.aspx">返回</a></span>
        <asp:Repeater ID="repBlock" runat="server">
            <ItemTemplate>
                <div class="block"><a href='Search.aspx?SearchID=<%# Eval("SearchID") %>'><%# Eval("SearchName") %></a></div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
