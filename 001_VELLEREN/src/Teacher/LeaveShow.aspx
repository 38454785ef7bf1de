<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Teacher.LeaveShow" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>请假信息</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:FormView ID="fvLeave" runat="server" DataKeyNames="LeaveID">
            <ItemTemplate>
                <table class="form">
                    <tr><th>学号</th><td><%# Eval("StudentID") %></td></tr>
                    <tr><th>姓名</th><td><%# Eval("StudentName") %></td></tr>
                    <tr><th>录入日期</th><td><%# Eval("DateAndTime") %></td></tr>
                    <tr><th>开始日期</th><td><%# Eval("StartDate") %></td></tr>
                    <tr><th>结束日期</th><td><%# Eval("EndDate") %></td></tr>
                    <tr><th>请假原因</th><td><%# Eval("Remark") %></td></tr>
                    <tr><th>办理校区</th><td><%# Eval("PostSchoolName") %></td></tr>
                    <tr><th>录入员</th><td><%# Eval("TrueName") %></td></tr>
                </table>
            </ItemTemplate>
        </asp:FormView>
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
