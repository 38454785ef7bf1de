<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Class.Attend" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>上课点名</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <input id="btnTop" runat="server" type="button" value="排课" />
        <input id="btnChange" runat="server" type="button" value="修改本节课" />
        <table class="form">
            <tr><th>上课时间</th><td><asp:Label ID="labDateAndTime" runat="server"></asp:Label> <asp:Label ID="labLessonType" runat="server" Text="正常"></asp:Label></td></tr>
            <tr><th>课时</th><td><asp:Label ID="labLessons" runat="server"></asp:Label></td></tr>
            <tr><th>主题</th><td><asp:TextBox ID="tbxSubject" runat="server"></asp:TextBox></td></tr>
            <tr><th>视频</th><td><asp:TextBox ID="tbxVideoUrl" runat="server"></asp:TextBox></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxCourseRemark" runat="server" TextMode="MultiLine"></asp:TextBox> <asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" /></td></tr>
        </table>
        <table class="form">
            <tr><th>学员名单</th><td>
                <asp:ListBox ID="lbxStudents" runat="server" SelectionMode="Multiple" Rows="10"></asp:ListBox><br />
                <asp:CheckBox ID="cbxShowAll" runat="server" Text="显示全部" AutoPostBack="true" OnCheckedChanged="cbxAll_CheckedChanged" />
                <asp:Button ID="btnSelectAll" runat="server" Text="全选" OnClick="btnSelectAll_Click" />
                <asp:Button ID="btnCancel" runat="server" Text="取消" OnClick="btnCancel_Click" />
            </td></tr>
            <tr><th>考勤</th><td><asp:DropDownList ID="ddlAtStateID" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlAtStateID_SelectedIndexChanged">
                <asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="2">迟到</asp:ListItem><asp:ListItem Value="3">早退</asp:ListItem><asp:ListItem Value="4">旷课</asp:ListItem>
                <asp:ListItem Value="5">请假</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><th>课时</th><td><asp:TextBox ID="tbxLessons" runat="server" Width="60px"></asp:TextBox></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr><td id="tdSendWx" runat="server"><asp:HyperLink ID="hlkWX" runat="server" Text="微信通知"></asp:HyperLink></td>
                <td><asp:HyperLink ID="hlkSMS" runat="server" Text="短信通知"></asp:HyperLink> <asp:Button ID="btnExe" runat="server" Text="点 名" OnClick="btnExe_Click" /></td></tr>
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
                    <EditItemTemplate><asp:TextBox ID="tbxCurrentLessons" runat="server" Text='<%# Eval("CurrentLessons", "{0:0.##}") %>' Width="40px"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="消耗金额">
                    <ItemTemplate><%# Eval("Price", "{0:0.00}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxPrice" runat="server" Text='<%# Eval("Price", "{0:0.00}") %>' Width="60px"></asp:TextBox><asp:TextBox ID="tbxStuCourseID" runat="server" Text='<%# Eval("StuCourseID") %>' Width="40px"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="补课">
                    <ItemTemplate><%# Eval("MakeUp").ToString() == "1" ? "是" : "" %></ItemTemplate>
                    <EditItemTemplate><asp:CheckBox ID="cbxMakeUp" runat="server" /></EditItemTemplate>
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
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
