<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin_Tools.MergeClass" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>合并校区</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        把校区 <asp:DropDownList ID="ddlSourceSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        的班级、选班与学员合并到 <asp:DropDownList ID="ddlTargetSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        <asp:Button ID="btnPost" runat="server" Text="合 并" OnClick="btnPost_Click" OnClientClick="return confirm('合并前先备份数据库，确定合并吗？');" />
        <br /><asp:Label ID="labMsg" runat="server" ForeColor="Red"></asp:Label>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
