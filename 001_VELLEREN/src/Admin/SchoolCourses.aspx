<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.SchoolCourses" %>
<%@ Import Namespace="VELLEREN" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>校区课程</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        校区：<asp:Label ID="labSchoolName" runat="server"></asp:Label>
        课程分类：<asp:DropDownList ID="ddlCourseType" runat="server" DataSource='<%# swq.Cache.Fill(swq.Cache.GetCourseType(), "全部分类") %>' DataTextField="CourseTypeName" DataValueField="CourseTypeID"></asp:DropDownList>
        <asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" />
        <asp:Button ID="btnAdd" runat="server" Text="设置课程" OnClick="btnAdd_Click" />
        <asp:HyperLink ID="hlkUp" runat="server" Text="返回"></asp:HyperLink>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="CourseID" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="CourseID" HeaderText="编号" />
                <asp:BoundField DataField="CourseName" HeaderText="课程" />
                <asp:TemplateField HeaderText="分类">
                    <ItemTemplate><asp:Label ID="labCourseTypeName" runat="server" Text='<%# Eval("CourseTypeName") %>'></asp:Label></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="Price" HeaderText="价格" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="UnitName" HeaderText="单位" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
