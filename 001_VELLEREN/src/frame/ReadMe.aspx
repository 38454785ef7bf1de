<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.frame.ReadMe" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>首页</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/readme.css" />
    <script type="text/javascript">
        function onClickLink(a, url) { if (url) window.location.href = url; }
        function openwindow(url, name, w, h, s) { window.open(url, name, 'width=' + w + ',height=' + h + ',scrollbars=' + s); }
        function __mt_open(url, target) { window.open(url, target); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <table class="tools">
            <tr>
                <td id="tdMsg" runat="server" visible="false" colspan="11"><asp:Literal ID="litMsg" runat="server"></asp:Literal></td>
            </tr>
            <tr>
                <td id="tdSignln" runat="server">刷卡签到</td>
                <td id="tdWWZ" runat="server">学校网站</td>
                <td id="tdDYXZ" runat="server">打印控件</td>
                <td id="tdMTWX" runat="server">微信平台</td>
                <td id="tdWX" runat="server">微信说明</td>
                <td id="tdMTS" runat="server">服务中心</td>
                <td id="tdMobile" runat="server">手机版</td>
                <td id="tdFK" runat="server">使用反馈</td>
                <td id="tdGD" runat="server">工单</td>
                <td id="tdPX" runat="server">培训</td>
                <td id="tdHelp" runat="server">帮助</td>
            </tr>
        </table>
        <asp:Literal ID="litMTMedia" runat="server"></asp:Literal>
        <h3>通告</h3>
        <asp:DataList ID="dalAnns" runat="server" RepeatLayout="Flow">
            <ItemTemplate>
                <div><a href="javascript:onClickLink(this,'../User/AnnShow.aspx?AnnID=<%# Eval("AnnID") %>')"><%# Eval("Subject") %></a> <span><%# Eval("DateAndTime", "{0:yyyy-MM-dd}") %></span></div>
            </ItemTemplate>
        </asp:DataList>
        <asp:Literal ID="litPagerButton2" runat="server"></asp:Literal>
        <h3>系统提醒</h3>
        <asp:Repeater ID="Repeater1" runat="server">
            <ItemTemplate>
                <div><a href="<%# GetNavigateUrl(Eval("ContentSql"), Eval("NavigateUrl"), Eval("ReminderID")) %>"><%# Eval("Message") %></a></div>
            </ItemTemplate>
        </asp:Repeater>
        <h3>我的任务</h3>
        <asp:Repeater ID="repTask" runat="server" OnItemDataBound="repTask_ItemDataBound">
            <ItemTemplate>
                <div><a href="<%# GetStatusUrl(Eval("TaskID")) %>"><%# Eval("Title") %></a> <span><%# Eval("DateAndTime", "{0:yyyy-MM-dd}") %></span>
                    <asp:HyperLink ID="hlkState" runat="server"></asp:HyperLink></div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton3" runat="server"></asp:Literal>
        <h3>在线用户（<asp:Label ID="labCount" runat="server"></asp:Label>）</h3>
        <asp:DataList ID="DataList1" runat="server" RepeatColumns="5" RepeatDirection="Horizontal">
            <ItemTemplate>
                <span title="<%# Eval("IP") %>"><%# Eval("UserName") %></span>
            </ItemTemplate>
        </asp:DataList>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
