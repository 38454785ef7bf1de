<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.articlePost" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>图文素材</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>标题：</td><td><asp:TextBox ID="tbxArticleName" runat="server" MaxLength="100" Width="300px"></asp:TextBox></td></tr>
            <tr><td>图片：</td><td><asp:TextBox ID="tbxImage1" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr><td>类型：</td><td><asp:DropDownList ID="ddlAction" runat="server">
                    <asp:ListItem Value="0">内容</asp:ListItem>
                    <asp:ListItem Value="1">链接</asp:ListItem>
                </asp:DropDownList></td></tr>
            <tr><td>链接：</td><td><asp:TextBox ID="tbxUrl1" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr><td>摘要：</td><td><asp:TextBox ID="tbxSummarize" runat="server" TextMode="MultiLine" Rows="3" Width="300px"></asp:TextBox></td></tr>
            <tr><td>内容：</td><td><asp:TextBox ID="tbxContent" runat="server" TextMode="MultiLine" Rows="12" Width="500px"></asp:TextBox></td></tr>
            <tr><td>排序：</td><td><asp:TextBox ID="tbxOrders" runat="server" Width="60px"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
