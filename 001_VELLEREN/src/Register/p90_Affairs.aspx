<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.Affairs" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>选班处理</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table id="tabPost" runat="server" class="form">
            <tr><th>处理方式</th><td><asp:RadioButtonList ID="rblType" runat="server" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="rblType_SelectedIndexChanged">
                <asp:ListItem Value="0">修改选班</asp:ListItem>
                <asp:ListItem Value="1">班级选班</asp:ListItem>
                <asp:ListItem Value="2">一对一开班</asp:ListItem>
            </asp:RadioButtonList></td></tr>
        </table>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
