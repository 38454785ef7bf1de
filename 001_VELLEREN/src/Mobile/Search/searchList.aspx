<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Search.searchList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>查询</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Repeater ID="repBlock" runat="server">
            <ItemTemplate>
                <div class="block"><a href='<%# (int)Eval("SearchType") == 0 ? "Search.aspx?SearchID=" + Eval("SearchID") : "../../PlugIns/" + Eval("Params") %>'><b><%# Eval("SearchName") %></b></a> <%# getType(Eval("SearchType")) %> <%# Eval("Remark") %></div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
