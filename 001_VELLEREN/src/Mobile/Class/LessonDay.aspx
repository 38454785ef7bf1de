<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Class.LessonDay" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>当日课表</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <h3><asp:Label ID="labDateAndTime" runat="server"></asp:Label></h3>
        <asp:Repeater ID="repBlock" runat="server">
            <ItemTemplate>
                <div class="block">
                    <%# Eval("StartDate", "{0:HH:mm}") %>-<%# EndDate(Eval("EndDate")) %>
                    <a href='Attend.aspx?ClassID=<%# Eval("ClassID") %>&LessonTimeID=<%# Eval("LessonTimeID") %>'><b><%# Eval("ClassName") %></b></a> <%# Eval("TeacherName") %> <%# Eval("ClassroomName") %>
                </div>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
