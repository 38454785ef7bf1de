<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.frame.Index" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register TagPrefix="ms" Namespace="VELLEREN.Moblie.User_Col" Assembly="VELLEREN" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>首页</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <ms:col_Slide ID="col_Slide1" runat="server" />
        <div class="block">
            <asp:Literal ID="litName" runat="server"></asp:Literal>
            校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID" AutoPostBack="true" OnSelectedIndexChanged="ddlSchool_SelectedIndexChanged"></asp:DropDownList>
            身份：<asp:DropDownList ID="ddlPurviewGroup" runat="server" DataTextField="PurviewGroupName" DataValueField="PurviewGroupID" AutoPostBack="true" OnSelectedIndexChanged="ddlPurviewGroup_SelectedIndexChanged"></asp:DropDownList>
            <a href="Exit.aspx">退出</a>
        </div>
        <div id="pg1" runat="server" class="block" style="display: none">
            <a href="../Consultant/PublicPotentials.aspx">公共资源</a>
            <a href="../Register/AddStudent.aspx">新生报名</a>
            <a href="../Search/searchList.aspx">学员查询</a>
        </div>
        <div id="pg2" runat="server" class="block" style="display: none">
            <a href="../Teacher/Index.aspx">我的课表</a>
            <a href="../Teacher/ClassList.aspx">我的班级</a>
            <a href="../Teacher/LessonDay.aspx?today=<%= DateTime.Today.ToString("yyyy-MM-dd") %>">今日课程</a>
        </div>
        <div id="pg3" runat="server" class="block" style="display: none">
            <a href="../Class/ClassList.aspx">班级</a>
            <a href="../Class/TodayLessons.aspx">今日课程</a>
            <a href="../Register/AddStudent.aspx">报名</a>
            <a href="../Search/searchList.aspx">学员查询</a>
        </div>
        <div id="pg4" runat="server" class="block" style="display: none">
            <a href="../Finance/Bills.aspx">账单</a>
            <a href="../Finance/Payments.aspx">收支</a>
            <a href="../Finance/Arrearage.aspx">欠费</a>
            <a href="../Finance/FeeTable.aspx">收费日历</a>
        </div>
        <div id="pg7" runat="server" class="block" style="display: none">
            <a href="../Finance/FeeTable.aspx">收费日历</a>
            <a href="../Class/ClassList.aspx">班级</a>
            <a href="../Admin/User.aspx">用户</a>
            <a href="../Admin/School.aspx">校区</a>
        </div>
        <div id="divRemind" runat="server" class="block"><a href='Remind.aspx?remindtype=<%= ddlPurviewGroup.SelectedValue %>'>提醒</a></div>
        <div id="divMsg" runat="server" class="block"><a href="../Msg/index.aspx">消息</a></div>
        <div id="divSearch" runat="server" class="block"><a href="../Search/searchList.aspx">查询</a></div>
        <asp:Repeater ID="repAnns" runat="server">
            <ItemTemplate>
                <div class="block"><a href='../AnnShow.aspx?AnnID=<%# Eval("AnnID") %>'><%# Eval("Subject") %></a> <%# Eval("DateAndTime", "{0:yyyy-MM-dd}") %></div>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
