<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Attend.StuSignIn" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员考勤</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        日期：<asp:TextBox ID="tbxDateAndTime" runat="server" Width="90px" onfocus="javascript:return showCalendar(this);"></asp:TextBox>
        卡号：<asp:TextBox ID="tbxSignInID" runat="server" Width="90px"></asp:TextBox>
        学号：<asp:TextBox ID="tbxStudentID" runat="server" Width="60px"></asp:TextBox>
        姓名：<asp:TextBox ID="tbxStudentName" runat="server" Width="80px"></asp:TextBox>
        <asp:DropDownList ID="ddlAtStateID" runat="server">
            <asp:ListItem Value="-2">全部</asp:ListItem>
            <asp:ListItem Value="-1">未考勤</asp:ListItem>
            <asp:ListItem Value="0">已考勤</asp:ListItem>
            <asp:ListItem Value="1">正常</asp:ListItem>
            <asp:ListItem Value="2">迟到</asp:ListItem>
            <asp:ListItem Value="3">早退</asp:ListItem>
            <asp:ListItem Value="4">旷课</asp:ListItem>
            <asp:ListItem Value="5">请假</asp:ListItem>
            <asp:ListItem Value="10">补课</asp:ListItem>
        </asp:DropDownList>
        <asp:DropDownList ID="ddlLessonState" runat="server">
            <asp:ListItem Value="0">全部课程</asp:ListItem>
            <asp:ListItem Value="1">未上完</asp:ListItem>
            <asp:ListItem Value="2">已上完</asp:ListItem>
            <asp:ListItem Value="3">已超出</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnSelect" runat="server" Text="查 询" OnClick="btnSelect_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="AttendID,StuClassID,LessonTimeID" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowCommand="GridView1_RowCommand" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:CommandField ShowEditButton="True" HeaderText="点名" />
                <asp:BoundField DataField="StudentID" HeaderText="学号" ReadOnly="True" />
                <asp:BoundField DataField="StudentName" HeaderText="姓名" ReadOnly="True" />
                <asp:BoundField DataField="ClassName" HeaderText="班级" ReadOnly="True" />
                <asp:TemplateField HeaderText="上课时间">
                    <ItemTemplate><%# Eval("StartDate", "{0:MM-dd HH:mm}") %>-<%# EndDate(Eval("EndDate")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="考勤">
                    <ItemTemplate><%# VELLEREN.SafeConverter.Items.GetAtState2(Eval("AtStateID")) %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlAtStateID" runat="server">
                        <asp:ListItem Value="1">正常</asp:ListItem>
                        <asp:ListItem Value="2">迟到</asp:ListItem>
                        <asp:ListItem Value="3">早退</asp:ListItem>
                        <asp:ListItem Value="4">旷课</asp:ListItem>
                        <asp:ListItem Value="5">请假</asp:ListItem>
                    </asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="课时">
                    <ItemTemplate><%# Eval("CurrentLessons", "{0:0.##}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxCurrentLessons" runat="server" Width="40px"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="单价">
                    <ItemTemplate><%# Eval("Price", "{0:0.00}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxPrice" runat="server" Width="50px" Text='<%# Eval("Price", "{0:0.00}") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="补课">
                    <ItemTemplate><%# Eval("MakeUp").ToString() == "1" ? "是" : "" %></ItemTemplate>
                    <EditItemTemplate><asp:CheckBox ID="cbxMakeUp" runat="server" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="备注">
                    <ItemTemplate><%# Eval("Remark") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
