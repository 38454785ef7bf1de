<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Tools.LessonTeacherTable" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>老师课表</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        日期：<asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox>
        老师：<asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlTeacher" />
        每周从：<asp:DropDownList ID="ddlWeekStart" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlWeekStart_SelectedIndexChanged"><asp:ListItem Value="1">周日</asp:ListItem><asp:ListItem Value="2" Selected="True">周一</asp:ListItem></asp:DropDownList>
        <asp:Button ID="btnShow" runat="server" Text="显 示" OnClick="btnShow_Click" />
        <asp:Button ID="btnUp" runat="server" Text="上一周" OnClick="btnUp_Click" />
        <asp:Button ID="btnDown" runat="server" Text="下一周" OnClick="btnDown_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="导出 Excel" OnClick="btnExportExcel_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowDataBound="GridView1_RowDataBound"></asp:GridView>
    </form>
</body>
</html>
