<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Class.CollChangeClass" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>集体转班</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table class="form">
            <tr><th>科目系列</th><td><asp:DropDownList ID="ddlCourseType" runat="server" DataTextField="CourseTypeName" DataValueField="CourseTypeID" AutoPostBack="true" OnSelectedIndexChanged="ddlCourseType_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><th>科目</th><td><asp:DropDownList ID="ddlCourse" runat="server" DataTextField="CourseName" DataValueField="CourseID" AutoPostBack="true" OnSelectedIndexChanged="ddlCourse_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><th>状态</th><td><asp:DropDownList ID="ddlState" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlState_SelectedIndexChanged">
                <asp:ListItem Value="0">全部</asp:ListItem><asp:ListItem Value="1">未开课</asp:ListItem><asp:ListItem Value="2">上课中</asp:ListItem><asp:ListItem Value="3">已结课</asp:ListItem><asp:ListItem Value="4">未结课</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><th>转入班级</th><td><asp:DropDownList ID="ddlClass" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClass_SelectedIndexChanged"></asp:DropDownList></td></tr>
        </table>
        <table class="form">
            <tr><th>本班学员</th><th></th><th>转入班级学员</th></tr>
            <tr><td><asp:ListBox ID="lbxSelected" runat="server" Rows="15" Width="180px"></asp:ListBox></td>
                <td><asp:Button ID="btnAddStudent" runat="server" Text="转班 &gt;&gt;" OnClick="btnAddStudent_Click" /></td>
                <td><asp:ListBox ID="lbxStudents" runat="server" Rows="15" Width="180px"></asp:ListBox></td></tr>
        </table>
        <asp:Label ID="labMsg" runat="server" ForeColor="Red"></asp:Label>
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
