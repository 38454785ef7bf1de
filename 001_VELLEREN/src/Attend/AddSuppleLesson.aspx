<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Attend.AddSuppleLesson" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>插班上课</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <p>班级：<asp:Label ID="labClassName" runat="server"></asp:Label> <asp:Label ID="labClassMsg" runat="server" ForeColor="Red"></asp:Label></p>
        学员：<asp:TextBox ID="tbxStudentID" runat="server"></asp:TextBox>
        <asp:Button ID="btnSearch" runat="server" Text="查 找" OnClick="btnSearch_Click" />
        <asp:Label ID="labMsg" runat="server" ForeColor="Red"></asp:Label>
        <asp:GridView ID="gvStudents" runat="server" AutoGenerateColumns="False" OnRowDataBound="gvStudents_RowDataBound">
            <Columns>
                <asp:BoundField DataField="StudentID" HeaderText="学号" />
                <asp:BoundField DataField="StudentName" HeaderText="姓名" />
                <asp:TemplateField HeaderText="选择">
                    <ItemTemplate><asp:HyperLink ID="hlkSelect" runat="server" Text="选择" NavigateUrl='<%# Request.Url.LocalPath + "?StudentID=" + Eval("StudentID") + "&LessonTimeID=" + Request.QueryString["LessonTimeID"] + "&geturl=" + Server.UrlEncode(Request.QueryString["geturl"]) %>'></asp:HyperLink></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <p><asp:Label ID="labStudentName" runat="server"></asp:Label></p>
        <table>
            <tr><td>插班类型：</td><td><asp:RadioButtonList ID="rblStuType" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="rblStuType_SelectedIndexChanged">
                    <asp:ListItem Value="0">试听</asp:ListItem>
                    <asp:ListItem Value="1">正式</asp:ListItem>
                    <asp:ListItem Value="2">补课</asp:ListItem>
                </asp:RadioButtonList></td></tr>
            <tr><td>课程包：</td><td><asp:DropDownList ID="ddlStuCourse" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlStuCourse_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><td>课时：</td><td><asp:TextBox ID="tbxLessons" runat="server" AutoPostBack="true" OnTextChanged="tbxLessons_TextChanged"></asp:TextBox></td></tr>
            <tr><td>单价：</td><td><asp:TextBox ID="tbxUnitPrice" runat="server"></asp:TextBox></td></tr>
            <tr><td>有效期：</td><td><asp:TextBox ID="tbxExpiryDate" runat="server"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:CheckBox ID="cbxAttend" runat="server" Text="同时考勤" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
