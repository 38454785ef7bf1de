<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Class.ClassroomTimeMonth" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>教室月课表</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        教室：<asp:DropDownList ID="ddlClassroom" runat="server" DataTextField="ClassroomName" DataValueField="ClassroomID"></asp:DropDownList><uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlClassroom" />
        日期：<asp:TextBox ID="tbxDateAndTime" runat="server" Width="90px"></asp:TextBox>
        <asp:Button ID="btnShow" runat="server" Text="显 示" OnClick="btnShow_Click" />
        <asp:Button ID="btnUp" runat="server" Text="上一月" OnClick="btnUp_Click" />
        <asp:Button ID="btnDown" runat="server" Text="下一月" OnClick="btnDown_Click" />
        <table id="tab" runat="server" class="list"></table>
    </form>
</body>
</html>
