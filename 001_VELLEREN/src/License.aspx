<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.License" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>软件注册</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <table>
            <tr><td>授权方式：</td><td><asp:RadioButtonList ID="rblRegType" runat="server" RepeatDirection="Horizontal">
                    <asp:ListItem Value="0" Selected="True">普通授权</asp:ListItem>
                    <asp:ListItem Value="1">主机授权</asp:ListItem>
                </asp:RadioButtonList></td></tr>
            <tr><td>版本：</td><td><asp:DropDownList ID="ddlVersionType" runat="server">
                    <asp:ListItem Value="0">试用版</asp:ListItem>
                    <asp:ListItem Value="1">单机版</asp:ListItem>
                    <asp:ListItem Value="2">网络版</asp:ListItem>
                    <asp:ListItem Value="6">商业版</asp:ListItem>
                    <asp:ListItem Value="7">专业版</asp:ListItem>
                    <asp:ListItem Value="8">高级版</asp:ListItem>
                    <asp:ListItem Value="9">云版</asp:ListItem>
                </asp:DropDownList></td></tr>
            <tr><td>校区数：</td><td><asp:TextBox ID="tbxSchoolCount" runat="server"></asp:TextBox></td></tr>
            <tr><td>注册码：</td><td><asp:TextBox ID="tbxSN" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr id="truser" runat="server" visible="false"><td>短信帐号：</td><td><asp:TextBox ID="tbxsmsAccount" runat="server"></asp:TextBox></td></tr>
            <tr id="trpwd" runat="server" visible="false"><td>短信密码：</td><td><asp:TextBox ID="tbxsmsPassword" runat="server" TextMode="Password"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnReset" runat="server" Text="保 存" OnClick="btnReset_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
