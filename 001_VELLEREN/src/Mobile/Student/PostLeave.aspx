<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.PostLeave" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>请假</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="FormPost" runat="server">
        <div id="face" runat="server"></div>
        <asp:Label ID="labName" runat="server"></asp:Label> <asp:Label ID="labSchoolName" runat="server"></asp:Label>
        <span id="__mt_labBack" runat="server" class="back"><a href="index.aspx">返回</a></span>
        <table>
            <tr><td>班级：</td><td><asp:DropDownList ID="ddlStuClass" runat="server" DataTextField="ClassName" DataValueField="StuClassID" AutoPostBack="true" OnSelectedIndexChanged="ddlStuClass_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><td>老师：</td><td><asp:DropDownList ID="ddlUsers" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
            <tr><td>课次：</td><td><asp:DropDownList ID="ddlLessonTime" runat="server"></asp:DropDownList></td></tr>
            <tr><td>内容：</td><td><asp:TextBox ID="tbxContent" runat="server" TextMode="MultiLine"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnGoto" runat="server" Text="提 交" OnClick="btnGoto_Click" /></td></tr>
        </table>
        <asp:Repeater ID="repBlock" runat="server">
            <ItemTemplate><p><%# Eval("StartDate") %> <%# Eval("Remark") %></p></ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
