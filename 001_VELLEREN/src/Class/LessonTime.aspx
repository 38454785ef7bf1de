<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Class.LessonTime" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<%@ Register Src="~/UserCol/Progress.ascx" TagPrefix="uc" TagName="Progress" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>排课</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:Ann ID="Ann1" runat="server" />
        <asp:Label ID="labTimeRule" runat="server"></asp:Label>
        <table class="form">
            <tr><th>星期</th><td><asp:DropDownList ID="ddlWeek" runat="server">
                <asp:ListItem Value="-1">每天</asp:ListItem><asp:ListItem Value="1">星期一</asp:ListItem><asp:ListItem Value="2">星期二</asp:ListItem><asp:ListItem Value="3">星期三</asp:ListItem>
                <asp:ListItem Value="4">星期四</asp:ListItem><asp:ListItem Value="5">星期五</asp:ListItem><asp:ListItem Value="6">星期六</asp:ListItem><asp:ListItem Value="0">星期日</asp:ListItem>
                <asp:ListItem Value="-2">双日</asp:ListItem><asp:ListItem Value="-3">单日</asp:ListItem><asp:ListItem Value="-4">隔天</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><th>时间段</th><td><asp:DropDownList ID="ddlTimes" runat="server" DataTextField="PeriodTimeName" DataValueField="PeriodTimeID"></asp:DropDownList>
                <asp:DropDownList ID="ddlGroupType" runat="server" DataTextField="PeriodTimeGroupName" DataValueField="PeriodTimeGroupID" AutoPostBack="true" OnSelectedIndexChanged="ddlGroupType_SelectedIndexChanged" OnDataBound="ddlGroupType_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><th>主讲老师</th><td><asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList><uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlTeacher" /></td></tr>
            <tr><th>助教</th><td><asp:DropDownList ID="ddlAssistant" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList><uc:SimpleCode ID="SimpleCode2" runat="server" UsersControlID="ddlAssistant" /></td></tr>
            <tr><th>教室</th><td><asp:DropDownList ID="ddlClassroom" runat="server" DataTextField="ClassroomName" DataValueField="ClassroomID"></asp:DropDownList></td></tr>
            <tr><th>主题</th><td><asp:TextBox ID="tbxSubject" runat="server"></asp:TextBox> <asp:Button ID="btnAddTime" runat="server" Text="添加参数" OnClick="btnAddTime_Click" /></td></tr>
        </table>
        <asp:GridView ID="gvCycPeriodTime" runat="server" AutoGenerateColumns="False" OnRowDeleting="gvCycPeriodTime_RowDeleting" OnRowEditing="gvCycPeriodTime_RowEditing" OnRowUpdating="gvCycPeriodTime_RowUpdating" OnRowCancelingEdit="gvCycPeriodTime_RowCancelingEdit">
            <Columns>
                <asp:BoundField DataField="Week" HeaderText="星期" ReadOnly="true" />
                <asp:BoundField DataField="PeriodTimeName" HeaderText="时间段" ReadOnly="true" />
                <asp:TemplateField HeaderText="课时">
                    <ItemTemplate><%# Eval("Lessons", "{0:0.##}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxLessons" runat="server" Text='<%# Eval("Lessons", "{0:0.##}") %>' Width="40px"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="主讲老师">
                    <ItemTemplate><%# Eval("TeacherName") %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID" DataSource='<%# VELLEREN.swq.Cache.FillSchoolUsers(UserInfo, "", VELLEREN.SafeConverter.Strings.请选择) %>' SelectedValue='<%# Eval("TeacherID") %>'></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="助教">
                    <ItemTemplate><%# Eval("AssistantName") %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlAssistant" runat="server" DataTextField="TrueName" DataValueField="UserID" DataSource='<%# VELLEREN.swq.Cache.FillSchoolUsers(UserInfo, "", " ") %>' SelectedValue='<%# Eval("AssistantID") %>'></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="教室">
                    <ItemTemplate><%# Eval("ClassroomName") %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlClassroom" runat="server" DataTextField="ClassroomName" DataValueField="ClassroomID" DataSource='<%# VELLEREN.swq.Cache.Fill(VELLEREN.swq.Cache.GetClassroom(), VELLEREN.SafeConverter.Strings.请选择) %>' SelectedValue='<%# Eval("ClassroomID") %>'></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="主题">
                    <ItemTemplate><%# Eval("Subject") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxSubject" runat="server" Text='<%# Eval("Subject") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <table class="form">
            <tr><th>排课起始日</th><td><asp:TextBox ID="tbxStartDate" runat="server" AutoPostBack="true"></asp:TextBox></td></tr>
            <tr><th>排课截止日</th><td><asp:TextBox ID="tbxEndDate" runat="server" AutoPostBack="true"></asp:TextBox></td></tr>
            <tr><th>排课课时</th><td><asp:DropDownList ID="ddlLessons" runat="server" AutoPostBack="true"></asp:DropDownList> <uc:Progress ID="Progress1" runat="server" /></td></tr>
        </table>
        <span id="ct" runat="server" visible="false" onclick="window.open(this.getAttribute('data-url'))">排课冲突检查</span>
        <asp:Button ID="btnAutoAddLessonTime" runat="server" Text="自动排课" OnClick="btnAutoAddLessonTime_Click" />
        <asp:Button ID="btnAddOneLessonTime" runat="server" Text="补充排课" OnClick="btnAddOneLessonTime_Click" />
        <asp:Button ID="btnClearLessonTime" runat="server" Text="清除过期未上课" OnClick="btnClearLessonTime_Click" />
        <asp:Button ID="btnClearAllLessonTime" runat="server" Text="清除所有未上课" OnClick="btnClearAllLessonTime_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="LessonTimeID" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="LessonTimeID" HeaderText="课次" />
                <asp:TemplateField HeaderText="上课时间"><ItemTemplate><%# Eval("StartDate", "{0:yyyy-MM-dd HH:mm}") %>-<%# EndDate(Eval("EndDate")) %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="TeacherName" HeaderText="老师" />
                <asp:BoundField DataField="ClassroomName" HeaderText="教室" />
                <asp:BoundField DataField="Subject" HeaderText="主题" />
                <asp:TemplateField HeaderText="编辑"><ItemTemplate><asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" OnClientClick='<%# "location.href=\"PostLessonTime.aspx?LessonTimeID=" + Eval("LessonTimeID") + "&ClassID=" + Eval("ClassID") + "\";return false;" %>'>编辑</asp:LinkButton></ItemTemplate></asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
