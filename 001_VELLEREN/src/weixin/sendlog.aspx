<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.sendlog" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>发送微信消息日志</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        <asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList>
        <asp:DropDownList ID="ddlMsgType" runat="server" DataTextField="RemindName" DataValueField="RemindID"></asp:DropDownList>
        <asp:DropDownList ID="ddlResult" runat="server">
            <asp:ListItem Value="1">全部</asp:ListItem>
            <asp:ListItem Value="0">失败</asp:ListItem>
        </asp:DropDownList>
        <asp:TextBox ID="tbxStartDate" runat="server"></asp:TextBox> - <asp:TextBox ID="tbxEndDate" runat="server"></asp:TextBox>
        <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlUser" />
        <asp:Button ID="btnSelect" runat="server" Text="查 询" OnClick="btnSelect_Click" />
        <asp:GridView ID="GridView1" runat="server"></asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
