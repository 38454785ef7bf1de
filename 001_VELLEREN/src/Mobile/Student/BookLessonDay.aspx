<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.BookLessonDay" %>
<%@ Register Src="~/UserCol/BookLessonDay.ascx" TagPrefix="uc" TagName="BookLessonDay" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>约课</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <span id="__mt_labBack" runat="server" class="back"><a href="LessonTable.aspx">返回</a></span>
        <p><asp:Label ID="labTeacherAndTime" runat="server"></asp:Label></p>
        <p>课时：<asp:DropDownList ID="ddlLessons" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlLessons_SelectedIndexChanged">
                <asp:ListItem Value="1">1</asp:ListItem>
                <asp:ListItem Value="2">2</asp:ListItem>
                <asp:ListItem Value="3">3</asp:ListItem>
                <asp:ListItem Value="4">4</asp:ListItem>
            </asp:DropDownList> 每课时 <asp:Label ID="labLessonMinute" runat="server"></asp:Label> 分钟</p>
        <p>老师：<asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID" AutoPostBack="true" OnSelectedIndexChanged="ddlTeacher_SelectedIndexChanged"></asp:DropDownList></p>
        <p><asp:Button ID="Button1" runat="server" Text="-1小时" ToolTip="-60" OnClick="btnJian_Click" />
            <asp:Button ID="Button2" runat="server" Text="-15分" ToolTip="-15" OnClick="btnJian_Click" />
            <asp:Button ID="btnJian" runat="server" Text="-5分" ToolTip="-5" OnClick="btnJian_Click" />
            <asp:Button ID="btnJia" runat="server" Text="+5分" ToolTip="5" OnClick="btnJia_Click" />
            <asp:Button ID="Button3" runat="server" Text="+15分" ToolTip="15" OnClick="btnJia_Click" />
            <asp:Button ID="Button4" runat="server" Text="+1小时" ToolTip="60" OnClick="btnJia_Click" /></p>
        <uc:BookLessonDay ID="BookLessonDay1" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="约 课" OnClick="btnSave_Click" />
    </form>
</body>
</html>
