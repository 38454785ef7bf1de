<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.PostStuCourse" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员课时包</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:Ann ID="Ann1" runat="server" />
        <table class="form">
            <tr><th>购买</th><td id="tdRow" runat="server"><asp:Label ID="labMsg" runat="server"></asp:Label></td></tr>
            <tr><th>课时包名称</th><td><asp:TextBox ID="tbxTitle" runat="server"></asp:TextBox></td></tr>
            <tr><th>课时</th><td><asp:Label ID="labLessons" runat="server"></asp:Label></td></tr>
            <tr><th>课时单价</th><td><asp:Label ID="labUnitPrice" runat="server"></asp:Label></td></tr>
            <tr><th>有效期</th><td><asp:TextBox ID="tbxStartDate" runat="server"></asp:TextBox> 至 <asp:TextBox ID="tbxEndDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>使用范围</th><td><asp:DropDownList ID="ddlUseScope" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUseScope_SelectedIndexChanged">
                <asp:ListItem Value="0">本班课程</asp:ListItem>
                <asp:ListItem Value="1">指定课程</asp:ListItem>
                <asp:ListItem Value="2">指定单价</asp:ListItem>
                <asp:ListItem Value="3">全部课程</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><th>班级</th><td><asp:DropDownList ID="ddlStuClass" runat="server"></asp:DropDownList></td></tr>
            <tr><th>状态</th><td><asp:DropDownList ID="ddlLockState" runat="server"><asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="0">锁定</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr><th>报名点</th><td><asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnSave" runat="server" Text="保 存" OnClick="btnSave_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
