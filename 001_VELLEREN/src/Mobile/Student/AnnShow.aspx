<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.AnnShow" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>通告</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body id="body" runat="server">
    <form id="form1" runat="server">
        <span id="__mt_labBack" runat="server" class="back"><a href="index.aspx">返回</a></span>
        <asp:FormView ID="fvAnnInfo" runat="server">
            <ItemTemplate>
                <h3><%# Eval("Subject") %></h3>
                <p><%# Eval("TrueName") %> <%# Eval("DateAndTime") %> 浏览 <%# Eval("BrowseNum") %></p>
                <div><%# HtmlEncode(Eval("Content")) %></div>
            </ItemTemplate>
        </asp:FormView>
    </form>
</body>
</html>
