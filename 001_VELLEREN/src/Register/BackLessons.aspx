<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.BackLessons" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>从课时包退课时</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table class="form">
            <tr><th>学员</th><td><asp:Label ID="labStudentName" runat="server"></asp:Label> <asp:Label ID="labPoints" runat="server"></asp:Label></td></tr>
            <tr><th>退课时</th><td><asp:TextBox ID="tbxLessons" runat="server"></asp:TextBox></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr><th>校区</th><td><asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="退课时" OnClick="btnPost_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="BackLessonID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="InsertTime" HeaderText="日期" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="UnitPrice" HeaderText="课价" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="TotalPrice" HeaderText="退回金额" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="Remark" HeaderText="备注" />
                <asp:BoundField DataField="PostSchoolName" HeaderText="校区" />
                <asp:BoundField DataField="TrueName" HeaderText="录入员" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
