<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.SMS.sys_Account" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>短信帐户</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <table class="form">
            <tr><th>帐号</th><td><asp:Label ID="labAccount" runat="server"></asp:Label></td></tr>
            <tr><th>余额</th><td><asp:Label ID="labAmount" runat="server"></asp:Label></td></tr>
            <tr><th>发送</th><td><asp:Label ID="labSendState" runat="server"></asp:Label><br /><asp:TextBox ID="tbxSendMsg" runat="server" TextMode="MultiLine" Rows="5" ReadOnly="true"></asp:TextBox></td></tr>
            <tr><th>接收</th><td><asp:Label ID="labReceiveState" runat="server"></asp:Label><br /><asp:TextBox ID="tbxReceiveMsg" runat="server" TextMode="MultiLine" Rows="5" ReadOnly="true"></asp:TextBox></td></tr>
        </table>
    </form>
</body>
</html>
