<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Admin.PostUserGroup" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>用户组</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <table>
            <tr><td>名　称：</td><td><asp:TextBox ID="tbxUserGroupName" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr><td>成　员：</td><td>
                <table><tr>
                    <td><asp:CheckBoxList ID="lbxSelected" runat="server"></asp:CheckBoxList></td>
                    <td><asp:DropDownList ID="ddlSchool0" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList><br />
                        <asp:Button ID="btnAddUser" runat="server" Text="&lt;&lt; 加入" Width="80px" OnClick="btnAddUser_Click" /><br />
                        <asp:Button ID="btnRemoveUser" runat="server" Text="移出 &gt;&gt;" Width="80px" OnClick="btnRemoveUser_Click" /></td>
                    <td><asp:CheckBoxList ID="lbxUsers" runat="server"></asp:CheckBoxList></td>
                </tr></table>
            </td></tr>
            <tr><td>备　注：</td><td><asp:TextBox ID="tbxRemark" runat="server" MaxLength="200"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnAdd" runat="server" Text="提 交" OnClick="btnAdd_Click" />
                <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span></td></tr>
        </table>
    </form>
</body>
</html>
