<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.menucode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>微信菜单代码</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="tbxCode" runat="server" TextMode="MultiLine" Rows="30" Width="700px"></asp:TextBox>
        <p><asp:Button ID="btnAutoMenu" runat="server" Text="生成菜单" OnClick="btnAutoMenu_Click" />
            <asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" /></p>
    </form>
</body>
</html>
