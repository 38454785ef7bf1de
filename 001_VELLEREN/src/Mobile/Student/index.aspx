<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.autoStudentInfo" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>学员中心</title>
</head>
<body>
    <form id="form1" runat="server">
        <p><%= StuInfo.StudentName %>（<%= StuInfo.StudentID %>）</p>
        <ul>
            <li><a href="Cover.aspx">首页</a></li>
            <li><a href="LessonTable.aspx">课程表</a></li>
            <li><a href="StuBill.aspx">我的账单</a></li>
            <li><a href="Topic.aspx">消息</a></li>
            <li><a href="Password.aspx">修改密码</a></li>
            <li><a href="Exit.aspx">退出</a></li>
        </ul>
    </form>
</body>
</html>
