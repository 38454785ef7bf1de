<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.LessonList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>上课记录</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="Form1" runat="server">
        <div id="face" runat="server"></div>
        <asp:Label ID="labName" runat="server"></asp:Label> <asp:Label ID="labSchoolName" runat="server"></asp:Label>
        <span id="__mt_labBack" runat="server" class="back"><a href="Cover.aspx">返回</a></span>
        <asp:Repeater ID="repBlock" runat="server">
            <ItemTemplate>
                <div class="block"><%# Eval("StartDate", "{0:M月d日}") %>（周<%# GetWeek(Eval("StartDate")) %>）<%# Eval("StartDate", "{0:HH:mm}") %>-<%# EndDate(Eval("EndDate")) %>
                    <%# Eval("ClassName") %> <%# Eval("ClassroomName") %> <%# Eval("Lessons") %>课时 <%# GetAtState(Eval("AtStateID")) %></div>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
