<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Class.LessonTime" %>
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
        <table>
            <tr><td>星期：</td><td><asp:DropDownList ID="ddlWeek" runat="server">
                    <asp:ListItem Value="-1">每天</asp:ListItem>
                    <asp:ListItem Value="1">周一</asp:ListItem>
                    <asp:ListItem Value="2">周二</asp:ListItem>
                    <asp:ListItem Value="3">周三</asp:ListItem>
                    <asp:ListItem Value="4">周四</asp:ListItem>
                    <asp:ListItem Value="5">周五</asp:ListItem>
                    <asp:ListItem Value="6">周六</asp:ListItem>
                    <asp:ListItem Value="0">周日</asp:ListItem>
                </asp:DropDownList></td></tr>
            <tr><td>时段：</td><td><asp:DropDownList ID="ddlGroupType" runat="server" DataTextField="PeriodTimeGroupName" DataValueField="PeriodTimeGroupID" AutoPostBack="true" OnSelectedIndexChanged="ddlGroupType_SelectedIndexChanged" OnDataBound="ddlGroupType_SelectedIndexChanged"></asp:DropDownList>
                <asp:DropDownList ID="ddlTimes" runat="server" DataTextField="PeriodTimeName" DataValueField="PeriodTimeID"></asp:DropDownList></td></tr>
            <tr><td>老师：</td><td><asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
            <tr><td>助教：</td><td><asp:DropDownList ID="ddlAssistant" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
            <tr><td>教室：</td><td><asp:DropDownList ID="ddlClassroom" runat="server" DataTextField="ClassroomName" DataValueField="ClassroomID"></asp:DropDownList></td></tr>
            <tr><td>主题：</td><td><asp:TextBox ID="tbxSubject" runat="server"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnAddTime" runat="server" Text="添加参数" OnClick="btnAddTime_Click" />
                <asp:Button ID="btnClear" runat="server" Text="清空参数" OnClick="btnClear_Click" /></td></tr>
        </table>
        <asp:Repeater ID="repSmallBlock" runat="server" OnItemCommand="repSmallBlock_ItemCommand" OnItemDataBound="repSmallBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block">
                    <asp:Panel ID="plItem" runat="server">
                        <%# Eval("Week").ToString() == "0" ? "周日" : "周" + "一二三四五六".Substring(Convert.ToInt32(Eval("Week")) - 1, 1) %>
                        <%# Eval("PeriodTimeName") %> <%# Eval("Lessons", "{0:0.##}") %>课时 <%# Eval("TeacherName") %> <%# Eval("AssistantName") %> <%# Eval("ClassroomName") %> <%# Eval("Subject") %>
                        <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" Text="编辑"></asp:LinkButton>
                        <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" Text="删除"></asp:LinkButton>
                    </asp:Panel>
                    <asp:Panel ID="plEdit" runat="server">
                        <asp:TextBox ID="tbxLessons" runat="server" Text='<%# Eval("Lessons", "{0:0.##}") %>' Width="40px"></asp:TextBox>
                        <asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID" DataSource='<%# VELLEREN.swq.Cache.GetUsers() %>' SelectedValue='<%# Eval("TeacherID") %>'></asp:DropDownList>
                        <asp:DropDownList ID="ddlAssistant" runat="server" DataTextField="TrueName" DataValueField="UserID" AppendDataBoundItems="true" DataSource='<%# VELLEREN.swq.Cache.GetUsers() %>' SelectedValue='<%# Eval("AssistantID") %>'><asp:ListItem Value="0"> </asp:ListItem></asp:DropDownList>
                        <asp:DropDownList ID="ddlClassroom" runat="server" DataTextField="ClassroomName" DataValueField="ClassroomID" DataSource='<%# VELLEREN.swq.Cache.GetClassroom() %>' SelectedValue='<%# Eval("ClassroomID") %>'></asp:DropDownList>
                        <asp:TextBox ID="tbxSubject" runat="server" Text='<%# Eval("Subject") %>'></asp:TextBox>
                        <asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" Text="保存"></asp:LinkButton>
                        <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton>
                    </asp:Panel>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <table>
            <tr><td>可排课时：</td><td><asp:DropDownList ID="ddlLessons" runat="server"></asp:DropDownList></td></tr>
            <tr><td>起始日：</td><td><asp:TextBox ID="tbxStartDate" runat="server"></asp:TextBox></td></tr>
            <tr><td>截止日：</td><td><asp:TextBox ID="tbxEndDate" runat="server"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnAutoAddLessonTime" runat="server" Text="自动排课" OnClick="btnAutoAddLessonTime_Click" />
                <asp:Button ID="btnAddOneLessonTime" runat="server" Text="单次排课" OnClick="btnAddOneLessonTime_Click" />
                <asp:HyperLink ID="hlkAdd" runat="server" Text="新增排课"></asp:HyperLink>
                <asp:LinkButton ID="lbnClear" runat="server" Text="清除未上课排课" OnClick="lbnClear_Click" OnClientClick="return confirm('确定清除未上课的排课吗？');"></asp:LinkButton></td></tr>
        </table>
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
    </form>
</body>
</html>
