<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.PostStuClass" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<%@ Register Src="~/UserCol/StuClassPackage.ascx" TagPrefix="uc" TagName="StuClassPackage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>选班办理</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:Ann ID="Ann1" runat="server" />
        <table class="form">
            <tr><th>选班类型</th><td><asp:DropDownList ID="ddlStuType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlStuType_SelectedIndexChanged"><asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="0">体验</asp:ListItem><asp:ListItem Value="2">补课时</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>课时包</th><td><asp:DropDownList ID="ddlStuCourse" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlStuCourse_SelectedIndexChanged"></asp:DropDownList> <uc:StuClassPackage ID="StuClassPackage1" runat="server" /></td></tr>
            <tr><th>课节折抵</th><td><asp:DropDownList ID="ddlLessonClip" runat="server"><asp:ListItem Value="0">无</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>已上课时</th><td><asp:Label ID="labCourseProgress" runat="server"></asp:Label></td></tr>
            <tr><th>总课时</th><td><asp:TextBox ID="tbxLessons" runat="server"></asp:TextBox></td></tr>
            <tr><th>课时单价</th><td><asp:TextBox ID="tbxUnitPrice" runat="server"></asp:TextBox></td></tr>
            <tr><th>到期日期</th><td><asp:TextBox ID="tbxExpiryDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>状态</th><td><asp:DropDownList ID="ddlScState" runat="server"><asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="2">插班</asp:ListItem><asp:ListItem Value="3">转班</asp:ListItem><asp:ListItem Value="4">休学</asp:ListItem><asp:ListItem Value="5">退班</asp:ListItem><asp:ListItem Value="6">弃学</asp:ListItem><asp:ListItem Value="0">离班</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr><th>报名点</th><td><asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
            <tr><th></th><td><asp:CheckBox ID="cbxSMS" runat="server" Text="发送短信" /></td></tr>
        </table>
        <asp:Button ID="btnSave" runat="server" Text="保 存" OnClick="btnSave_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
