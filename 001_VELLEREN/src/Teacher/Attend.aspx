<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Teacher.Attend" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>上课点名</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <input id="btnTop" runat="server" type="button" value="课次" />
        <input id="btnChange" runat="server" type="button" value="修改本节课" />
        <table class="form">
            <tr><th>上课时间</th><td><asp:Label ID="labDateAndTime" runat="server"></asp:Label> <asp:Label ID="labLessonType" runat="server" Text="正常"></asp:Label></td></tr>
            <tr><th>主题</th><td><asp:TextBox ID="tbxSubject" runat="server"></asp:TextBox></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxCourseRemark" runat="server" TextMode="MultiLine"></asp:TextBox> <asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" /></td></tr>
        </table>
        <table class="form">
            <tr><th>学员名单</th><td>
                <asp:ListBox ID="lbxStudents" runat="server" SelectionMode="Multiple" Rows="10"></asp:ListBox><br />
                <asp:CheckBox ID="cbxAll" runat="server" Text="显示全部" AutoPostBack="true" OnCheckedChanged="cbxAll_CheckedChanged" />
                <asp:Button ID="btnSelectAll" runat="server" Text="全选" OnClick="btnSelectAll_Click" />
                <asp:Button ID="btnCancel" runat="server" Text="取消" OnClick="btnCancel_Click" />
            </td></tr>
            <tr><th>考勤</th><td><asp:RadioButtonList ID="rblAtStateID" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
                <asp:ListItem Value="1" Selected="True">正常</asp:ListItem><asp:ListItem Value="2">迟到</asp:ListItem><asp:ListItem Value="3">早退</asp:ListItem><asp:ListItem Value="4">旷课</asp:ListItem>
                <asp:ListItem Value="5">请假</asp:ListItem>
            </asp:RadioButtonList></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr><td><asp:HyperLink ID="hlkSMS" runat="server" Text="短信通知"></asp:HyperLink></td>
                <td><asp:Button ID="btnExe" runat="server" Text="点 名" OnClick="btnExe_Click" /></td></tr>
        </table>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="AttendID" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowCommand="GridView1_RowCommand" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="StudentName" HeaderText="学员" ReadOnly="true" />
                <asp:TemplateField HeaderText="考勤">
                    <ItemTemplate><%# VELLEREN.SafeConverter.Items.GetAtState(Eval("AtStateID")) %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlAtStateID" runat="server">
                        <asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="2">迟到</asp:ListItem><asp:ListItem Value="3">早退</asp:ListItem><asp:ListItem Value="4">旷课</asp:ListItem>
                        <asp:ListItem Value="5">请假</asp:ListItem>
                    </asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="课时">
                    <ItemTemplate><%# Eval("CurrentLessons", "{0:0.##}") %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlLessons" runat="server"></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="备注">
                    <ItemTemplate><%# Eval("Remark") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="编辑">
                    <ItemTemplate><div id="divEdit" runat="server" class="lab_button_sub"><asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" Text="编辑"></asp:LinkButton></div></ItemTemplate>
                    <EditItemTemplate><asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" Text="更新"></asp:LinkButton> <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="删除">
                    <ItemTemplate><div id="divDelete" runat="server" class="lab_button_sub"><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" Text="删除" OnClientClick="return confirm('确定删除？');"></asp:LinkButton></div></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
