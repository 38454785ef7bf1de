<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Register.Class" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>班级</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <asp:FormView ID="fvClassInfo" runat="server" DataKeyNames="ClassID">
            <ItemTemplate>
                <table class="form">
                    <tr><th>班级</th><td><%# Eval("ClassID") %> <%# Eval("ClassName") %></td></tr>
                    <tr><th>课程</th><td><%# Eval("CourseName") %></td></tr>
                    <tr><th>校区</th><td><%# Eval("SchoolName") %></td></tr>
                    <tr><th>老师</th><td><%# Eval("TeacherName") %></td></tr>
                    <tr id="trHeadTeacher" runat="server"><th>班主任</th><td><%# Eval("HeadTeacherName") %></td></tr>
                    <tr><th>教室</th><td><%# Eval("ClassroomName") %></td></tr>
                    <tr><th>上课时间</th><td><%# Eval("TimeRule") %></td></tr>
                    <tr><th>开课日期</th><td><%# Eval("StartDate", "{0:yyyy-MM-dd}") %> 至 <%# Eval("EndDate", "{0:yyyy-MM-dd}") %></td></tr>
                    <tr><th>课时</th><td><%# Eval("Lessons") %></td></tr>
                    <tr><th>人数</th><td><%# Eval("StuCount") %> / <%# Eval("PlanCount") %></td></tr>
                    <tr id="c1" runat="server"><th><asp:Label ID="labCustom1" runat="server"></asp:Label></th><td><%# Eval("Custom1") %></td></tr>
                    <tr id="c2" runat="server"><th><asp:Label ID="labCustom2" runat="server"></asp:Label></th><td><%# Eval("Custom2") %></td></tr>
                    <tr id="c3" runat="server"><th><asp:Label ID="labCustom3" runat="server"></asp:Label></th><td><%# Eval("Custom3") %></td></tr>
                    <tr id="c4" runat="server"><th><asp:Label ID="labCustom4" runat="server"></asp:Label></th><td><%# Eval("Custom4") %></td></tr>
                    <tr id="c5" runat="server"><th><asp:Label ID="labCustom5" runat="server"></asp:Label></th><td><%# Eval("Custom5") %></td></tr>
                </table>
            </ItemTemplate>
        </asp:FormView>
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
