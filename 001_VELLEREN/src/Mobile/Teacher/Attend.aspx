<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Teacher.Attend" %>
<%@ Import Namespace="System.Linq" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/Mobile/User_Col/col_ClassControlPanel.ascx" TagPrefix="uc" TagName="col_ClassControlPanel" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>上课点名</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <uc:col_ClassControlPanel ID="col_ClassControlPanel1" runat="server" />
        <table class="form">
            <tr><th>上课时间</th><td><asp:Label ID="labDateAndTime" runat="server"></asp:Label> <asp:Label ID="labLessonType" runat="server" Text="正常"></asp:Label></td></tr>
            <tr><th>主题</th><td><asp:TextBox ID="tbxSubject" runat="server"></asp:TextBox></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxCourseRemark" runat="server" TextMode="MultiLine"></asp:TextBox> <asp:Button ID="btnSave" runat="server" Text="保 存" OnClick="btnSave_Click" /></td></tr>
        </table>
        <div class="block">
            <asp:CheckBoxList ID="cblStudents" runat="server" RepeatLayout="Flow" RepeatDirection="Horizontal"></asp:CheckBoxList><br />
            <asp:CheckBox ID="cbxShowAll" runat="server" Text="显示全部" AutoPostBack="true" OnCheckedChanged="cbxShowAll_CheckedChanged" />
            <asp:CheckBox ID="cbxAll" runat="server" Text="全选" AutoPostBack="true" OnCheckedChanged="cbxAll_CheckedChanged" />
        </div>
        <table class="form">
            <tr><th>考勤</th><td><asp:RadioButtonList ID="rblAtStateID" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="rblAtStateID_SelectedIndexChanged">
                <asp:ListItem Value="1" Selected="True">正常</asp:ListItem><asp:ListItem Value="2">迟到</asp:ListItem><asp:ListItem Value="3">早退</asp:ListItem><asp:ListItem Value="4">旷课</asp:ListItem>
                <asp:ListItem Value="5">请假</asp:ListItem>
            </asp:RadioButtonList></td></tr>
            <tr><th>课时</th><td><asp:TextBox ID="tbxLessons" runat="server"></asp:TextBox></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
        </table>
        <asp:Button ID="btnExe" runat="server" Text="点 名" OnClick="btnExe_Click" />
        <asp:HyperLink ID="hlkWX" runat="server" Text="微信通知" NavigateUrl='<%# "../sendmsg.aspx?action=attend&classid=" + Request.QueryString["ClassID"] + "&LessonTimeID=" + Request.QueryString["LessonTimeID"] + "&StuClassID=" + string.Join(",", ((System.Data.DataTable)repBlock.DataSource).Rows.Cast<System.Data.DataRow>().Select(r => r["StuClassID"].ToString()).ToArray()) %>'></asp:HyperLink>
        <asp:HyperLink ID="hlkSMS" runat="server" Text="短信通知" NavigateUrl='<%# "../SMS/SendHighToStudent.aspx?action=attend&LessonTimeID=" + Request.QueryString["LessonTimeID"] + "&StuClassID=" + string.Join(",", ((System.Data.DataTable)repBlock.DataSource).Rows.Cast<System.Data.DataRow>().Select(r => r["StuClassID"].ToString()).ToArray()) %>'></asp:HyperLink>
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block">
                    <asp:Panel ID="plItem" runat="server">
                        <b><%# Eval("StudentName") %></b> <%# VELLEREN.SafeConverter.Items.GetAtState(Eval("AtStateID")) %> <%# Eval("CurrentLessons", "{0:0.##}") %> 课时 <%# Eval("Price", "{0:0.00}") %> <%# Eval("MakeUp").ToString() == "1" ? "补课" : "" %> <%# Eval("Remark") %>
                        <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" CommandArgument='<%# Eval("AttendID") %>' Text="编辑"></asp:LinkButton>
                        <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("AttendID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                    </asp:Panel>
                    <asp:Panel ID="plEdit" runat="server">
                        <table class="form">
                            <tr><th>考勤</th><td><asp:DropDownList ID="ddlAtStateID" runat="server">
                                <asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="2">迟到</asp:ListItem><asp:ListItem Value="3">早退</asp:ListItem><asp:ListItem Value="4">旷课</asp:ListItem>
                                <asp:ListItem Value="5">请假</asp:ListItem>
                            </asp:DropDownList></td></tr>
                            <tr><th>课时</th><td><asp:TextBox ID="tbxLessons" runat="server"></asp:TextBox></td></tr>
                            <tr id="trPrice" runat="server"><th>消耗金额</th><td><asp:TextBox ID="tbxPrice" runat="server"></asp:TextBox> <asp:TextBox ID="tbxStuCourseID" runat="server" Text='<%# Eval("StuCourseID") %>'></asp:TextBox></td></tr>
                            <tr><th>补课</th><td><asp:CheckBox ID="cbxMakeUp" runat="server" /></td></tr>
                            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox></td></tr>
                        </table>
                        <asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" CommandArgument='<%# Eval("AttendID") %>' Text="确定"></asp:LinkButton>
                        <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton>
                    </asp:Panel>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
