<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Class.TimeConflict" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>排课冲突检查</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div id="noc" runat="server">没有排课冲突。</div>
        <div id="yesc" runat="server">
            排课与以下课次的教室时间相同（红色为冲突）：
            <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="LessonTimeID" OnRowDataBound="GridView1_RowDataBound">
                <Columns>
                    <asp:BoundField DataField="ClassroomName" HeaderText="教室" />
                    <asp:TemplateField HeaderText="上课时间"><ItemTemplate><span id="spanDate" runat="server"><%# Eval("StartDate", "{0:yyyy-MM-dd HH:mm}") %>-<%# Eval("EndDate", "{0:HH:mm}") %></span></ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="ClassName" HeaderText="班级" NullDisplayText="（本次排课）" />
                    <asp:BoundField DataField="TeacherName" HeaderText="老师" />
                    <asp:BoundField DataField="Subject" HeaderText="主题" />
                </Columns>
            </asp:GridView>
        </div>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
