<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Affairs.PostChange" %>
<%@ Register Src="~/UserCol/QuantifiedCol.ascx" TagPrefix="uc" TagName="QuantifiedCol" %>
<%@ Register Src="~/UserCol/Remark.ascx" TagPrefix="uc" TagName="Remark" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>异动办理</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:Remark ID="imgBig" runat="server" />
        <table class="form">
            <tr><th>学号</th><td><asp:TextBox ID="tbxStudentID" runat="server" AutoPostBack="true" OnTextChanged="tbxStudentID_TextChanged"></asp:TextBox></td></tr>
            <tr><th>姓名</th><td><asp:TextBox ID="tbxStudentName" runat="server"></asp:TextBox></td></tr>
            <tr><th>选班</th><td><asp:DropDownList ID="ddlStuClass" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlStuClass_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><th>班级</th><td>
                <asp:FormView ID="fvClass" runat="server">
                    <ItemTemplate>
                        <%# Eval("ClassName") %>（<%# Eval("ClassID") %>）<%# Eval("CourseName") %> <%# Eval("TeacherName") %>
                        <asp:Image ID="imgPhoto" runat="server" Visible="false" />
                        课时 <%# Eval("StuLessons", "{0:0.##}") %>，已上 <%# Eval("StuCourseProgress", "{0:0.##}") %>
                    </ItemTemplate>
                </asp:FormView>
            </td></tr>
            <tr><th>异动类型</th><td><asp:RadioButtonList ID="ddlChangeType" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="ChangeType_SelectedIndexChanged">
                <asp:ListItem Value="3">转班</asp:ListItem>
                <asp:ListItem Value="4">休学</asp:ListItem>
                <asp:ListItem Value="5" Selected="True">退班</asp:ListItem>
                <asp:ListItem Value="6">弃学</asp:ListItem>
            </asp:RadioButtonList></td></tr>
            <tr><th>退课时</th><td><uc:QuantifiedCol ID="QuantifiedCol1" runat="server" /></td></tr>
            <tr><th>退费金额</th><td><asp:TextBox ID="tbxIntoAccount" runat="server" AutoPostBack="true" OnTextChanged="tbxIntoAccount_TextChanged"></asp:TextBox> <asp:Label ID="labMsg" runat="server"></asp:Label></td></tr>
            <tr><th>办理日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><th>说明</th><td><asp:TextBox ID="tbxRemark" runat="server" TextMode="MultiLine" Rows="3" Columns="40"></asp:TextBox></td></tr>
            <tr id="trGetDate" runat="server"><th>复课日期</th><td><asp:TextBox ID="tbxGetDateTime" runat="server"></asp:TextBox></td></tr>
            <tr id="trNewClass" runat="server"><th>转入选班</th><td><asp:DropDownList ID="ddlNewStuClass" runat="server"></asp:DropDownList></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnSubmit" runat="server" Text="保 存" OnClick="btnSubmit_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
