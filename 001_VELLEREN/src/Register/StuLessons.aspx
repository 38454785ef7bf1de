<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.StuLessons" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员上课记录</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        班级：<asp:DropDownList ID="ddlStuClass" runat="server"></asp:DropDownList>
        考勤：<asp:DropDownList ID="ddlShowType" runat="server">
            <asp:ListItem Value="0">全部</asp:ListItem>
            <asp:ListItem Value="1">正常</asp:ListItem>
            <asp:ListItem Value="2">迟到</asp:ListItem>
            <asp:ListItem Value="3">早退</asp:ListItem>
            <asp:ListItem Value="4">旷课</asp:ListItem>
            <asp:ListItem Value="5">请假</asp:ListItem>
        </asp:DropDownList>
        日期：<asp:TextBox ID="tbxStartDate" runat="server" Width="80px"></asp:TextBox> 至 <asp:TextBox ID="tbxEndDate" runat="server" Width="80px"></asp:TextBox>
        <asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" />
        排序：<asp:DropDownList ID="ddlOrderMode" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlOrderMode_SelectedIndexChanged">
            <asp:ListItem Value="2">日期降序</asp:ListItem>
            <asp:ListItem Value="1">日期升序</asp:ListItem>
        </asp:DropDownList>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="AttendID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit">
            <Columns>
                <asp:BoundField DataField="ClassName" HeaderText="班级" ReadOnly="True" />
                <asp:TemplateField HeaderText="上课时间"><ItemTemplate><span id="spanDate" runat="server"><%# Eval("StartDate", "{0:yyyy-MM-dd HH:mm}") %> - <%# Eval("EndDate", "{0:HH:mm}") %></span></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Subject" HeaderText="内容" ReadOnly="True" />
                <asp:BoundField DataField="TeacherName" HeaderText="老师" ReadOnly="True" />
                <asp:BoundField DataField="ClassroomName" HeaderText="教室" ReadOnly="True" />
                <asp:TemplateField HeaderText="考勤">
                    <ItemTemplate><%# VELLEREN.SafeConverter.Items.GetAtState(Eval("AtStateID")) %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlAtStateID" runat="server"><asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="2">迟到</asp:ListItem><asp:ListItem Value="3">早退</asp:ListItem><asp:ListItem Value="4">旷课</asp:ListItem><asp:ListItem Value="5">请假</asp:ListItem></asp:DropDownList> <asp:CheckBox ID="cbxMakeUp" runat="server" Text="补课" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="课时">
                    <ItemTemplate><%# Eval("CurrentLessons", "{0:0.##}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxCurrentLessons" runat="server" Width="50px" Text='<%# Eval("CurrentLessons", "{0:0.##}") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="课价">
                    <ItemTemplate><%# Eval("Price", "{0:0.##}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxPrice" runat="server" Width="60px" Text='<%# Eval("Price", "{0:0.##}") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="课时包">
                    <ItemTemplate><%# Eval("StuCourseID") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxStuCourseID" runat="server" Width="50px" Text='<%# Eval("StuCourseID") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="备注">
                    <ItemTemplate><%# Eval("Remark") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
                <asp:TemplateField HeaderText="打印"><ItemTemplate><a href="#" onclick='__mt_printConfirm(<%# Eval("AttendID") %>); return false;'>打印</a></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
