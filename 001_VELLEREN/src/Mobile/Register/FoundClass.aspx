<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Register.FoundClass" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>选择班级</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:Ann ID="Ann1" runat="server" />
        <table class="form">
            <tr><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID" AutoPostBack="true" OnSelectedIndexChanged="ddlSchool_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><th>课程类别</th><td><asp:DropDownList ID="ddlCourseType" runat="server" DataTextField="CourseTypeName" DataValueField="CourseTypeID" AutoPostBack="true" OnSelectedIndexChanged="ddlCourseType_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><th>课程</th><td><asp:DropDownList ID="ddlCourse" runat="server" DataTextField="CourseName" DataValueField="CourseID"></asp:DropDownList></td></tr>
            <tr><th>状态</th><td><asp:DropDownList ID="ddlClassState" runat="server">
                <asp:ListItem Value="4">未结课</asp:ListItem>
                <asp:ListItem Value="1">未开课</asp:ListItem>
                <asp:ListItem Value="2">上课中</asp:ListItem>
                <asp:ListItem Value="0">全部</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><th>老师</th><td><asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlTeacher" /></td></tr>
        </table>
        <asp:Button ID="btnSelect" runat="server" Text="查 询" OnClick="btnSelect_Click" />
        <asp:Repeater ID="repBlock" runat="server" OnItemDataBound="repBlock_ItemDataBound" OnItemCommand="repBlock_ItemCommand">
            <ItemTemplate>
                <div class="block">
                    <b><%# Eval("ClassID") %> <%# Eval("ClassName") %></b> <%# Eval("CourseName") %> <%# Eval("TeacherName") %> <%# Eval("StartDate", "{0:yyyy-MM-dd}") %> <%# Eval("StuCount") %>/<%# Eval("PlanCount") %>
                    <span id="divAdd" runat="server"><asp:HyperLink ID="hlkAdd" runat="server" Text="选择" NavigateUrl='<%# "AddStudent.aspx?StudentID=" + Server.UrlEncode(Request.QueryString["StudentID"] ?? "") + "&selects=" + Server.UrlEncode(Request.QueryString["selects"] ?? "") + "&ClassID=" + Eval("ClassID") %>'></asp:HyperLink></span>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
