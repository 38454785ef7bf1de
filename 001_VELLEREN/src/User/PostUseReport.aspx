<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.User.PostUseReport" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>使用反馈</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <table class="form">
            <tr><th>反馈主题</th><td><asp:TextBox ID="tbxReportName" runat="server" MaxLength="100" Width="400px"></asp:TextBox>
                <asp:RequiredFieldValidator ID="_tbxReportName" runat="server" ControlToValidate="tbxReportName" ErrorMessage="请输入反馈主题！" Display="Dynamic" EnableClientScript="false"></asp:RequiredFieldValidator></td></tr>
            <tr><th>反馈类型</th><td><asp:DropDownList ID="ddlUseReportType" runat="server">
                <asp:ListItem Value="1">建议</asp:ListItem>
                <asp:ListItem Value="2">错误</asp:ListItem>
                <asp:ListItem Value="3">咨询</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><th>反馈内容</th><td><asp:TextBox ID="tbxReportContent" runat="server" TextMode="MultiLine" Rows="8" Width="400px"></asp:TextBox>
                <asp:RequiredFieldValidator ID="_tbxReportContent" runat="server" ControlToValidate="tbxReportContent" ErrorMessage="请输入反馈内容！" Display="Dynamic" EnableClientScript="false"></asp:RequiredFieldValidator></td></tr>
            <tr><th></th><td><asp:Button ID="btnPost" runat="server" Text="提 交" OnClick="btnPost_Click" /></td></tr>
        </table>
        <asp:DataList ID="DataList1" runat="server"></asp:DataList>
    </form>
</body>
</html>
