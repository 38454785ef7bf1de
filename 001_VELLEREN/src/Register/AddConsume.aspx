<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.AddConsume" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>上课登记</title>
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
                    <ItemTemplate><asp:HyperLink ID="hlkSelect" runat="server" Text="选择" NavigateUrl='<%# "AddConsume.aspx?StudentID=" + Eval("StudentID") %>'></asp:HyperLink></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <div class="block"><asp:Label ID="labStudentName" runat="server"></asp:Label></div>
        <asp:GridView ID="gdvStuClass" runat="server" AutoGenerateColumns="False" DataKeyNames="StuClassID">
            <Columns>
                <asp:BoundField DataField="ClassName" HeaderText="班级" />
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
            </Columns>
        </asp:GridView>
        <asp:GridView ID="gdvStuService" runat="server" AutoGenerateColumns="False" DataKeyNames="StuServiceID" OnRowDataBound="gdvStuService_RowDataBound">
            <Columns>
                <asp:BoundField DataField="ProductName" HeaderText="服务" />
                <asp:TemplateField HeaderText="数量"><ItemTemplate><%# Eval("Amount", "{0:0.##}") %> <%# Eval("UnitName") %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="StartDate" HeaderText="开始" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="EndDate" HeaderText="结束" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:HyperLinkField Text="使用" DataNavigateUrlFields="StuServiceID,StudentID" DataNavigateUrlFormatString="StuServiceSub.aspx?StuServiceID={0}&StudentID={1}" HeaderText="使用" />
            </Columns>
        </asp:GridView>
        <asp:GridView ID="gdvLessons" runat="server" AutoGenerateColumns="False" DataKeyNames="AttendID,StuClassID,LessonTimeID" OnRowDataBound="gdvLessons_RowDataBound" OnRowCommand="gdvLessons_RowCommand" OnRowEditing="gdvLessons_RowEditing" OnRowUpdating="gdvLessons_RowUpdating" OnRowCancelingEdit="gdvLessons_RowCancelingEdit" OnRowDeleting="gdvLessons_RowDeleting">
            <Columns>
                <asp:BoundField DataField="ClassName" HeaderText="班级" ReadOnly="True" />
                <asp:TemplateField HeaderText="上课时间"><ItemTemplate><%# Eval("StartDate", "{0:yyyy-MM-dd HH:mm}") %> - <%# EndDate(Eval("EndDate")) %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Subject" HeaderText="内容" ReadOnly="True" />
                <asp:BoundField DataField="TeacherName" HeaderText="老师" ReadOnly="True" />
                <asp:BoundField DataField="ClassroomName" HeaderText="教室" ReadOnly="True" />
                <asp:TemplateField HeaderText="考勤">
                    <ItemTemplate><%# VELLEREN.SafeConverter.Items.GetAtState(Eval("AtStateID")) %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlAtStateID" runat="server"><asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="2">迟到</asp:ListItem><asp:ListItem Value="3">早退</asp:ListItem><asp:ListItem Value="4">旷课</asp:ListItem><asp:ListItem Value="5">请假</asp:ListItem></asp:DropDownList> <asp:CheckBox ID="cbxMakeUp" runat="server" Text="补课" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="课时">
                    <ItemTemplate><%# Eval("CurrentLessons", "{0:0.##}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxCurrentLessons" runat="server" Width="50px"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="课价">
                    <ItemTemplate><%# Eval("Price", "{0:0.##}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxPrice" runat="server" Width="60px" Text='<%# Eval("Price", "{0:0.##}") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="备注">
                    <ItemTemplate><%# Eval("Remark") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowEditButton="True" EditText="点名" HeaderText="点名" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
