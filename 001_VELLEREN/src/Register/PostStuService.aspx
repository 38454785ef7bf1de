<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.PostStuService" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>其它服务处理</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <table class="form">
            <tr><th>服务</th><td><asp:Label ID="labOtherFeeName" runat="server"></asp:Label></td></tr>
            <tr id="trType" runat="server" visible="false"><th>类型</th><td><asp:RadioButtonList ID="rblType" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="0">新增</asp:ListItem><asp:ListItem Value="1">续费</asp:ListItem></asp:RadioButtonList></td></tr>
            <tr><th>单价</th><td><asp:Label ID="labUnitPrice" runat="server"></asp:Label></td></tr>
            <tr><th>数量</th><td><asp:Label ID="labAmount" runat="server"></asp:Label></td></tr>
            <tr id="trStartDate" runat="server" visible="false"><th>开始日期</th><td><asp:TextBox ID="tbxStartDate" runat="server"></asp:TextBox></td></tr>
            <tr id="trEndDate" runat="server" visible="false"><th>结束日期</th><td><asp:TextBox ID="tbxEndDate" runat="server"></asp:TextBox></td></tr>
            <tr id="trAmount" runat="server" visible="false"><th>次数</th><td><asp:TextBox ID="tbxAmount" runat="server"></asp:TextBox></td></tr>
            <tr><th>日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><th>续费金额</th><td><asp:TextBox ID="tbxNextPrice" runat="server"></asp:TextBox></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr><th>报名点</th><td><asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnSave" runat="server" Text="保 存" OnClick="btnSave_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
