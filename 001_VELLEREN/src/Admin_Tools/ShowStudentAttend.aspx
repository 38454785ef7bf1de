<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin_Tools.ShowStudentAttend" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员考勤分析</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        学号：<asp:TextBox ID="tbxStudentID" runat="server"></asp:TextBox>
        <asp:Button ID="btnShow" runat="server" Text="查 看" OnClick="btnShow_Click" />
        自动考勤：<asp:Label ID="labState" runat="server"></asp:Label>
        <asp:Table ID="tabLD" runat="server" GridLines="Both"></asp:Table>
        <asp:GridView ID="gvStuClass" runat="server"></asp:GridView>
    </form>
</body>
</html>
