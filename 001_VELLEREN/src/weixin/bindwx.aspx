<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.bindwx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>微信绑定</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="labTitleName" runat="server"></asp:Label></h3>
        <asp:Panel ID="Panel2" runat="server">
            <p>一、关注公众号</p><div id="divGZ" runat="server" style="width:350px;height:350px;background-repeat:no-repeat;"></div>
            <p>二、扫码绑定</p><div id="divSBind" runat="server" style="width:350px;height:350px;background-repeat:no-repeat;"></div>
            <p>三、绑定方法</p><div id="divBind" runat="server" style="width:350px;height:350px;background-repeat:no-repeat;"></div>
        </asp:Panel>
    </form>
</body>
</html>
