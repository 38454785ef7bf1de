<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.EasyAnalyzer.BasicLessonShow" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>老师课时明细</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="labTeacherName" runat="server"></asp:Label>
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        班级类型：<asp:DropDownList ID="ddlClassType" runat="server">
            <asp:ListItem Value="-1">全部</asp:ListItem>
            <asp:ListItem Value="1">固定班</asp:ListItem>
            <asp:ListItem Value="0">非固定班</asp:ListItem>
        </asp:DropDownList>
        上课类型：<asp:DropDownList ID="ddlLessonType" runat="server">
            <asp:ListItem Value="-1">全部</asp:ListItem>
            <asp:ListItem Value="1">计为已排</asp:ListItem>
            <asp:ListItem Value="0">补课</asp:ListItem>
        </asp:DropDownList>
        日期：<asp:TextBox ID="tbxStartDate" runat="server" Width="90px"></asp:TextBox> 至 <asp:TextBox ID="tbxEndDate" runat="server" Width="90px"></asp:TextBox>
        <asp:Button ID="btnWeek" runat="server" Text="本周" OnClick="btnWeek_Click" />
        <asp:Button ID="btnMonth" runat="server" Text="本月" OnClick="btnMonth_Click" />
        <asp:Button ID="btnYear" runat="server" Text="全年" OnClick="btnYear_Click" />
        <asp:Button ID="btnPrevMonth" runat="server" Text="上月" OnClick="btnPrevMonth_Click" />
        <asp:Button ID="btnNextMonth" runat="server" Text="下月" OnClick="btnNextMonth_Click" />
        明细：<asp:DropDownList ID="ddlDetailsType" runat="server" AutoPostBack="True" OnSelectedIndexChanged="ddlDetailsType_SelectedIndexChanged">
            <asp:ListItem Value="1">老师课次详细</asp:ListItem>
            <asp:ListItem Value="2">老师排课详细</asp:ListItem>
            <asp:ListItem Value="3">学员考勤详细</asp:ListItem>
        </asp:DropDownList>
        <asp:CheckBoxList ID="cblColumn" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"></asp:CheckBoxList>
        <div><asp:Button ID="btnAcc" runat="server" Text="计 算" OnClick="btnAcc_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="导出 Excel" OnClick="btnExportExcel_Click" /></div>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" AllowSorting="True" OnSorting="GridView1_Sorting"></asp:GridView>
    </form>
</body>
</html>
