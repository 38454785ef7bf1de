<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Teacher.StuLessons" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>上课记录</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        显示：<asp:DropDownList ID="ddlShowType" runat="server">
            <asp:ListItem Value="0">全部课次</asp:ListItem><asp:ListItem Value="1">已考勤课次</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="AttendID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="ClassName" HeaderText="班级" />
                <asp:TemplateField HeaderText="上课时间"><ItemTemplate><span id="spanDate" runat="server"><%# Eval("StartDate", "{0:yyyy-MM-dd HH:mm}") %>-<%# Eval("EndDate", "{0:HH:mm}") %></span></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Subject" HeaderText="主题" />
                <asp:BoundField DataField="TeacherName" HeaderText="老师" />
                <asp:BoundField DataField="ClassroomName" HeaderText="教室" />
                <asp:BoundField DataField="thisLessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:TemplateField HeaderText="考勤"><ItemTemplate><%# VELLEREN.SafeConverter.Items.GetAtState(Eval("AtStateID")) %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="CurrentLessons" HeaderText="消耗课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="Remark" HeaderText="备注" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
