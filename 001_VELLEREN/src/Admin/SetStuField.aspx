<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.SetStuField" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>学员字段</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        学员角色：<asp:Label ID="labRoleName" runat="server"></asp:Label>（报名表中显示的字段）
        <asp:CheckBoxList ID="cblField" runat="server" RepeatColumns="6" RepeatDirection="Horizontal"></asp:CheckBoxList>
        <asp:Button ID="btnSave" runat="server" Text="保 存" OnClick="btnSave_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="StuRole.aspx">返回</a></span>
    </form>
</body>
</html>
