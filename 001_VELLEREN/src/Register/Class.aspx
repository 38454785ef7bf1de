<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.Class" %>
<%@ Register Src="~/UserCol/ReportServer.ascx" TagPrefix="uc" TagName="ReportServer" %>
<%@ Register Src="~/UserCol/ReportControl.ascx" TagPrefix="uc" TagName="ReportControl" %>
<%@ Register Src="~/UserCol/Progress.ascx" TagPrefix="uc" TagName="Progress" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>班级信息</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:ReportServer ID="ReportServer1" runat="server" />
        <asp:FormView ID="fvClassInfo" runat="server" DataKeyNames="ClassID">
            <ItemTemplate>
                <table class="form">
                    <tr><th>班级</th><td><%# Eval("ClassID") %> <%# Eval("ClassName") %></td></tr>
                    <tr><th>课程</th><td><%# Eval("CourseName") %></td></tr>
                    <tr><th>校区</th><td><%# Eval("SchoolName") %></td></tr>
                    <tr><th>老师</th><td><%# Eval("TeacherName") %></td></tr>
                    <tr id="trHeadTeacher" runat="server"><th>班主任</th><td><%# Eval("HeadTeacherName") %></td></tr>
                    <tr><th>教室</th><td><%# Eval("ClassroomName") %></td></tr>
                    <tr><th>开课日期</th><td><%# Eval("StartDate", "{0:yyyy-MM-dd}") %> 至 <%# Eval("EndDate", "{0:yyyy-MM-dd}") %></td></tr>
                    <tr><th>课时</th><td><%# Eval("Lessons", "{0:0.##}") %>（已上 <%# Eval("CourseProgress", "{0:0.##}") %>）</td></tr>
                    <tr><th>人数</th><td><%# Eval("StuCount") %> / <%# Eval("PlanCount") %></td></tr>
                    <tr><th>出勤率</th><td><uc:Progress ID="AttendanceProgress" runat="server" /></td></tr>
                    <tr id="c1" runat="server"><th><asp:Label ID="labCustom1" runat="server"></asp:Label></th><td><%# Eval("Custom1") %></td></tr>
                    <tr id="c2" runat="server"><th><asp:Label ID="labCustom2" runat="server"></asp:Label></th><td><%# Eval("Custom2") %></td></tr>
                    <tr id="c3" runat="server"><th><asp:Label ID="labCustom3" runat="server"></asp:Label></th><td><%# Eval("Custom3") %></td></tr>
                    <tr id="c4" runat="server"><th><asp:Label ID="labCustom4" runat="server"></asp:Label></th><td><%# Eval("Custom4") %></td></tr>
                    <tr id="c5" runat="server"><th><asp:Label ID="labCustom5" runat="server"></asp:Label></th><td><%# Eval("Custom5") %></td></tr>
                    <tr><th>备注</th><td><%# Eval("Remark") %></td></tr>
                </table>
                <uc:ReportControl ID="ReportControl1" runat="server" />
                <asp:Button ID="btnEdit" runat="server" Text="编 辑" OnClick="btnEdit_Click" />
            </ItemTemplate>
        </asp:FormView>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
