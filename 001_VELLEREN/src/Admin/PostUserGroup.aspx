<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.PostUserGroup" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>用户组</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>名　称：</td><td><asp:TextBox ID="tbxUserGroupName" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr><td>成　员：</td><td>
                <table><tr>
                    <td><asp:ListBox ID="lbxSelected" runat="server" SelectionMode="Multiple" Rows="10" Width="180px"></asp:ListBox></td>
                    <td><asp:DropDownList ID="ddlSchool0" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList><br />
                        <asp:Button ID="btnAddUser" runat="server" Text="&lt;&lt; 加入" Width="80px" OnClick="btnAddUser_Click" /><br />
                        <asp:Button ID="btnRemoveUser" runat="server" Text="移出 &gt;&gt;" Width="80px" OnClick="btnRemoveUser_Click" /></td>
                    <td><asp:ListBox ID="lbxUsers" runat="server" SelectionMode="Multiple" Rows="10" Width="180px"></asp:ListBox></td>
                </tr></table>
            </td></tr>
            <tr><td>备　注：</td><td><asp:TextBox ID="tbxRemark" runat="server" MaxLength="200"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnAdd" runat="server" Text="提 交" OnClick="btnAdd_Click" />
                <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span></td></tr>
        </table>
    </form>
</body>
</html>
