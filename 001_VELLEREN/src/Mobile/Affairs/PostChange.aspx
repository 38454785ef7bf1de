<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Affairs.PostChange" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/Mobile/User_Col/col_StuControlPanel.ascx" TagPrefix="uc" TagName="col_StuControlPanel" %>
<%@ Register Src="~/UserCol/QuantifiedCol.ascx" TagPrefix="uc" TagName="QuantifiedCol" %>
<%@ Register Src="~/UserCol/Remark.ascx" TagPrefix="uc" TagName="Remark" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>异动</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <uc:col_StuControlPanel ID="col_StuControlPanel1" runat="server" />
        <div class="block">学员：<asp:Label ID="labStudentID" runat="server"></asp:Label> <asp:Label ID="labStudentName" runat="server"></asp:Label> <uc:Remark ID="imgBig" runat="server" /></div>
        <asp:FormView ID="fvClass" runat="server">
            <ItemTemplate>
                <div class="block">班级：<%# Eval("ClassName") %>（<%# Eval("ClassID") %>） 课时：<%# Eval("StuLessons") %> 已上：<%# Eval("StuCourseProgress") %> 单价：<%# Eval("UnitPrice", "{0:0.00}") %></div>
            </ItemTemplate>
        </asp:FormView>
        <table class="form">
            <tr><th>异动类型</th><td><asp:RadioButtonList ID="ddlChangeType" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="ChangeType_SelectedIndexChanged">
                <asp:ListItem Value="2">插班</asp:ListItem>
                <asp:ListItem Value="3">转班</asp:ListItem>
                <asp:ListItem Value="4">休学</asp:ListItem>
                <asp:ListItem Value="5" Selected="True">退班</asp:ListItem>
                <asp:ListItem Value="6">弃学</asp:ListItem>
            </asp:RadioButtonList></td></tr>
            <tr><th>退课时</th><td><uc:QuantifiedCol ID="QuantifiedCol1" runat="server" /></td></tr>
            <tr><th>退费金额</th><td><asp:TextBox ID="tbxIntoAccount" runat="server" AutoPostBack="true" OnTextChanged="tbxIntoAccount_TextChanged"></asp:TextBox> <asp:Label ID="labMsg" runat="server"></asp:Label></td></tr>
            <tr><th>日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><th>原因</th><td><asp:TextBox ID="tbxRemark" runat="server" TextMode="MultiLine"></asp:TextBox></td></tr>
            <tr id="trGetDate" runat="server"><th>复学日期</th><td><asp:TextBox ID="tbxGetDateTime" runat="server"></asp:TextBox></td></tr>
            <tr id="trNewClass" runat="server"><th>转入班级</th><td><asp:DropDownList ID="ddlNewStuClass" runat="server"></asp:DropDownList></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnSubmit" runat="server" Text="保 存" OnClick="btnSubmit_Click" />
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
