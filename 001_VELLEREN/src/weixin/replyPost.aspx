<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.replyPost" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>自动回复</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>关键字：</td><td><asp:TextBox ID="tbxKeywordName" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr><td>类型：</td><td><asp:DropDownList ID="ddlAction" runat="server">
                    <asp:ListItem Value="0">文本</asp:ListItem>
                    <asp:ListItem Value="1">图文</asp:ListItem>
                </asp:DropDownList></td></tr>
            <tr><td>图文：</td><td><asp:DropDownList ID="ddlArticle" runat="server" DataTextField="ArticleName" DataValueField="ArticleID"></asp:DropDownList></td></tr>
            <tr><td>内容：</td><td><asp:TextBox ID="tbxContent" runat="server" TextMode="MultiLine" Rows="8" Width="400px"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
