<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Admin.PostUser" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>用户</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
    <script type="text/javascript">
        function Face(v) { var img = document.getElementById("imgFace"); if (img) img.src = "../../Images/face/" + v; }
        function checkPassword(s, a) { a.IsValid = document.getElementById("__tbxPassword").value == document.getElementById("tbxPassword2").value; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <uc:col_Header ID="col_Header1" runat="server" />
        <table class="form">
            <tr><th>真实姓名</th><td><asp:TextBox ID="tbxTrueName" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr><th>登录名</th><td><asp:TextBox ID="__tbxUserName" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr><th>密码</th><td><asp:TextBox ID="__tbxPassword" runat="server" TextMode="Password"></asp:TextBox>（修改时留空则不改）</td></tr>
            <tr><th>确认密码</th><td><asp:TextBox ID="tbxPassword2" runat="server" TextMode="Password"></asp:TextBox>
                <asp:CustomValidator ID="_Password" runat="server" ClientValidationFunction="checkPassword" ErrorMessage="两次输入的密码不一致。"></asp:CustomValidator></td></tr>
            <tr><th>头像</th><td><asp:DropDownList ID="ddlUserFace" runat="server">
                    <asp:ListItem Value="1.gif">头像 1</asp:ListItem>
                    <asp:ListItem Value="2.gif">头像 2</asp:ListItem>
                    <asp:ListItem Value="3.gif">头像 3</asp:ListItem>
                    <asp:ListItem Value="4.gif">头像 4</asp:ListItem>
                </asp:DropDownList> <asp:Image ID="imgFace" runat="server" ImageUrl="~/Images/face/1.gif" /></td></tr>
            <tr><th>手机</th><td><asp:TextBox ID="tbxMobileTel" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>状态</th><td><asp:DropDownList ID="ddlLockState" runat="server">
                    <asp:ListItem Value="0">禁用</asp:ListItem>
                    <asp:ListItem Value="1">启用</asp:ListItem>
                </asp:DropDownList></td></tr>
            <tr><th>用户组</th><td>
                <asp:UpdatePanel ID="upUserGroup" runat="server"><ContentTemplate>
                    <asp:CheckBoxList ID="lbxUserGroups" runat="server"></asp:CheckBoxList>
                    <asp:DropDownList ID="ddlSchool0" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
                    <asp:Button ID="btnAddUser" runat="server" Text="加 入" OnClick="btnAddUser_Click" CausesValidation="false" />
                </ContentTemplate></asp:UpdatePanel>
                <asp:UpdatePanel ID="upSelected" runat="server"><ContentTemplate>
                    <asp:CheckBoxList ID="lbxSelected" runat="server"></asp:CheckBoxList>
                    <asp:Button ID="btnRemoveUser" runat="server" Text="移 出" OnClick="btnRemoveUser_Click" CausesValidation="false" />
                </ContentTemplate><Triggers><asp:AsyncPostBackTrigger ControlID="btnAddUser" EventName="Click" /></Triggers></asp:UpdatePanel>
            </td></tr>
        </table>
        <asp:Button ID="btnAdd" runat="server" Text="提 交" OnClick="btnAdd_Click" />
        <a href="User.aspx">返回</a>
    </form>
</body>
</html>
