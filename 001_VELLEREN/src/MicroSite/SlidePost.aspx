<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.MicroSite.SlidePost" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>广告板</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>名称：</td><td><asp:TextBox ID="tbxSlideName" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr><td>模式：</td><td><asp:RadioButtonList ID="rblSlideMode" runat="server" RepeatDirection="Horizontal">
                    <asp:ListItem Value="0" Selected="True">轮播</asp:ListItem>
                    <asp:ListItem Value="1">平铺</asp:ListItem>
                </asp:RadioButtonList></td></tr>
            <tr><td>第1幅：</td><td>标题<asp:TextBox ID="tbxTitle1" runat="server"></asp:TextBox> 图片<asp:TextBox ID="tbxImage1" runat="server"></asp:TextBox> 链接<asp:TextBox ID="tbxUrl1" runat="server"></asp:TextBox></td></tr>
            <tr><td>第2幅：</td><td>标题<asp:TextBox ID="tbxTitle2" runat="server"></asp:TextBox> 图片<asp:TextBox ID="tbxImage2" runat="server"></asp:TextBox> 链接<asp:TextBox ID="tbxUrl2" runat="server"></asp:TextBox></td></tr>
            <tr><td>第3幅：</td><td>标题<asp:TextBox ID="tbxTitle3" runat="server"></asp:TextBox> 图片<asp:TextBox ID="tbxImage3" runat="server"></asp:TextBox> 链接<asp:TextBox ID="tbxUrl3" runat="server"></asp:TextBox></td></tr>
            <tr><td>第4幅：</td><td>标题<asp:TextBox ID="tbxTitle4" runat="server"></asp:TextBox> 图片<asp:TextBox ID="tbxImage4" runat="server"></asp:TextBox> 链接<asp:TextBox ID="tbxUrl4" runat="server"></asp:TextBox></td></tr>
            <tr><td>第5幅：</td><td>标题<asp:TextBox ID="tbxTitle5" runat="server"></asp:TextBox> 图片<asp:TextBox ID="tbxImage5" runat="server"></asp:TextBox> 链接<asp:TextBox ID="tbxUrl5" runat="server"></asp:TextBox></td></tr>
            <tr><td>显示：</td><td><asp:DropDownList ID="ddlLockSite" runat="server">
                    <asp:ListItem Value="1">公开</asp:ListItem>
                    <asp:ListItem Value="0">不公开</asp:ListItem>
                </asp:DropDownList></td></tr>
            <tr><td></td><td><asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
