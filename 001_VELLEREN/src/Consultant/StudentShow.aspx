<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Consultant.StudentShow" %>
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
                    <tr id="tr_1" runat="server"><th>学号</th><td><%# Eval("StudentID") %></td></tr>
                    <tr id="tr_2" runat="server"><th>姓名</th><td><%# Eval("StudentName") %></td></tr>
                    <tr id="tr_7" runat="server"><th>性别</th><td><%# VELLEREN.SafeConverter.Items.GetSex(Eval("Sex")) %></td></tr>
                    <tr id="tr_8" runat="server"><th>出生日期</th><td><%# Eval("Birthday", "{0:yyyy-MM-dd}") %></td></tr>
                    <tr id="tr_9" runat="server"><th>校区</th><td><%# Eval("SchoolName") %></td></tr>
                    <tr id="tr_12" runat="server"><th>报名日期</th><td><%# Eval("DateAndTime") %></td></tr>
                    <tr id="tr_13" runat="server"><th>电话</th><td><%# Eval("Tel") %></td></tr>
                    <tr id="tr_14" runat="server"><th>手机</th><td><%# Eval("Phone") %></td></tr>
                    <tr id="tr_18" runat="server"><th>QQ</th><td><%# Eval("QQ") %></td></tr>
                    <tr id="tr_19" runat="server"><th>微信</th><td><%# Eval("WeiXin") %></td></tr>
                    <tr id="tr_20" runat="server"><th>Email</th><td><%# Eval("Email") %></td></tr>
                    <tr id="tr_23" runat="server"><th>家庭住址</th><td><%# Eval("HomeAddress") %></td></tr>
                    <tr id="tr_33" runat="server"><th>学校</th><td><%# Eval("School") %></td></tr>
                    <tr id="tr_34" runat="server"><th>年级</th><td><%# Eval("Grade") %></td></tr>
                    <tr id="tr_35" runat="server"><th>班级</th><td><%# Eval("Class") %></td></tr>
                    <tr id="tr_40" runat="server"><th>父亲姓名</th><td><%# Eval("FatherName") %></td></tr>
                    <tr id="tr_41" runat="server"><th>父亲电话</th><td><%# Eval("FatherPhone") %></td></tr>
                    <tr id="tr_44" runat="server"><th>母亲姓名</th><td><%# Eval("MotherName") %></td></tr>
                    <tr id="tr_45" runat="server"><th>母亲电话</th><td><%# Eval("MotherPhone") %></td></tr>
                    <tr id="tr_48" runat="server"><th>身份证</th><td><%# Eval("IDcard") %></td></tr>
                    <tr id="tr_49" runat="server"><th>签到卡号</th><td><%# Eval("SignInID") %></td></tr>
                    <tr id="tr_51" runat="server"><th>课程顾问</th><td><%# Eval("ConsultantName") %></td></tr>
                    <tr id="tr_52" runat="server"><th>广告媒体</th><td><%# Eval("MediaName") %></td></tr>
                    <tr id="tr_53" runat="server"><th>备注</th><td><%# Eval("Remark") %></td></tr>
                    <tr id="tr_57" runat="server"><th>录入员</th><td><%# Eval("TrueName") %></td></tr>
                    <tr id="c1" runat="server"><th><asp:Label ID="labCustom1" runat="server"></asp:Label></th><td><%# Eval("Custom1") %></td></tr>
                    <tr id="c2" runat="server"><th><asp:Label ID="labCustom2" runat="server"></asp:Label></th><td><%# Eval("Custom2") %></td></tr>
                    <tr id="c3" runat="server"><th><asp:Label ID="labCustom3" runat="server"></asp:Label></th><td><%# Eval("Custom3") %></td></tr>
                    <tr id="c4" runat="server"><th><asp:Label ID="labCustom4" runat="server"></asp:Label></th><td><%# Eval("Custom4") %></td></tr>
                    <tr id="c5" runat="server"><th><asp:Label ID="labCustom5" runat="server"></asp:Label></th><td><%# Eval("Custom5") %></td></tr>
                </table>
                <uc:ReportControl ID="ReportControl1" runat="server" />
            </ItemTemplate>
        </asp:FormView>
        <input id="Button1" runat="server" type="button" value="返 回" onclick="history.back();" />
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
