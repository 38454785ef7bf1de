<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Personnel.UserSignIn" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>员工签到</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        日期：<asp:TextBox ID="tbxDateAndTime" runat="server" Width="90px"></asp:TextBox>
        <asp:Button ID="btnShow" runat="server" Text="查 看" OnClick="btnShow_Click" />
        <asp:Button ID="btnUp" runat="server" Text="上一月" OnClick="btnUp_Click" />
        <asp:Button ID="btnDown" runat="server" Text="下一月" OnClick="btnDown_Click" />
        <asp:HyperLink ID="hlkManage" runat="server"></asp:HyperLink>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" OnRowDataBound="GridView1_RowDataBound"></asp:GridView>
    </form>
</body>
</html>
