<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.awm2" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>推广二维码</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>页面：</td><td><asp:DropDownList ID="ddlSelect" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSelect_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><td>内容：</td><td><asp:TextBox ID="tbxBody" runat="server" Width="400px"></asp:TextBox></td></tr>
            <tr><td>尺寸：</td><td><asp:DropDownList ID="ddlCC" runat="server">
                    <asp:ListItem Value="200">200</asp:ListItem>
                    <asp:ListItem Value="300">300</asp:ListItem>
                    <asp:ListItem Value="430">430</asp:ListItem>
                </asp:DropDownList></td></tr>
            <tr><td></td><td><asp:Button ID="btnPost" runat="server" Text="生成二维码" OnClick="btnPost_Click" /></td></tr>
            <tr><td>网址：</td><td><asp:TextBox ID="tbxUrl" runat="server" Width="400px" ReadOnly="true"></asp:TextBox></td></tr>
        </table>
        <asp:Image ID="imgTwoCode" runat="server" />
    </form>
</body>
</html>
