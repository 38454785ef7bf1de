<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.WeiXin.oauth_response" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>微信绑定</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <p><asp:Label ID="labMsg" runat="server"></asp:Label></p>
        <p>帐号：<asp:TextBox ID="tbxUserName" runat="server"></asp:TextBox></p>
        <p>密码：<asp:TextBox ID="tbxPassword" runat="server" TextMode="Password"></asp:TextBox></p>
        <asp:Button ID="btnPost" runat="server" Text="绑 定" OnClick="btnPost_Click" />
    </form>
</body>
</html>
