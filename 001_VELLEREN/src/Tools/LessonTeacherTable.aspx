<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Tools.LessonTeacherTable" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>老师课程表</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        日期：<asp:TextBox ID="tbxDateAndTime" runat="server" Width="90px"></asp:TextBox>
        老师：<asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList>
        <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlTeacher" />
        <asp:Button ID="btnShow" runat="server" Text="查 看" OnClick="btnShow_Click" />
        <asp:Button ID="btnUp" runat="server" Text="上一周" OnClick="btnUp_Click" />
        <asp:Button ID="btnDown" runat="server" Text="下一周" OnClick="btnDown_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="导出Excel" OnClick="btnExportExcel_Click" />
        每周从<asp:DropDownList ID="ddlWeekStart" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlWeekStart_SelectedIndexChanged">
            <asp:ListItem Value="1">星期日</asp:ListItem>
            <asp:ListItem Value="2">星期一</asp:ListItem>
        </asp:DropDownList>开始
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" OnRowDataBound="GridView1_RowDataBound"></asp:GridView>
    </form>
</body>
</html>
