<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.ClassList" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>报名班级</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        课程类别：<asp:DropDownList ID="ddlCourseType" runat="server" DataTextField="CourseTypeName" DataValueField="CourseTypeID" AutoPostBack="true" OnSelectedIndexChanged="ddlCourseType_SelectedIndexChanged"></asp:DropDownList>
        课程：<asp:DropDownList ID="ddlCourse" runat="server" DataTextField="CourseName" DataValueField="CourseID"></asp:DropDownList>
        班号：<asp:TextBox ID="tbxClassID" runat="server" Width="60px"></asp:TextBox>
        班名：<asp:TextBox ID="tbxClassName" runat="server" Width="100px"></asp:TextBox>
        开课日期：<asp:TextBox ID="tbxStartDate" runat="server" Width="80px"></asp:TextBox> 至 <asp:TextBox ID="tbxEndDate" runat="server" Width="80px"></asp:TextBox>
        班级类型：<asp:DropDownList ID="ddlClassType" runat="server">
            <asp:ListItem Value="-1">全部</asp:ListItem>
            <asp:ListItem Value="0">班课</asp:ListItem>
            <asp:ListItem Value="1">一对一</asp:ListItem>
        </asp:DropDownList>
        状态：<asp:DropDownList ID="ddlState" runat="server">
            <asp:ListItem Value="0">全部</asp:ListItem>
            <asp:ListItem Value="1">未开课</asp:ListItem>
            <asp:ListItem Value="2">上课中</asp:ListItem>
            <asp:ListItem Value="3">已结课</asp:ListItem>
            <asp:ListItem Value="4">未结课</asp:ListItem>
        </asp:DropDownList>
        老师：<asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlTeacher" />
        <asp:Button ID="btnSelect" runat="server" Text="查 询" OnClick="btnSelect_Click" />
        排序：<asp:DropDownList ID="ddlOrderMode" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlOrderMode_SelectedIndexChanged">
            <asp:ListItem Value="0">按班号</asp:ListItem>
            <asp:ListItem Value="1">按开课日期</asp:ListItem>
        </asp:DropDownList>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="ClassID" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="ClassID" HeaderText="班号" />
                <asp:HyperLinkField DataTextField="ClassName" DataNavigateUrlFields="ClassID" DataNavigateUrlFormatString="Class.aspx?ClassID={0}&amp;module=0" HeaderText="班名" />
                <asp:BoundField DataField="CourseName" HeaderText="课程" />
                <asp:BoundField DataField="TeacherName" HeaderText="老师" />
                <asp:BoundField DataField="SchoolName" HeaderText="校区" />
                <asp:BoundField DataField="StartDate" HeaderText="开课日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:TemplateField HeaderText="人数"><ItemTemplate><%# Eval("StuCount") %>/<%# Eval("PlanCount") %></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
