<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.User.AnnShow" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>通告</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:FormView ID="fvAnnInfo" runat="server" DataKeyNames="AnnID" Width="100%">
            <ItemTemplate>
                <h3><%# Server.HtmlEncode(Eval("Subject").ToString()) %></h3>
                <div>发布人：<%# Server.HtmlEncode(Eval("TrueName").ToString()) %>　时间：<%# Eval("DateAndTime", "{0:yyyy-MM-dd HH:mm}") %>　浏览：<%# Eval("BrowseNum") %></div>
                <div><%# HtmlEncode(Eval("Content")) %></div>
            </ItemTemplate>
        </asp:FormView>
    </form>
</body>
</html>
