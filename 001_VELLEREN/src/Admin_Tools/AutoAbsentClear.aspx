<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin_Tools.AutoAbsentClear" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>清除自动缺勤</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        日期：<asp:TextBox ID="tbxStartDate" runat="server" Width="90px"></asp:TextBox> 至 <asp:TextBox ID="tbxEndDate" runat="server" Width="90px"></asp:TextBox>
        <asp:Button ID="btnPost" runat="server" Text="查 询" OnClick="btnPost_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="AttendID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:TemplateField><ItemTemplate><input type="checkbox" name="id" value='<%# Eval("AttendID") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="StudentID" HeaderText="学号" />
                <asp:BoundField DataField="StudentName" HeaderText="姓名" />
                <asp:BoundField DataField="ClassName" HeaderText="班级" />
                <asp:TemplateField HeaderText="上课时间">
                    <ItemTemplate><%# Eval("StartDate", "{0:yyyy-MM-dd HH:mm}") %>~<%# EndDate(Eval("EndDate")) %> 周<%# GetWeek(Eval("StartDate")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="Subject" HeaderText="主题" />
                <asp:BoundField DataField="TeacherName" HeaderText="老师" />
                <asp:BoundField DataField="ClassroomName" HeaderText="教室" />
                <asp:BoundField DataField="CurrentLessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="Remark" HeaderText="备注" />
                <asp:TemplateField HeaderText="删除"><ItemTemplate><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" OnClientClick="return confirm('确定删除吗？');">删除</asp:LinkButton></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <asp:Button ID="btnExc" runat="server" Text="删除选中的缺勤" OnClick="btnExc_Click" />
    </form>
</body>
</html>
