<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.FoundClass" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>开班信息查询</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:Ann ID="Ann1" runat="server" />
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID" AutoPostBack="true" OnSelectedIndexChanged="ddlSchool_SelectedIndexChanged"></asp:DropDownList>
        班号：<asp:TextBox ID="tbxClassID" runat="server" Width="60px"></asp:TextBox>
        班名：<asp:TextBox ID="tbxClassName" runat="server" Width="100px"></asp:TextBox>
        课程类别：<asp:DropDownList ID="ddlCourseType" runat="server" DataTextField="CourseTypeName" DataValueField="CourseTypeID" AutoPostBack="true" OnSelectedIndexChanged="ddlCourseType_SelectedIndexChanged"></asp:DropDownList>
        课程：<asp:DropDownList ID="ddlCourse" runat="server" DataTextField="CourseName" DataValueField="CourseID"></asp:DropDownList>
        类型：<asp:DropDownList ID="ddlClassType" runat="server">
            <asp:ListItem Value="-1">全部</asp:ListItem>
            <asp:ListItem Value="0">班课</asp:ListItem>
            <asp:ListItem Value="1">一对一</asp:ListItem>
        </asp:DropDownList>
        状态：<asp:DropDownList ID="ddlClassState" runat="server">
            <asp:ListItem Value="4">未结课</asp:ListItem>
            <asp:ListItem Value="1">未开课</asp:ListItem>
            <asp:ListItem Value="2">上课中</asp:ListItem>
            <asp:ListItem Value="3">已结课</asp:ListItem>
            <asp:ListItem Value="0">全部</asp:ListItem>
        </asp:DropDownList>
        老师：<asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlTeacher" />
        <asp:Button ID="btnSelect" runat="server" Text="查 询" OnClick="btnSelect_Click" />
        <asp:Repeater ID="repBlock" runat="server" OnItemDataBound="repBlock_ItemDataBound" OnItemCommand="repBlock_ItemCommand">
            <ItemTemplate>
                <div class="block">
                    <b><%# Eval("ClassID") %> <%# Eval("ClassName") %></b> <%# Eval("CourseName") %> <%# Eval("TeacherName") %> <%# Eval("StartDate", "{0:yyyy-MM-dd}") %> <%# Eval("StuCount") %>/<%# Eval("PlanCount") %>
                    <asp:HyperLink ID="hlkAdd" runat="server" CssClass="btn btn-default" Text="选择" NavigateUrl='<%# "AddStudent.aspx?StudentID=" + Server.UrlEncode(Request.QueryString["StudentID"] ?? "") + "&selects=" + Server.UrlEncode(Request.QueryString["selects"] ?? "") + "&simple=" + Server.UrlEncode(Request.QueryString["simple"] ?? "") + "&ClassID=" + Eval("ClassID") %>'></asp:HyperLink>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
