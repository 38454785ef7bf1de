<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.FoundClass" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>选课</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="face" runat="server" class="face"></div>
        <p><asp:Label ID="labName" runat="server"></asp:Label> <asp:Label ID="labSchoolName" runat="server"></asp:Label></p>
        <p>校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID" AutoPostBack="true" OnSelectedIndexChanged="ddlSchool_SelectedIndexChanged"></asp:DropDownList></p>
        <p>分类：<asp:DropDownList ID="ddlCourseType" runat="server" DataTextField="CourseTypeName" DataValueField="CourseTypeID" AutoPostBack="true" OnSelectedIndexChanged="ddlCourseType_SelectedIndexChanged"></asp:DropDownList></p>
        <p>课程：<asp:DropDownList ID="ddlCourse" runat="server" DataTextField="CourseName" DataValueField="CourseID"></asp:DropDownList></p>
        <p>老师：<asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></p>
        <asp:Button ID="btnSelect" runat="server" Text="查 找" OnClick="btnSelect_Click" />
        <asp:Repeater ID="repBlock" runat="server" OnItemDataBound="repBlock_ItemDataBound" OnItemCommand="repBlock_ItemCommand">
            <ItemTemplate>
                <div class="block">
                    <b><%# Eval("ClassName") %></b> <%# Eval("CourseName") %> <%# Eval("TeacherName") %> <%# Eval("StuCount") %>/<%# Eval("PlanCount") %>
                    <asp:HyperLink ID="hlkAdd" runat="server" Text="报名" NavigateUrl='<%# "BuyClass.aspx?ClassID=" + Eval("ClassID") %>'></asp:HyperLink>
                </div>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
