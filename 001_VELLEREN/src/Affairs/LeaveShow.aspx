<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Affairs.LeaveShow" %>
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
                    <tr><th>学员</th><td><%# Eval("StudentName") %>（<%# Eval("StudentID") %>）</td></tr>
                    <tr><th>开始</th><td><%# Eval("StartDate", "{0:yyyy-MM-dd HH:mm}") %></td></tr>
                    <tr><th>结束</th><td><%# Eval("EndDate", "{0:yyyy-MM-dd HH:mm}") %></td></tr>
                    <tr><th>原因</th><td><%# Eval("Remark") %></td></tr>
                    <tr><th>办理校区</th><td><%# Eval("PostSchoolName") %></td></tr>
                    <tr><th>录入员</th><td><%# Eval("TrueName") %></td></tr>
                    <tr><th>登记日期</th><td><%# Eval("DateAndTime", "{0:yyyy-MM-dd HH:mm}") %></td></tr>
                </table>
            </ItemTemplate>
        </asp:FormView>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
