<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.SMS.sys_Sending" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>待发短信</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
            <asp:Timer ID="Timer1" runat="server" Interval="10000" Enabled="false" OnTick="Timer1_Tick"></asp:Timer>
            <asp:CheckBox ID="cbxAutoRefresh" runat="server" Text="自动刷新" AutoPostBack="true" OnCheckedChanged="cbxAutoRefresh_CheckedChanged" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate>
            <asp:Repeater ID="repBlock" runat="server">
                <ItemTemplate>
                    <div class="block">
                        <b><%# Eval("ClientName") %> <%# Eval("TargetNo") %></b> <%# Eval("DateAndTime", "{0:yyyy-MM-dd HH:mm}") %> 失败 <%# Eval("Errors") %> 次<br />
                        <%# Eval("Content") %>
                    </div>
                </ItemTemplate>
            </asp:Repeater>
            <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        </ContentTemplate></asp:UpdatePanel>
        <asp:Button ID="btnClear" runat="server" Text="清 空" OnClick="btnClear_Click" OnClientClick="return confirm('确定清空吗？');" />
    </form>
</body>
</html>
