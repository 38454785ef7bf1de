<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.SchoolUsers" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>校区用户</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        校区：<asp:Label ID="labSchoolName" runat="server"></asp:Label>
        <table><tr>
            <td><asp:ListBox ID="lbxSelected" runat="server" SelectionMode="Multiple" Rows="10" Width="180px"></asp:ListBox></td>
            <td><asp:DropDownList ID="ddlUserGroup" runat="server" DataTextField="UserGroupName" DataValueField="UserGroupID"></asp:DropDownList><br />
                <asp:Button ID="btnAddUser" runat="server" Text="&lt; 加入" OnClick="btnAddUser_Click" /><br />
                <asp:Button ID="btnRemoveUser" runat="server" Text="移出 &gt;" OnClick="btnRemoveUser_Click" /></td>
            <td><asp:ListBox ID="lbxUsers" runat="server" SelectionMode="Multiple" Rows="10" Width="180px"></asp:ListBox></td>
        </tr></table>
        校区外用户：<asp:DataList ID="dlgUsers" runat="server" RepeatDirection="Horizontal" RepeatColumns="8"><ItemTemplate><%# Eval("TrueName") %></ItemTemplate></asp:DataList>
        <asp:Button ID="btnAdd" runat="server" Text="保 存" OnClick="btnAdd_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
