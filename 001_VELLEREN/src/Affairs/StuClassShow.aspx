<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Affairs.StuClassShow" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>选班信息</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:FormView ID="fvStuClassInfo" runat="server" DataKeyNames="StuClassID">
            <ItemTemplate>
                <table class="form">
                    <tr><th>选班号</th><td><%# Eval("StuClassID") %></td></tr>
                    <tr><th>学员</th><td><%# Eval("StudentName") %>（<%# Eval("StudentID") %>）</td></tr>
                    <tr><th>班级</th><td><%# Eval("ClassID") %> <%# Eval("ClassName") %></td></tr>
                    <tr><th>课程</th><td><%# Eval("CourseName") %></td></tr>
                    <tr><th>老师</th><td><%# Eval("TeacherName") %></td></tr>
                    <tr><th>课时</th><td><%# Eval("Lessons", "{0:0.##}") %>（已上 <%# Eval("CourseProgress", "{0:0.##}") %>）</td></tr>
                    <tr><th>课时单价</th><td><%# Eval("UnitPrice", "{0:0.##}") %></td></tr>
                    <tr><th>到期日期</th><td><%# Eval("ExpiryDate", "{0:yyyy-MM-dd}") %></td></tr>
                    <tr><th>状态</th><td><%# VELLEREN.SafeConverter.Items.GetScState(Eval("ScStateID")) %></td></tr>
                    <tr><th>新增/续报</th><td><%# VELLEREN.SafeConverter.Items.GetStuClassType(Eval("ContinueReg")) %></td></tr>
                    <tr><th>报班日期</th><td><%# Eval("DateAndTime", "{0:yyyy-MM-dd}") %></td></tr>
                    <tr><th>报名点</th><td><%# Eval("PostSchoolName") %></td></tr>
                    <tr><th>录入员</th><td><%# Eval("TrueName") %></td></tr>
                    <tr><th>备注</th><td><%# Eval("Remark") %></td></tr>
                </table>
            </ItemTemplate>
        </asp:FormView>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
