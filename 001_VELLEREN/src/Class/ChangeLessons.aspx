<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Class.ChangeLessons" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>今日上课</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        日期：<asp:TextBox ID="tbxStartDate" runat="server" Width="90px"></asp:TextBox>
        <asp:Button ID="btnPost" runat="server" Text="查 询" OnClick="btnPost_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="LessonTimeID" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="选择"><ItemTemplate><input type="checkbox" name="id" value='<%# Eval("LessonTimeID") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="ClassID" HeaderText="班号" />
                <asp:BoundField DataField="ClassName" HeaderText="班级" />
                <asp:TemplateField HeaderText="上课时间"><ItemTemplate><%# SignTimeState(Eval("StartDate"), Eval("EndDate"), Eval("SetParameters")) %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="TeacherName" HeaderText="老师" />
                <asp:BoundField DataField="ClassroomName" HeaderText="教室" />
                <asp:BoundField DataField="Subject" HeaderText="主题" />
                <asp:TemplateField HeaderText="状态"><ItemTemplate><%# Eval("LeStateID").ToString() == "0" ? "未上课" : "已上课" %></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <asp:RadioButtonList ID="rblMode" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem Value="0" Selected="True">删除未上课的课次</asp:ListItem><asp:ListItem Value="1">调到日期</asp:ListItem>
        </asp:RadioButtonList>
        <asp:TextBox ID="tbxToDate" runat="server" Width="90px"></asp:TextBox>
        <asp:Button ID="btnTo" runat="server" Text="执 行" OnClick="btnTo_Click" />
    </form>
</body>
</html>
