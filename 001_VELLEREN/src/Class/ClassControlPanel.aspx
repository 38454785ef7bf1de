<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Class.ClassControlPanel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>班级控制面板</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <% string q = "ClassID=" + int.Parse(Request.QueryString["ClassID"]) + "&module=" + int.Parse(Request.QueryString["module"] ?? "1"); bool teacher = Request.QueryString["module"] == "3"; %>
        <div class="controlpanel">
            <a href="Class.aspx?<%= q %>" target="__mt_panel">基本信息</a>
            <a href="<%= teacher ? "../Teacher/ClassStudents.aspx?" : "AddStuFromClass.aspx?" %><%= q %>" target="__mt_panel">学员</a>
            <a href="LessonTime.aspx?<%= q %>" target="__mt_panel">排课</a>
            <a href="<%= teacher ? "../Teacher/" : "" %>LessonDegree.aspx?<%= q %>" target="__mt_panel">课次</a>
            <% if (!teacher) { %><a href="CollChangeClass.aspx?<%= q %>" target="__mt_panel">集体转班</a><% } %>
            <a href="ClassReport.aspx?<%= q %>" target="__mt_panel">班级报告</a>
        </div>
        <iframe name="__mt_panel" width="100%" height="600" frameborder="0" src="<%= Request.QueryString["pageindex"] == "2" && Request.QueryString["LessonTimeID"] != null ? "Attend.aspx?" + q + "&LessonTimeID=" + int.Parse(Request.QueryString["LessonTimeID"]) : "Class.aspx?" + q %>"></iframe>
    </form>
</body>
</html>
