<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.remindPost2" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>微信提醒内容</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="labRemind" runat="server"></asp:Label></h3>
        <table>
            <tr><td>开头：</td><td><asp:TextBox ID="tbxFirst" runat="server" Width="300px"></asp:TextBox> 颜色 <asp:TextBox ID="tbxFirstColor" runat="server" Width="70px"></asp:TextBox>
                <br /><asp:Label ID="labFirst" runat="server"></asp:Label></td></tr>
            <tr><td>关键字1：</td><td>
                <asp:DropDownList ID="ddlKeyword1" runat="server"></asp:DropDownList>
                颜色 <asp:TextBox ID="tbxKeyword1Color" runat="server" Width="70px"></asp:TextBox></td></tr>
            <tr><td>关键字2：</td><td>
                <asp:DropDownList ID="ddlKeyword2" runat="server"></asp:DropDownList>
                颜色 <asp:TextBox ID="tbxKeyword2Color" runat="server" Width="70px"></asp:TextBox></td></tr>
            <tr><td>关键字3：</td><td>
                <asp:DropDownList ID="ddlKeyword3" runat="server"></asp:DropDownList>
                颜色 <asp:TextBox ID="tbxKeyword3Color" runat="server" Width="70px"></asp:TextBox></td></tr>
            <tr><td>关键字4：</td><td>
                <asp:DropDownList ID="ddlKeyword4" runat="server"></asp:DropDownList>
                颜色 <asp:TextBox ID="tbxKeyword4Color" runat="server" Width="70px"></asp:TextBox></td></tr>
            <tr><td>关键字5：</td><td>
                <asp:DropDownList ID="ddlKeyword5" runat="server"></asp:DropDownList>
                颜色 <asp:TextBox ID="tbxKeyword5Color" runat="server" Width="70px"></asp:TextBox></td></tr>
            <tr><td>结尾：</td><td><asp:TextBox ID="tbxRemark" runat="server" Width="300px"></asp:TextBox> 颜色 <asp:TextBox ID="tbxRemarkColor" runat="server" Width="70px"></asp:TextBox>
                <br /><asp:Label ID="labRemark" runat="server"></asp:Label></td></tr>
            <tr id="trArticle" runat="server"><td>图文：</td><td><asp:DropDownList ID="ddlArticle" runat="server"></asp:DropDownList></td></tr>
            <tr><td></td><td><asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
                <span id="__mt_labBack" runat="server" class="back"><a href="remind.aspx">返回</a></span></td></tr>
        </table>
    </form>
</body>
</html>
