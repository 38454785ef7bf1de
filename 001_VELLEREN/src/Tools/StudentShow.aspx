<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Tools.StudentShow" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员信息</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:FormView ID="fvStudent" runat="server" DataKeyNames="StudentID">
            <ItemTemplate>
                <table class="form">
                    <tr><th>学号</th><td><%# Eval("StudentID") %></td><th>姓名</th><td><%# Eval("StudentName") %></td></tr>
                    <tr><th>性别</th><td><%# VELLEREN.SafeConverter.Items.GetSex(Eval("Sex")) %></td><th>校区</th><td><%# Eval("SchoolName") %></td></tr>
                    <tr><th>电话</th><td><%# Eval("Tel") %></td><th>手机</th><td><%# Eval("Phone") %></td></tr>
                    <tr><th>卡号</th><td><%# Eval("SignInID") %></td><th>报名日期</th><td><%# Eval("DateAndTime", "{0:d}") %></td></tr>
                    <tr><th>备注</th><td colspan="3"><%# Eval("Remark") %></td></tr>
                </table>
            </ItemTemplate>
        </asp:FormView>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
