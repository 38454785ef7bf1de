<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.SystemCache" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>系统缓存</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div id="SysInfo" runat="server">
            <asp:LinkButton ID="lbnCear" runat="server" Text="清除缓存" OnClick="lbnCear_Click"></asp:LinkButton>
            <asp:Literal ID="litMsg" runat="server"></asp:Literal>
            <table id="tbCache" runat="server" class="list"></table>
        </div>
    </form>
</body>
</html>
