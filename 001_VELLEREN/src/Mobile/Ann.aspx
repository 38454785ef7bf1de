<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Ann" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>公告</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Repeater ID="repAnns" runat="server">
            <ItemTemplate>
                <div class="block"><a href='AnnShow.aspx?AnnID=<%# Eval("AnnID") %>'><%# Eval("Subject") %></a> <%# Eval("DateAndTime", "{0:yyyy-MM-dd}") %></div>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
