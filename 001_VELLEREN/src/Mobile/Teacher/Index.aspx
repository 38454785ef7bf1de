<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Teacher.Index" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>老师</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <div class="block"><a href="LessonTable.aspx">我的课表</a></div>
        <div class="block"><a href="LessonDay.aspx?today=<%= DateTime.Today.ToString("yyyy-MM-dd") %>">今日课程</a></div>
        <div class="block"><a href="ClassList.aspx">我的班级</a></div>
        <div class="block"><a href="IDSignIn.aspx">刷卡签到</a></div>
    </form>
</body>
</html>
