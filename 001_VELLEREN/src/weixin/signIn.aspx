<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.signIn" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>微信签到</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hfdZB" runat="server" />
        <asp:HiddenField ID="hfSchoolName" runat="server" />
        <asp:HiddenField ID="hfSchoolID" runat="server" />
        <p><asp:Label ID="labStudentName" runat="server"></asp:Label></p>
        <p>位置：<asp:Label ID="lblLoacation" runat="server"></asp:Label> <asp:Label ID="labHomeName" runat="server"></asp:Label></p>
        <table>
            <tr><td>班级：</td><td><asp:Label ID="labClassName" runat="server"></asp:Label><asp:Label ID="labClassID" runat="server"></asp:Label></td></tr>
            <tr><td>日期：</td><td><asp:Label ID="labStartDate" runat="server"></asp:Label></td></tr>
            <tr><td>时间：</td><td><asp:Label ID="labTime" runat="server"></asp:Label></td></tr>
            <tr><td>教室：</td><td><asp:Label ID="labClassroomName" runat="server"></asp:Label></td></tr>
            <tr><td>课时：</td><td><asp:Label ID="labLessons" runat="server"></asp:Label></td></tr>
        </table>
        <p><asp:Label ID="labMsg" runat="server"></asp:Label></p>
        <asp:Button ID="btnPost" runat="server" Text="签 到" OnClick="btnPost_Click" />
        <asp:Repeater ID="repOne" runat="server" OnItemCommand="repOne_ItemCommand">
            <ItemTemplate>
                <div class="block"><%# Eval("ClassName") %> <asp:LinkButton ID="lbnSelect" runat="server" CommandName="Select" CommandArgument='<%# Eval("StudentID") + "$" + Eval("StuClassID") %>' Text="签到"></asp:LinkButton></div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Repeater ID="repCross" runat="server" OnItemCommand="repCross_ItemCommand" OnItemDataBound="repCross_ItemDataBound">
            <ItemTemplate>
                <div class="block"><%# Eval("ClassName") %> <%# Eval("StartDate", "{0:HH:mm}") %> <asp:LinkButton ID="lbnSelect" runat="server" CommandName="Select" CommandArgument='<%# Eval("StudentID") + "$" + Eval("LessonTimeID") %>' Text="签到"></asp:LinkButton></div>
            </ItemTemplate>
        </asp:Repeater>
        <bgsound id="bgsound" /><audio id="html5_bgsound"></audio>
    </form>
</body>
</html>
