<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Teacher.LessonTime" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>我的排课</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnAddOneLessonTime" runat="server" Text="补充排课" OnClick="btnAddOneLessonTime_Click" />
        <asp:Button ID="btnClearLessonTime" runat="server" Text="清除过期未上课" OnClick="btnClearLessonTime_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="LessonTimeID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="LessonTimeID" HeaderText="课次" />
                <asp:TemplateField HeaderText="上课时间"><ItemTemplate><%# Eval("StartDate", "{0:yyyy-MM-dd HH:mm}") %>-<%# EndDate(Eval("EndDate")) %> 周<%# GetWeek(Eval("StartDate")) %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="TeacherName" HeaderText="老师" />
                <asp:BoundField DataField="ClassroomName" HeaderText="教室" />
                <asp:BoundField DataField="Subject" HeaderText="主题" />
                <asp:HyperLinkField HeaderText="点名" Text="点名" DataNavigateUrlFields="ClassID,LessonTimeID" DataNavigateUrlFormatString="../Class/Attend.aspx?module=3&ClassID={0}&LessonTimeID={1}" />
                <asp:TemplateField HeaderText="编辑"><ItemTemplate><asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" OnClientClick='<%# "location.href=\"../Class/PostLessonTime.aspx?module=3&LessonTimeID=" + Eval("LessonTimeID") + "&ClassID=" + Eval("ClassID") + "\";return false;" %>'>编辑</asp:LinkButton></ItemTemplate></asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
