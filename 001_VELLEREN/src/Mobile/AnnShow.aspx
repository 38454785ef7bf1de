<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.AnnShow" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>公告</title>
</head>
<body id="body" runat="server">
    <form id="form1" runat="server">
        <a href="frame/index.aspx">首页</a>
        <asp:FormView ID="fvAnnInfo" runat="server" DataKeyNames="AnnID">
            <ItemTemplate>
                <h3><%# Eval("Subject") %></h3>
                <p><%# Eval("TrueName") %> <%# Eval("DateAndTime", "{0:yyyy-MM-dd HH:mm}") %> 浏览 <%# Eval("BrowseNum") %></p>
                <div><%# HtmlEncode(Eval("Content")) %></div>
            </ItemTemplate>
        </asp:FormView>
    </form>
</body>
</html>
