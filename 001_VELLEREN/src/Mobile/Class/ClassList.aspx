<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Class.ClassList" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>班级</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        
        <asp:DropDownList ID="ddlOrderMode" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlOrderMode_SelectedIndexChanged">
            <asp:ListItem Value="0">按班号</asp:ListItem>
            <asp:ListItem Value="1">按开课日期</asp:ListItem>
        </asp:DropDownList>
        <table class="form">
            <tr><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>课程类别</th><td><asp:DropDownList ID="ddlCourseType" runat="server" DataTextField="CourseTypeName" DataValueField="CourseTypeID" AutoPostBack="true" OnSelectedIndexChanged="ddlCourseType_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><th>课程</th><td><asp:DropDownList ID="ddlCourse" runat="server" DataTextField="CourseName" DataValueField="CourseID"></asp:DropDownList></td></tr>
            <tr><th>班号</th><td><asp:TextBox ID="tbxClassID" runat="server"></asp:TextBox></td></tr>
            <tr><th>班级名称</th><td><asp:TextBox ID="tbxClassName" runat="server"></asp:TextBox></td></tr>
            <tr><th>开课日期</th><td><asp:TextBox ID="tbxStartDate" runat="server"></asp:TextBox> 至 <asp:TextBox ID="tbxEndDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>班级类型</th><td><asp:DropDownList ID="ddlClassType" runat="server">
                <asp:ListItem Value="-1">全部</asp:ListItem>
                <asp:ListItem Value="0">班课</asp:ListItem>
                <asp:ListItem Value="1">一对一</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><th>状态</th><td><asp:DropDownList ID="ddlState" runat="server">
                <asp:ListItem Value="0">全部</asp:ListItem>
                <asp:ListItem Value="1">未开课</asp:ListItem>
                <asp:ListItem Value="2">上课中</asp:ListItem>
                <asp:ListItem Value="3">已结课</asp:ListItem>
                <asp:ListItem Value="4">未结课</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><th>老师</th><td><asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlTeacher" /></td></tr>
        </table>
        <asp:Button ID="btnSelect" runat="server" Text="查 询" OnClick="btnSelect_Click" />
        <asp:HiddenField ID="hfdSearchState" runat="server" />
        <asp:GridView ID="GridView1" runat="server" Visible="false" OnRowDataBound="GridView1_RowDataBound"></asp:GridView>
        <asp:Repeater ID="repBlock" runat="server" OnItemDataBound="repBlock_ItemDataBound" OnItemCommand="repBlock_ItemCommand">
            <ItemTemplate>
                <div class="block">
                    <a href='Class.aspx?ClassID=<%# Eval("ClassID") %>'><b><%# Eval("ClassID") %> <%# Eval("ClassName") %></b></a>
                    <%# Eval("CourseName") %> <%# Eval("SchoolName") %> <%# Eval("StartDate", "{0:yyyy-MM-dd}") %>
                    <asp:HyperLink ID="hlkEdit" runat="server" Text="编辑" NavigateUrl='<%# "PostClass.aspx?ClassID=" + Eval("ClassID") %>'></asp:HyperLink>
                    <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("ClassID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
