<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Teacher.StudentShow" %>
<%@ Register Src="~/UserCol/ReportControl.ascx" TagPrefix="uc" TagName="ReportControl" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员基本信息</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:FormView ID="fvStudent" runat="server" DataKeyNames="StudentID">
            <ItemTemplate>
                <table class="form">
                    <tr><th>学号</th><td><%# Eval("StudentID") %></td></tr>
                    <tr><th>姓名</th><td><%# Eval("StudentName") %></td></tr>
                    <tr><th>性别</th><td><%# VELLEREN.SafeConverter.Items.GetSex(Eval("Sex")) %></td></tr>
                    <tr><th>出生日期</th><td><%# Eval("Birthday", "{0:yyyy-MM-dd}") %></td></tr>
                    <tr><th>校区</th><td><%# Eval("SchoolName") %></td></tr>
                    <tr><th>报名日期</th><td><%# Eval("DateAndTime") %></td></tr>
                    <tr><th>电话</th><td><%# Eval("Tel") %></td></tr>
                    <tr><th>手机</th><td><%# Eval("Phone") %></td></tr>
                    <tr><th>QQ</th><td><%# Eval("QQ") %></td></tr>
                    <tr><th>微信</th><td><%# Eval("WeiXin") %></td></tr>
                    <tr><th>Email</th><td><%# Eval("Email") %></td></tr>
                    <tr><th>家庭住址</th><td><%# Eval("HomeAddress") %></td></tr>
                    <tr><th>学校</th><td><%# Eval("School") %></td></tr>
                    <tr><th>年级</th><td><%# Eval("Grade") %></td></tr>
                    <tr><th>班级</th><td><%# Eval("Class") %></td></tr>
                    <tr><th>父亲姓名</th><td><%# Eval("FatherName") %></td></tr>
                    <tr><th>父亲电话</th><td><%# Eval("FatherPhone") %></td></tr>
                    <tr><th>母亲姓名</th><td><%# Eval("MotherName") %></td></tr>
                    <tr><th>母亲电话</th><td><%# Eval("MotherPhone") %></td></tr>
                    <tr><th>身份证</th><td><%# Eval("IDcard") %></td></tr>
                    <tr><th>签到卡号</th><td><%# Eval("SignInID") %></td></tr>
                    <tr><th>课程顾问</th><td><%# Eval("ConsultantName") %></td></tr>
                    <tr><th>广告媒体</th><td><%# Eval("MediaName") %></td></tr>
                    <tr><th>备注</th><td><%# Eval("Remark") %></td></tr>
                    <tr><th>录入员</th><td><%# Eval("TrueName") %></td></tr>
                </table>
                <uc:ReportControl ID="ReportControl1" runat="server" />
            </ItemTemplate>
        </asp:FormView>
        <input id="Button1" runat="server" type="button" value="打 印" onclick="window.print();" />
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
