<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Class.LessonTable_Month" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>月课表</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        日期：<asp:TextBox ID="tbxDateAndTime" runat="server" Width="90px"></asp:TextBox>
        按 <asp:DropDownList ID="ddlSortType" runat="server">
            <asp:ListItem Value="0">教室</asp:ListItem><asp:ListItem Value="1">老师</asp:ListItem><asp:ListItem Value="2">班级</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnShow" runat="server" Text="显 示" OnClick="btnShow_Click" />
        <asp:Button ID="btnUp" runat="server" Text="上一月" OnClick="btnUp_Click" />
        <asp:Button ID="btnDown" runat="server" Text="下一月" OnClick="btnDown_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="导出" OnClick="btnExportExcel_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" OnRowDataBound="GridView1_RowDataBound"></asp:GridView>
        <asp:GridView ID="GridView2" runat="server" AutoGenerateColumns="False">
            <Columns>
                <asp:BoundField DataField="ClassIndex" HeaderText="序号" />
                <asp:BoundField DataField="ClassID" HeaderText="班号" />
                <asp:BoundField DataField="ClassName" HeaderText="班级" />
                <asp:BoundField DataField="TeacherName" HeaderText="老师" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
