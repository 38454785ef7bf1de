<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.AnnPost" %>
<%@ Register Src="~/HtmlBox/HtmlBox.ascx" TagPrefix="uc" TagName="HtmlBox" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>发布公告</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>主题：</td><td><asp:TextBox ID="tbxSubject" runat="server" MaxLength="200" Width="400px"></asp:TextBox></td></tr>
            <tr><td>查看者：</td><td><asp:DropDownList ID="ddlViewer" runat="server">
                <asp:ListItem Value="1">所有人</asp:ListItem>
                <asp:ListItem Value="2">员工</asp:ListItem>
                <asp:ListItem Value="3">学员</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><td>内容：</td><td><uc:HtmlBox ID="tbxContent" runat="server" /></td></tr>
            <tr><td>日期：</td><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><td>录入员：</td><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="提 交" OnClick="btnPost_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="AnnList.aspx">返回</a></span>
    </form>
</body>
</html>
