<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.SMS.sys_Sending" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>正在发送</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate>
            <asp:Button ID="btnClear" runat="server" Text="清 空" OnClick="btnClear_Click" OnClientClick="return confirm('确定清空正在发送的短信吗？');" />
            <asp:CheckBox ID="cbxShowApp" runat="server" Text="显示应用消息" AutoPostBack="true" OnCheckedChanged="Timer1_Tick" />
            <asp:CheckBox ID="cbxAutoRefresh" runat="server" Text="自动刷新" AutoPostBack="true" OnCheckedChanged="cbxAutoRefresh_CheckedChanged" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
            <asp:Timer ID="Timer1" runat="server" Interval="10000" Enabled="false" OnTick="Timer1_Tick"></asp:Timer>
            <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="smsID">
                <Columns>
                    <asp:BoundField DataField="TargetNo" HeaderText="号码" />
                    <asp:BoundField DataField="ClientName" HeaderText="接收人" />
                    <asp:BoundField DataField="Content" HeaderText="内容" />
                    <asp:BoundField DataField="DateAndTime" HeaderText="时间" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
                    <asp:BoundField DataField="Errors" HeaderText="失败次数" />
                    <asp:BoundField DataField="TrueName" HeaderText="发送人" />
                </Columns>
            </asp:GridView>
            <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        </ContentTemplate></asp:UpdatePanel>
    </form>
</body>
</html>
