<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Affairs.StuControlPanel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员控制面板(教务)</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <%
            // 教务的页签：选班、消费、收费项、积分在本目录，其余为前台的学员页（module=1 即教务）
            string id = Server.UrlEncode(Request.QueryString["StudentID"] ?? "");
            string[] pages = { "StuClass.aspx?StudentID=", "StuBill.aspx?StudentID=", "StuFeeItem.aspx?StudentID=", "PointsManage.aspx?StudentID=", "../Register/StuCourse.aspx?module=1&StudentID=", "../Register/StuLessons.aspx?module=1&StudentID=", "../Register/StuLeave.aspx?module=1&StudentID=", "../Register/StuProduct.aspx?module=1&StudentID=" };
            string[] names = { "选班", "消费", "收费项", "积分", "课时包", "上课记录", "请假", "已购项目" };
        %>
        <span class="back"><a href='<%= Server.HtmlEncode(Request.QueryString["GetUrl"] ?? "") %>'>返回上级</a></span>
        <div class="controlpanel">
            <% for (int i = 0; i < pages.Length; i++) { %><a href='<%= pages[i] + id %>' target="__mt_panel"><%= names[i] %></a> <% } %>
        </div>
        <iframe id="__mt_panel" name="__mt_panel" src='<%= pages[0] + id %>' frameborder="0" style="width:100%;height:600px"></iframe>
    </form>
</body>
</html>
