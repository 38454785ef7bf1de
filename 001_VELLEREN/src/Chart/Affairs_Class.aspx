<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Chart.Affairs_Class" %>
<%@ Register Src="~/UserCol/Progress.ascx" TagPrefix="uc" TagName="Progress" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>班级统计</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:FormView ID="fvClassInfo" runat="server" DataKeyNames="ClassID">
            <ItemTemplate>
                <table class="form">
                    <tr><th>班号</th><td><%# Eval("ClassID") %></td><th>班名</th><td><%# Eval("ClassName") %></td></tr>
                    <tr><th>课程</th><td><%# Eval("CourseName") %></td><th>老师</th><td><%# Eval("TeacherName") %></td></tr>
                    <tr><th>开课日期</th><td><%# Eval("StartDate", "{0:d}") %></td><th>校区</th><td><%# Eval("SchoolName") %></td></tr>
                    <tr><th>出勤进度</th><td><uc:Progress ID="AttendanceProgress" runat="server" /></td><th>续报率</th><td><uc:Progress ID="ContinueRegProgress" runat="server" /></td></tr>
                    <tr id="trClassFee" runat="server"><th>班级收费</th><td colspan="3"><asp:Label ID="labFee" runat="server"></asp:Label></td></tr>
                </table>
            </ItemTemplate>
        </asp:FormView>
        统计方式：<asp:DropDownList ID="ddlType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlType_SelectedIndexChanged">
            <asp:ListItem Value="0">按收费项</asp:ListItem>
            <asp:ListItem Value="1">按选班</asp:ListItem>
        </asp:DropDownList>
        续报率图表：<asp:DropDownList ID="ddlChart" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlChart_SelectedIndexChanged">
            <asp:ListItem Value="2">饼图</asp:ListItem>
            <asp:ListItem Value="0">柱形图</asp:ListItem>
            <asp:ListItem Value="3">条形图</asp:ListItem>
        </asp:DropDownList>
        流失率图表：<asp:DropDownList ID="ddlChart2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlChart_SelectedIndexChanged">
            <asp:ListItem Value="2">饼图</asp:ListItem>
            <asp:ListItem Value="0">柱形图</asp:ListItem>
            <asp:ListItem Value="3">条形图</asp:ListItem>
        </asp:DropDownList>
        <div>
            <iframe id="ifReport" runat="server" frameborder="0" width="520" height="390"></iframe>
            <iframe id="ifReport1" runat="server" frameborder="0" width="520" height="390"></iframe>
            <iframe id="ifReport2" runat="server" frameborder="0" width="520" height="390"></iframe>
        </div>
    </form>
</body>
</html>
