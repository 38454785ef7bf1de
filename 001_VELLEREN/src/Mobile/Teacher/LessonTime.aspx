<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Teacher.LessonTime" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/Mobile/User_Col/col_ClassControlPanel.ascx" TagPrefix="uc" TagName="col_ClassControlPanel" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<%@ Register Src="~/UserCol/Progress.ascx" TagPrefix="uc" TagName="Progress" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>排课</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <uc:col_ClassControlPanel ID="col_ClassControlPanel1" runat="server" />
        <uc:Ann ID="Ann1" runat="server" />
        <asp:FormView ID="fvClass" runat="server">
            <ItemTemplate>
                <b><%# Eval("ClassName") %></b> 总课时：<%# Eval("Lessons", "{0:0.##}") %> 已排：<%# Eval("ArrangeLessons", "{0:0.##}") %>
            </ItemTemplate>
        </asp:FormView>
        <uc:Progress ID="Progress1" runat="server" />
        未排：<asp:Label ID="labLessons" runat="server"></asp:Label>课时 最后排课：<asp:Label ID="labStartDate" runat="server"></asp:Label>
        <asp:HyperLink ID="hlkAdd" runat="server" Text="新增排课"></asp:HyperLink>
        <asp:LinkButton ID="lbnClear" runat="server" Text="清除未上课排课" OnClick="lbnClear_Click" OnClientClick="return confirm('确定清除未上课的排课吗？');"></asp:LinkButton>
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block">
                    <%# Eval("StartDate", "{0:yyyy-MM-dd HH:mm}") %>-<%# EndDate(Eval("EndDate")) %> <%# GetWeek(Eval("StartDate")) %>
                    <%# Eval("Lessons", "{0:0.##}") %>课时 <%# Eval("TeacherName") %> <%# Eval("ClassroomName") %> <%# Eval("Subject") %>
                    <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" OnClientClick='<%# "location.href=\"PostLessonTime.aspx?LessonTimeID=" + Eval("LessonTimeID") + "&ClassID=" + Eval("ClassID") + "\";return false;" %>'>编辑</asp:LinkButton>
                    <a href='Attend.aspx?ClassID=<%# Eval("ClassID") %>&LessonTimeID=<%# Eval("LessonTimeID") %>'>点名</a>
                    <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("LessonTimeID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
