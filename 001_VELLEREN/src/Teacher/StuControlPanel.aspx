<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Teacher.StuControlPanel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员控制面板</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <% string q = "StudentID=" + int.Parse(Request.QueryString["StudentID"]) + "&StuClassID=" + int.Parse(Request.QueryString["StuClassID"]); %>
        <div class="controlpanel">
            <a href="StudentShow.aspx?<%= q %>" target="__mt_panel">基本信息</a>
            <a href="StuLessons.aspx?<%= q %>" target="__mt_panel">上课记录</a>
            <a href="StuReply.aspx?<%= q %>" target="__mt_panel">回访</a>
            <a href="PostOpinion.aspx?<%= q %>" target="__mt_panel">评语</a>
            <a href="PointsManage.aspx?<%= q %>" target="__mt_panel">积分</a>
            <a href="PostLeave.aspx?<%= q %>" target="__mt_panel">请假</a>
        </div>
        <iframe name="__mt_panel" width="100%" height="600" frameborder="0" src="StudentShow.aspx?<%= q %>"></iframe>
    </form>
</body>
</html>
