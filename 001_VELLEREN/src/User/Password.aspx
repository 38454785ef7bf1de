<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.User.Password" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>修改密码</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <table>
            <tr><td>登录名：</td><td><asp:TextBox ID="tbxUserName" runat="server" Enabled="false" MaxLength="50"></asp:TextBox></td></tr>
            <tr><td>头　像：</td><td><asp:DropDownList ID="userface" runat="server">
                    <asp:ListItem Value="1.gif">头像 1</asp:ListItem>
                    <asp:ListItem Value="2.gif">头像 2</asp:ListItem>
                    <asp:ListItem Value="3.gif">头像 3</asp:ListItem>
                    <asp:ListItem Value="4.gif">头像 4</asp:ListItem>
                </asp:DropDownList> <asp:Label ID="imgFace" runat="server"></asp:Label></td></tr>
            <tr><td>原密码：</td><td><asp:TextBox ID="tbxOldPassword" runat="server" TextMode="Password"></asp:TextBox></td></tr>
            <tr><td>新密码：</td><td><asp:TextBox ID="tbxPassword" runat="server" TextMode="Password"></asp:TextBox></td></tr>
            <tr><td>确认新密码：</td><td><asp:TextBox ID="tbxPassword2" runat="server" TextMode="Password"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" /> <asp:Label ID="labMsg" runat="server"></asp:Label></td></tr>
        </table>
    </form>
</body>
</html>
