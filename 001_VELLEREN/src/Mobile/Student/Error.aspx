<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.Error" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>提示</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <div class="message"><asp:Label ID="labMessage" runat="server"></asp:Label></div>
        <p><input id="btnSendBUG" runat="server" type="button" value="发送错误报告" onclick="window.location.href='../SendBug.aspx';" />
            <input id="btnBack" runat="server" type="button" value="返回" onclick="history.back();" /></p>
    </form>
</body>
</html>
