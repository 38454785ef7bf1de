<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Search.InstallPlugIns" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>安装应用</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div><asp:Label ID="labMsg" runat="server"></asp:Label></div>
        <div id="labUpdate" runat="server" visible="false">更新后，该应用的查询语句与说明将换成新版。</div>
        <asp:Button ID="btnUpdate" runat="server" Text="更 新" Visible="false" OnClick="btnUpdate_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="SearchList.aspx">返回查询管理</a></span>
    </form>
</body>
</html>
