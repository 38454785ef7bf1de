<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.StuControlPanel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员控制面板</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <%
            // 各页签：基本、钱包、消费、已购项目、选班、课时包、上课记录、请假、档案、跟进、服务、积分、优惠券；PageIndex 为打开时的页签
            string q = "?StudentID=" + Server.UrlEncode(Request.QueryString["StudentID"] ?? "") + "&module=" + Server.UrlEncode(Request.QueryString["module"] ?? "");
            string[] pages = { "StudentShow.aspx", "StuPayment.aspx", "StuBill.aspx", "StuProduct.aspx", "StuClass.aspx", "StuCourse.aspx", "StuLessons.aspx", "StuLeave.aspx", "StuFiles.aspx", "StuReply.aspx", "StuService.aspx", "PointManage.aspx", "StuCoupon.aspx" };
            string[] names = { "基本信息", "钱包", "消费", "已购项目", "选班", "课时包", "上课记录", "请假", "档案", "跟进", "服务", "积分", "优惠券" };
            int index;
            int.TryParse(Request.QueryString["PageIndex"], out index);
            if (index < 0 || index >= pages.Length) index = 0;
            string src = pages[index] + q + "&BillID=" + Server.UrlEncode(Request.QueryString["BillID"] ?? "");
            if (index == 2 && Request.QueryString["action"] == "add") src = "PostSellBill.aspx" + q + "&ClassID=" + Server.UrlEncode(Request.QueryString["ClassID"] ?? "");
        %>
        <span id="labUp" runat="server" class="back"><a href='<%= Server.HtmlEncode(Request.QueryString["geturl"] ?? "") %>'>返回上级</a></span>
        <div class="controlpanel">
            <% for (int i = 0; i < pages.Length; i++) { %><a href='<%= pages[i] + q %>' target="__mt_panel"><%= names[i] %></a> <% } %>
        </div>
        <iframe id="__mt_panel" name="__mt_panel" src='<%= src %>' frameborder="0" style="width:100%;height:600px"></iframe>
    </form>
</body>
</html>
