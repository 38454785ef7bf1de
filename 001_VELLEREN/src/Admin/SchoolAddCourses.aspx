<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.SchoolAddCourses" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>校区课程设置</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        校区：<asp:Label ID="labSchoolName" runat="server"></asp:Label>
        <table><tr>
            <td>本校区的课程<br /><asp:ListBox ID="lbxSelected" runat="server" SelectionMode="Multiple" Rows="14" Width="200px"></asp:ListBox></td>
            <td><asp:Button ID="btnAdd" runat="server" Text="&lt; 加入" OnClick="btnAdd_Click" /><br />
                <asp:Button ID="btnClear" runat="server" Text="移出 &gt;" OnClick="btnClear_Click" /></td>
            <td><asp:DropDownList ID="ddlCourseType" runat="server" DataTextField="CourseTypeName" DataValueField="CourseTypeID" AutoPostBack="true" OnSelectedIndexChanged="ddlCourseType_SelectedIndexChanged"></asp:DropDownList><br />
                <asp:ListBox ID="lbxCourses" runat="server" SelectionMode="Multiple" Rows="13" Width="200px"></asp:ListBox></td>
        </tr></table>
        <asp:Button ID="btnSubmit" runat="server" Text="保 存" OnClick="btnSubmit_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
