<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.topc" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <meta http-equiv="refresh" content="1;url=../Login.aspx" />
    <title>电脑版</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div class="block"><asp:Label ID="labMessage" runat="server"></asp:Label> <a href="../Login.aspx">电脑版</a></div>
    </form>
</body>
</html>
