<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.SMS.sys_Account" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>短信帐户</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>帐号：</td><td><asp:Label ID="labAccount" runat="server"></asp:Label></td></tr>
            <tr><td>余额：</td><td><asp:Label ID="labAmount" runat="server"></asp:Label> <asp:HyperLink ID="hlkBuySMS" runat="server" Text="充值"></asp:HyperLink></td></tr>
            <tr><td>发送状态：</td><td><asp:Label ID="labSendState" runat="server"></asp:Label> <asp:Button ID="btnState" runat="server" Text="开启" OnClick="btnState_Click" /></td></tr>
            <tr><td></td><td><asp:TextBox ID="tbxSendMsg" runat="server" TextMode="MultiLine" Rows="6" Width="400px"></asp:TextBox></td></tr>
        </table>
    </form>
</body>
</html>
