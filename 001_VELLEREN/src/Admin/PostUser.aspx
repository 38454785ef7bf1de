<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.PostUser" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>用户</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
    <script type="text/javascript">
        function Face(v) { var img = document.getElementById("imgFace"); if (img) img.src = "../Images/face/" + v; }
        function checkPassword(s, a) { a.IsValid = document.getElementById("tbxPassword").value == document.getElementById("tbxPassword2").value; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <table>
            <tr><td>真实姓名：</td><td><asp:TextBox ID="tbxTrueName" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr><td>登录名：</td><td><asp:TextBox ID="tbxUserName" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr><td>密　码：</td><td><asp:TextBox ID="tbxPassword" runat="server" TextMode="Password"></asp:TextBox>（修改时留空则不改）</td></tr>
            <tr><td>确认密码：</td><td><asp:TextBox ID="tbxPassword2" runat="server" TextMode="Password"></asp:TextBox>
                <asp:CustomValidator ID="_Password" runat="server" ClientValidationFunction="checkPassword" ErrorMessage="两次输入的密码不一致。"></asp:CustomValidator></td></tr>
            <tr><td>头　像：</td><td><asp:DropDownList ID="ddlUserFace" runat="server">
                    <asp:ListItem Value="1.gif">头像 1</asp:ListItem>
                    <asp:ListItem Value="2.gif">头像 2</asp:ListItem>
                    <asp:ListItem Value="3.gif">头像 3</asp:ListItem>
                    <asp:ListItem Value="4.gif">头像 4</asp:ListItem>
                </asp:DropDownList> <asp:Image ID="imgFace" runat="server" ImageUrl="~/Images/face/1.gif" /></td></tr>
            <tr><td>手　机：</td><td><asp:TextBox ID="tbxPhone" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr><td>校　区：</td><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><td>状　态：</td><td><asp:DropDownList ID="ddlLockState" runat="server">
                    <asp:ListItem Value="0">禁用</asp:ListItem>
                    <asp:ListItem Value="1">启用</asp:ListItem>
                </asp:DropDownList></td></tr>
            <tr><td>用户组：</td><td>
                <asp:UpdatePanel ID="upPub" runat="server"><ContentTemplate>
                <table><tr>
                    <td><asp:ListBox ID="lbxSelected" runat="server" SelectionMode="Multiple" Rows="8" Width="180px"></asp:ListBox></td>
                    <td><asp:DropDownList ID="ddlSchool0" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList><br />
                        <asp:Button ID="btnAddUser" runat="server" Text="&lt;&lt; 加入" OnClick="btnAddUser_Click" /><br />
                        <asp:Button ID="btnRemoveUser" runat="server" Text="移出 &gt;&gt;" OnClick="btnRemoveUser_Click" /></td>
                    <td><asp:ListBox ID="lbxUserGroups" runat="server" SelectionMode="Multiple" Rows="8" Width="180px"></asp:ListBox></td>
                </tr></table>
                </ContentTemplate></asp:UpdatePanel>
            </td></tr>
            <tr><td></td><td><asp:Button ID="btnAdd" runat="server" Text="提 交" OnClick="btnAdd_Click" />
                <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span></td></tr>
        </table>
    </form>
</body>
</html>
