<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.AddStudent" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员选班登记</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        学员：<asp:TextBox ID="tbxStudentID" runat="server"></asp:TextBox>
        <asp:Button ID="btnSearch" runat="server" Text="查 找" OnClick="btnSearch_Click" />
        <asp:Label ID="labMsg" runat="server"></asp:Label>
        <asp:GridView ID="gvStudents" runat="server" AutoGenerateColumns="False" DataKeyNames="StudentID" OnRowDataBound="gvStudents_RowDataBound">
            <Columns>
                <asp:BoundField DataField="StudentID" HeaderText="学号" />
                <asp:BoundField DataField="StudentName" HeaderText="姓名" />
                <asp:BoundField DataField="Phone" HeaderText="手机" />
                <asp:BoundField DataField="SchoolName" HeaderText="校区" />
                <asp:TemplateField HeaderText="选择">
                    <ItemTemplate><asp:HyperLink ID="hlkSelect" runat="server" Text="选择" NavigateUrl='<%# "AddStudent.aspx?StudentID=" + Eval("StudentID") + "&selects=" + Server.UrlEncode(Request.QueryString["selects"] ?? "") + "&ClassID=" + Server.UrlEncode(Request.QueryString["ClassID"] ?? "") %>'></asp:HyperLink></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <div class="block"><asp:Label ID="labStudentName" runat="server"></asp:Label></div>
        <asp:GridView ID="gdvStuClass" runat="server" AutoGenerateColumns="False" DataKeyNames="StuClassID">
            <Columns>
                <asp:BoundField DataField="ClassID" HeaderText="班号" />
                <asp:BoundField DataField="ClassName" HeaderText="已报班级" />
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="DateAndTime" HeaderText="报班日期" DataFormatString="{0:yyyy-MM-dd}" />
            </Columns>
        </asp:GridView>
        <asp:Repeater ID="repBlock" runat="server" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block">
                    <b><%# Eval("ClassID") %> <%# Eval("ClassName") %></b> <%# Eval("CourseName") %> <%# Eval("TeacherName") %> <%# Eval("UnitName") %>
                    <span id="divDel" runat="server" class="lab_button">移除</span>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <div id="ct" runat="server" visible="false" onclick="window.open(this.getAttribute('data-url'))">时间冲突检查</div>
        <asp:Button ID="btnAddClass" runat="server" Text="继续增加班级" OnClick="btnAddClass_Click" />
        <asp:Button ID="btnPay" runat="server" Text="缴费报班" OnClick="btnPay_Click" />
        <asp:Button ID="btnPost" runat="server" Text="直接报班" Visible="false" OnClick="btnPost_Click" />
        <asp:Button ID="btnPay2" runat="server" Text="下一步" Visible="false" OnClick="btnPay_Click" />
    </form>
</body>
</html>
