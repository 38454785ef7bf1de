<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Class.PostClass" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/Mobile/User_Col/col_ClassControlPanel.ascx" TagPrefix="uc" TagName="col_ClassControlPanel" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<%@ Register Src="~/UserCol/Dictionary.ascx" TagPrefix="uc" TagName="Dictionary" %>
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
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <uc:col_Header ID="col_Header1" runat="server" />
        <uc:col_ClassControlPanel ID="col_ClassControlPanel1" runat="server" />
        <uc:Ann ID="Ann1" runat="server" />
        <table class="form">
            <tr><th>班号</th><td><asp:TextBox ID="tbxClassID" runat="server"></asp:TextBox></td></tr>
            <tr><th></th><td><asp:CheckBox ID="cbxAutoID" runat="server" Text="自动编号" Checked="true" AutoPostBack="true" OnCheckedChanged="cbxAutoID_CheckedChanged" /></td></tr>
            <tr><th>班名</th><td><asp:TextBox ID="tbxClassName" runat="server"></asp:TextBox></td></tr>
            <tr><th>课程分类</th><td><asp:DropDownList ID="ddlCourseType" runat="server" DataTextField="CourseTypeName" DataValueField="CourseTypeID" AutoPostBack="true" OnSelectedIndexChanged="ddlCourseType_SelectedIndexChanged"></asp:DropDownList><asp:Label ID="labCourseTypeName" runat="server"></asp:Label></td></tr>
            <tr><th>课程</th><td><asp:DropDownList ID="ddlCourse" runat="server" DataTextField="CourseName" DataValueField="CourseID" AutoPostBack="true" OnSelectedIndexChanged="ddlCourse_SelectedIndexChanged"></asp:DropDownList><asp:Label ID="labCourseName" runat="server"></asp:Label> <asp:Label ID="labPayment" runat="server"></asp:Label></td></tr>
            <tr><th>班级类型</th><td><asp:DropDownList ID="ddlClassType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlClassType_SelectedIndexChanged"><asp:ListItem Value="0">班课</asp:ListItem><asp:ListItem Value="1">一对一</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th></th><td><uc:SimpleCode ID="SimpleCode2" runat="server" UsersControlID="ddlCourse" /></td></tr>
            <tr><th>开课日期</th><td><asp:TextBox ID="tbxStartDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>结束日期</th><td><asp:TextBox ID="tbxEndDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>主讲老师</th><td><asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
            <tr><th></th><td><uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlTeacher" /></td></tr>
            <tr id="trHeadTeacher" runat="server"><th>班主任</th><td><asp:DropDownList ID="ddlHeadTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode3" runat="server" UsersControlID="ddlHeadTeacher" /></td></tr>
            <tr><th>上课时间</th><td><asp:TextBox ID="tbxTimeRule" runat="server"></asp:TextBox></td></tr>
            <tr><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID" AutoPostBack="true" OnSelectedIndexChanged="ddlSchool_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><th>教室</th><td><asp:DropDownList ID="ddlClassroom" runat="server" DataTextField="ClassroomName" DataValueField="ClassroomID" AutoPostBack="true" OnSelectedIndexChanged="ddlClassroom_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><th></th><td><asp:Label ID="labSeatimgMsg" runat="server"></asp:Label></td></tr>
            <tr><th>计划人数</th><td><asp:TextBox ID="tbxPlanCount" runat="server"></asp:TextBox></td></tr>
            <tr><th>课时数</th><td><asp:TextBox ID="tbxLessons" runat="server"></asp:TextBox></td></tr>
            <tr><th>课时分钟数</th><td><asp:TextBox ID="tbxLessonMinute" runat="server"></asp:TextBox></td></tr>
            <tr><th>课酬</th><td><asp:TextBox ID="tbxLessonFee" runat="server"></asp:TextBox></td></tr>
            <tr><th>助教课酬</th><td><asp:TextBox ID="tbxTALessonFee" runat="server"></asp:TextBox></td></tr>
            <tr><th></th><td><asp:CheckBox ID="cbxOpenDisplay" runat="server" Text="公开显示" Checked="true" /></td></tr>
            <tr id="c1" runat="server"><th><asp:Label ID="labCustom1" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom1" runat="server"></asp:TextBox></td></tr>
            <tr id="c2" runat="server"><th><asp:Label ID="labCustom2" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom2" runat="server"></asp:TextBox></td></tr>
            <tr id="c3" runat="server"><th><asp:Label ID="labCustom3" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom3" runat="server"></asp:TextBox></td></tr>
            <tr id="c4" runat="server"><th><asp:Label ID="labCustom4" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom4" runat="server"></asp:TextBox></td></tr>
            <tr id="c5" runat="server"><th><asp:Label ID="labCustom5" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom5" runat="server"></asp:TextBox></td></tr>
        </table>
        <table class="form" id="tbSet" runat="server">
            <tr><th>自动缺勤</th><td><asp:DropDownList ID="ddlAutoAbsent" runat="server"><asp:ListItem Value="-1">按系统设置</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem><asp:ListItem Value="1">是</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>缺勤扣课</th><td><asp:DropDownList ID="ddlAbsentDepleteLesson" runat="server"><asp:ListItem Value="-1">按系统设置</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem><asp:ListItem Value="1">是</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>请假扣课</th><td><asp:DropDownList ID="ddlLeaveDepleteLesson" runat="server"><asp:ListItem Value="-1">按系统设置</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem><asp:ListItem Value="1">是</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>上课签到开始(分)</th><td><asp:TextBox ID="tbxUpStart" runat="server"></asp:TextBox></td></tr>
            <tr><th>签到结束/签退开始(分)</th><td><asp:TextBox ID="tbxUpEndAndDownStart" runat="server"></asp:TextBox></td></tr>
            <tr><th>签退结束(分)</th><td><asp:TextBox ID="tbxDownEnd" runat="server"></asp:TextBox></td></tr>
            <tr><th>自动考勤</th><td><asp:DropDownList ID="ddlAutoAttendLD" runat="server"><asp:ListItem Value="-1">按系统设置</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem><asp:ListItem Value="1">是</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>自动考勤课时</th><td><asp:DropDownList ID="ddlAutoAttendLessons" runat="server"><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem></asp:DropDownList></td></tr>
        </table>
        <table class="form">
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server" TextMode="MultiLine"></asp:TextBox></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
            <tr><th></th><td><asp:Button ID="btnSubmit" runat="server" Text="保 存" OnClick="btnSubmit_Click" /></td></tr>
            <tr><th></th><td><span id="__mt_labBack" runat="server" class="back"></span></td></tr>
            <tr><th></th><td><asp:UpdatePanel ID="up" runat="server"><ContentTemplate><uc:Dictionary ID="Dictionary1" runat="server" /></ContentTemplate></asp:UpdatePanel></td></tr>
        </table>
    </form>
</body>
</html>
