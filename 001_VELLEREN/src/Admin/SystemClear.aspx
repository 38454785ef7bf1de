<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.SystemClear" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>系统清理</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><th>项目</th><th>记录数</th><th>清除多少天以前的</th><th></th></tr>
            <tr><td>消息发送队列</td><td><asp:Label ID="labMsgCount1" runat="server"></asp:Label></td>
                <td><asp:TextBox ID="tbxDay1" runat="server" Text="30" Width="50px"></asp:TextBox> 天</td>
                <td><asp:Button ID="btnSubmit1" runat="server" Text="清 除" OnClick="btnSubmit1_Click" OnClientClick="return confirm('确定清除吗？');" /></td></tr>
            <tr><td>微信消息（未发送）</td><td><asp:Label ID="labMsgCount2" runat="server"></asp:Label></td>
                <td><asp:TextBox ID="tbxDay2" runat="server" Text="30" Width="50px"></asp:TextBox> 天</td>
                <td><asp:Button ID="btnSubmit2" runat="server" Text="清 除" OnClick="btnSubmit2_Click" OnClientClick="return confirm('确定清除吗？');" /></td></tr>
            <tr><td>微信消息（已发送）</td><td><asp:Label ID="labMsgCount3" runat="server"></asp:Label></td>
                <td><asp:TextBox ID="tbxDay3" runat="server" Text="30" Width="50px"></asp:TextBox> 天</td>
                <td><asp:Button ID="btnSubmit3" runat="server" Text="清 除" OnClick="btnSubmit3_Click" OnClientClick="return confirm('确定清除吗？');" /></td></tr>
            <tr><td>短信发送历史</td><td><asp:Label ID="labMsgCount4" runat="server"></asp:Label></td>
                <td><asp:TextBox ID="tbxDay4" runat="server" Text="30" Width="50px"></asp:TextBox> 天</td>
                <td><asp:Button ID="btnSubmit4" runat="server" Text="清 除" OnClick="btnSubmit4_Click" OnClientClick="return confirm('确定清除吗？');" /></td></tr>
            <tr><td>邮件发送历史</td><td><asp:Label ID="labMsgCount5" runat="server"></asp:Label></td>
                <td><asp:TextBox ID="tbxDay5" runat="server" Text="30" Width="50px"></asp:TextBox> 天</td>
                <td><asp:Button ID="btnSubmit5" runat="server" Text="清 除" OnClick="btnSubmit5_Click" OnClientClick="return confirm('确定清除吗？');" /></td></tr>
        </table>
    </form>
</body>
</html>
