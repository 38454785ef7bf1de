<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Error" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>提示</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Image ID="imgIco" runat="server" />
        <div class="message"><asp:Label ID="labMessage" runat="server"></asp:Label></div>
        <p>
            <span id="labSendBUG" runat="server">发送错误报告：</span>
            <input id="btnSendBUG" runat="server" type="button" value="发送" onclick="window.location.href='bug.aspx';" />
            <input id="btnBack" runat="server" type="button" value="返回" onclick="history.back();" />
            <asp:Button ID="btnReg" runat="server" Text="注册" Visible="false" OnClick="btnReg_Click" />
        </p>
    </form>
</body>
</html>
