<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.PostLeave" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>请假办理</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <table class="form">
            <tr><th>学号</th><td><asp:TextBox ID="tbxStudentID" runat="server" AutoPostBack="true" OnTextChanged="tbxStudentID_TextChanged"></asp:TextBox></td></tr>
            <tr><th>姓名</th><td><asp:TextBox ID="tbxStudentName" runat="server"></asp:TextBox></td></tr>
            <tr><th>录入日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><th>开始日期</th><td><asp:TextBox ID="tbxStartDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>结束日期</th><td><asp:TextBox ID="tbxEndDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>请假原因</th><td><asp:TextBox ID="tbxRemark" runat="server" TextMode="MultiLine" Rows="3" Columns="40"></asp:TextBox></td></tr>
            <tr><th>办理校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnSubmit" runat="server" Text="保 存" OnClick="btnSubmit_Click" />
    </form>
</body>
</html>
