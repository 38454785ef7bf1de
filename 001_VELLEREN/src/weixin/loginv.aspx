<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.loginv" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>微信登录</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <p><asp:Label ID="labMsg" runat="server"></asp:Label></p>
        <div id="divBinds" runat="server" visible="false">
            <asp:Repeater ID="repBinds" runat="server" OnItemCommand="repBinds_ItemCommand">
                <ItemTemplate>
                    <div class="block"><asp:LinkButton ID="lbnSelect" runat="server" CommandName="select" CommandArgument='<%# Eval("OpenID") + "$" + Eval("CID") + "$" + Eval("UserType") %>'><%# Eval("CName") %></asp:LinkButton></div>
                </ItemTemplate>
            </asp:Repeater>
        </div>
        <asp:Button ID="btnV" runat="server" Text="确认登录" OnClick="btnV_Click" />
        <div id="divAWM" runat="server" visible="false"><img id="imgCode" runat="server" src="" alt="" /></div>
        <asp:Button ID="btnAddBind" runat="server" Text="绑定帐号" OnClick="btnAddBind_Click" />
    </form>
</body>
</html>
