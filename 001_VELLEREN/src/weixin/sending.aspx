<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.sending" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>正在发送消息</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <asp:Timer ID="Timer1" runat="server" Interval="10000" Enabled="false" OnTick="Timer1_Tick"></asp:Timer>
                <asp:Button ID="btnClear" runat="server" Text="全部删除" OnClick="btnClear_Click" />
                <asp:CheckBox ID="cbxAutoRefresh" runat="server" Text="自动刷新" AutoPostBack="true" OnCheckedChanged="cbxAutoRefresh_CheckedChanged" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <asp:GridView ID="GridView1" runat="server"></asp:GridView>
                <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
