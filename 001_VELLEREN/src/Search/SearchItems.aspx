<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Search.SearchItems" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>查询</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table style="width: 100%; height: 100%;"><tr>
            <td style="width: 200px; vertical-align: top;"><asp:TreeView ID="TreeView1" runat="server" ShowLines="false"></asp:TreeView></td>
            <td style="vertical-align: top;"><iframe id="_mt_sub_right" runat="server" frameborder="0" style="width: 100%; height: 600px;"></iframe></td>
        </tr></table>
    </form>
</body>
</html>
