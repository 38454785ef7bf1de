<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Class.ClassReport" %>
<%@ Register Src="~/UserCol/Progress.ascx" TagPrefix="uc" TagName="Progress" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>班级报告</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:FormView ID="fvClassInfo" runat="server" DataKeyNames="ClassID">
            <ItemTemplate>
                <table class="form">
                    <tr><th>班级</th><td><%# Eval("ClassID") %> <%# Eval("ClassName") %></td></tr>
                    <tr><th>模式</th><td><%# GetClassMode(VELLEREN.swq.Data.GetInt32(Eval("UnitID"), 0), VELLEREN.swq.Data.GetInt32(Eval("ClassType"), 0)) %></td></tr>
                    <tr><th>老师</th><td><%# Eval("TeacherName") %></td></tr>
                    <tr><th>开课日期</th><td><%# Eval("StartDate", "{0:yyyy-MM-dd}") %> 至 <%# Eval("EndDate", "{0:yyyy-MM-dd}") %></td></tr>
                    <tr><th>课时</th><td><%# Eval("Lessons", "{0:0.##}") %>（已上 <%# Eval("CourseProgress", "{0:0.##}") %>）</td></tr>
                </table>
            </ItemTemplate>
        </asp:FormView>
        <table class="form">
            <tr><th>满班率</th><td><uc:Progress ID="progress1" runat="server" /></td></tr>
            <tr><th>实到率</th><td><uc:Progress ID="progress2" runat="server" /></td></tr>
            <tr><th>课时完成率</th><td><uc:Progress ID="progress3" runat="server" /></td></tr>
            <tr><th>转班率</th><td><uc:Progress ID="progress4" runat="server" /></td></tr>
            <tr><th>质量分数</th><td><asp:Label ID="labScore" runat="server"></asp:Label></td></tr>
        </table>
        <table id="tbProfit" runat="server" class="form">
            <tr><th>学费总额</th><td><asp:Label ID="labAllFee" runat="server"></asp:Label></td></tr>
            <tr><th>课消金额</th><td><asp:Label ID="labAttendPrice" runat="server"></asp:Label></td></tr>
            <tr><th>老师课酬</th><td><asp:Label ID="labTeacherLessonFee" runat="server"></asp:Label></td></tr>
            <tr><th>课消利润</th><td><asp:Label ID="labCProfit" runat="server"></asp:Label></td></tr>
            <tr><th>总利润</th><td><asp:Label ID="labAllProfit" runat="server"></asp:Label></td></tr>
            <tr><th>利润率</th><td><asp:Label ID="labScore2" runat="server"></asp:Label></td></tr>
        </table>
    </form>
</body>
</html>
