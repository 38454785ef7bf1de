<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Class.SetStuTime" %>
<%@ Register Src="~/UserCol/ExtraLessons.ascx" TagPrefix="uc" TagName="ExtraLessons" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>一对一约课管理</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table class="form">
            <tr><th>学员</th><td><asp:Label ID="labStudentName" runat="server"></asp:Label></td></tr>
            <tr><th>班级</th><td><asp:Label ID="labClassName" runat="server"></asp:Label></td></tr>
            <tr><th>主题</th><td><asp:TextBox ID="tbxSubject" runat="server"></asp:TextBox></td></tr>
            <tr><th>上课日期</th><td><asp:TextBox ID="tbxStartDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>时间段</th><td><asp:DropDownList ID="ddlPeriodTime" runat="server" DataTextField="PeriodTimeName" DataValueField="PeriodTimeName" AutoPostBack="true" OnSelectedIndexChanged="ddlPeriodTime_SelectedIndexChanged"></asp:DropDownList>
                <asp:TextBox ID="tbxStartTime" runat="server" Width="50px"></asp:TextBox>-<asp:TextBox ID="tbxEndTime" runat="server" Width="50px"></asp:TextBox></td></tr>
            <tr><th>课时</th><td><asp:TextBox ID="tbxLessons" runat="server" Width="50px" AutoPostBack="true" OnTextChanged="tbxLessons_TextChanged"></asp:TextBox><asp:Label ID="labM" runat="server"></asp:Label></td></tr>
            <tr><th>类型</th><td><asp:RadioButtonList ID="rblLessonType" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="rblLessonType_SelectedIndexChanged">
                <asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="0">补课</asp:ListItem>
            </asp:RadioButtonList><uc:ExtraLessons ID="ExtraLessons1" runat="server" /></td></tr>
            <tr><th>主讲老师</th><td><asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList><uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlTeacher" /></td></tr>
            <tr><th>助教</th><td><asp:DropDownList ID="ddlAssistant" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList><uc:SimpleCode ID="SimpleCode2" runat="server" UsersControlID="ddlAssistant" /></td></tr>
            <tr><th>教室</th><td><asp:DropDownList ID="ddlClassroom" runat="server" DataTextField="ClassroomName" DataValueField="ClassroomID"></asp:DropDownList></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
            <tr id="trPost" runat="server"><th></th><td><asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
                <asp:Button ID="Button1" runat="server" Text="取消约课" OnClick="btnNo_Click" /></td></tr>
        </table>
        <div id="ykOK" runat="server">
            约课申请：<asp:TextBox ID="tbxContent" runat="server" TextMode="MultiLine"></asp:TextBox>（不同意时写原因）
            <asp:Button ID="btnYes" runat="server" Text="同 意" OnClick="btnYes_Click" />
            <asp:Button ID="btnNo" runat="server" Text="不同意" OnClick="btnNo_Click" />
        </div>
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
