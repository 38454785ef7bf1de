<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Class.ArrangeCourse" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>排课</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID" AppendDataBoundItems="true" DataSource='<%# VELLEREN.swq.Cache.GetSchool() %>'><asp:ListItem Value="0">所有校区</asp:ListItem></asp:DropDownList>
        班级类型：<asp:DropDownList ID="ddlClassType" runat="server">
            <asp:ListItem Value="-1">全部</asp:ListItem>
            <asp:ListItem Value="0">班级培训</asp:ListItem>
            <asp:ListItem Value="1">个人培训</asp:ListItem>
        </asp:DropDownList>
        班名：<asp:TextBox ID="tbxClassName" runat="server" Width="100px"></asp:TextBox>
        <asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" />
        排序：<asp:DropDownList ID="ddlOrderMode" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlOrderMode_SelectedIndexChanged">
            <asp:ListItem Value="0">班号</asp:ListItem>
            <asp:ListItem Value="1">开班日期</asp:ListItem>
        </asp:DropDownList>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="ClassID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="ClassID" HeaderText="班号" />
                <asp:BoundField DataField="ClassName" HeaderText="班名" />
                <asp:BoundField DataField="CourseName" HeaderText="课程" />
                <asp:BoundField DataField="TeacherName" HeaderText="老师" />
                <asp:BoundField DataField="StartDate" HeaderText="开班日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="ArrangeLessons" HeaderText="已排" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="LastArrangeDate" HeaderText="最后排课" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:HyperLinkField Text="排课" DataNavigateUrlFields="ClassID" DataNavigateUrlFormatString="LessonTime.aspx?ClassID={0}" HeaderText="排课" />
                <asp:TemplateField HeaderText="删除">
                    <ItemTemplate><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" Text="删除" OnClientClick="return confirm('确定删除？');"></asp:LinkButton></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
