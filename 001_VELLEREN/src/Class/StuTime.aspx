<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Class.StuTime" %>
<%@ Register Src="~/UserCol/LessonDay.ascx" TagPrefix="uc" TagName="LessonDay" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>一对一约课管理</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        老师：<asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList><uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlTeacher" />
        日期：<asp:TextBox ID="tbxDateAndTime" runat="server" Width="90px"></asp:TextBox>
        <asp:Button ID="btnShow" runat="server" Text="显 示" OnClick="btnShow_Click" />
        <asp:Button ID="btnUp" runat="server" Text="上一周" OnClick="btnUp_Click" />
        <asp:Button ID="btnDown" runat="server" Text="下一周" OnClick="btnDown_Click" />
        <asp:Button ID="Button1" runat="server" Text="打 印" OnClientClick="window.print();return false;" />
        <table class="list">
            <tr><th></th><th>周一<asp:Label ID="labWeek1" runat="server"></asp:Label></th><th>周二<asp:Label ID="labWeek2" runat="server"></asp:Label></th><th>周三<asp:Label ID="labWeek3" runat="server"></asp:Label></th><th>周四<asp:Label ID="labWeek4" runat="server"></asp:Label></th><th>周五<asp:Label ID="labWeek5" runat="server"></asp:Label></th><th>周六<asp:Label ID="labWeek6" runat="server"></asp:Label></th><th>周日<asp:Label ID="labWeek7" runat="server"></asp:Label></th></tr>
            <tr>
                <td valign="top"><uc:LessonDay ID="LessonDay1" runat="server" /></td>
                <td valign="top"><uc:LessonDay ID="LessonDay2" runat="server" /></td>
                <td valign="top"><uc:LessonDay ID="LessonDay3" runat="server" /></td>
                <td valign="top"><uc:LessonDay ID="LessonDay4" runat="server" /></td>
                <td valign="top"><uc:LessonDay ID="LessonDay5" runat="server" /></td>
                <td valign="top"><uc:LessonDay ID="LessonDay6" runat="server" /></td>
                <td valign="top"><uc:LessonDay ID="LessonDay7" runat="server" /></td>
                <td valign="top"><uc:LessonDay ID="LessonDay8" runat="server" /></td>
            </tr>
        </table>
    </form>
</body>
</html>
