<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.EasyAnalyzer.AttendCount" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>老师课时费</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        班级类型：<asp:DropDownList ID="ddlClassType" runat="server">
            <asp:ListItem Value="-1">全部</asp:ListItem>
            <asp:ListItem Value="1">固定班</asp:ListItem>
            <asp:ListItem Value="0">非固定班</asp:ListItem>
        </asp:DropDownList>
        日期：<asp:TextBox ID="tbxStartDate" runat="server" Width="90px"></asp:TextBox> 至 <asp:TextBox ID="tbxEndDate" runat="server" Width="90px"></asp:TextBox>
        <asp:Button ID="btnWeek" runat="server" Text="本周" OnClick="btnWeek_Click" />
        <asp:Button ID="btnMonth" runat="server" Text="本月" OnClick="btnMonth_Click" />
        <asp:Button ID="btnYear" runat="server" Text="全年" OnClick="btnYear_Click" />
        <asp:Button ID="btnPrevMonth" runat="server" Text="上月" OnClick="btnPrevMonth_Click" />
        <asp:Button ID="btnNextMonth" runat="server" Text="下月" OnClick="btnNextMonth_Click" />
        单位：<asp:DropDownList ID="ddlUnit" runat="server" AutoPostBack="True" OnSelectedIndexChanged="ddlUnit_SelectedIndexChanged">
            <asp:ListItem Value="1">课次</asp:ListItem>
            <asp:ListItem Value="2">课时</asp:ListItem>
            <asp:ListItem Value="3">小时</asp:ListItem>
        </asp:DropDownList>
        <asp:CheckBoxList ID="cblColumn" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"></asp:CheckBoxList>
        <div><asp:RadioButton ID="RadioButton1" runat="server" GroupName="fee" Checked="True" Text="固定单价" /> 每<asp:Label ID="labUnit" runat="server"></asp:Label>：<asp:TextBox ID="tbxC" runat="server" Width="60px"></asp:TextBox></div>
        <div><asp:RadioButton ID="RadioButton2" runat="server" GroupName="fee" Text="按人数" /> 不超过<asp:TextBox ID="tbxC0" runat="server" Width="40px"></asp:TextBox>人单价<asp:TextBox ID="tbxC1" runat="server" Width="60px"></asp:TextBox>，超过的每人加<asp:TextBox ID="tbxC2" runat="server" Width="60px"></asp:TextBox>，单价最高<asp:TextBox ID="tbxC3" runat="server" Width="60px"></asp:TextBox></div>
        <div><asp:Button ID="Button1" runat="server" Text="计 算" OnClick="btnAcc_Click" />
        <asp:Button ID="btnExportExcel" runat="server" Text="导出 Excel" OnClick="btnExportExcel_Click" /></div>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" AllowSorting="True" OnSorting="GridView1_Sorting"></asp:GridView>
    </form>
</body>
</html>
