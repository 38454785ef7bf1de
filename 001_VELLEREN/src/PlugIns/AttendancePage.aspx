<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.PlugIns.AttendancePage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>出勤表</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div>
            校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
            课程：<asp:DropDownList ID="ddlKC" runat="server" DataTextField="CourseName" DataValueField="CourseID"></asp:DropDownList>
            开班年份：<asp:DropDownList ID="ddlSJ" runat="server"></asp:DropDownList>
            <asp:Button ID="btnCX" runat="server" Text="查 询" OnClick="btnCX_Click" />
            <asp:Button ID="btnExport1" runat="server" Text="导 出" OnClick="btnExport1_Click" />
        </div>
        <asp:GridView ID="gdvData" runat="server" AutoGenerateColumns="false" AllowSorting="true" EmptyDataText="没有数据"></asp:GridView>
    </form>
</body>
</html>
