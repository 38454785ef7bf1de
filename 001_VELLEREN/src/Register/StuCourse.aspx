<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.StuCourse" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员课时包</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlType" runat="server">
            <asp:ListItem Value="0">全部</asp:ListItem>
            <asp:ListItem Value="1">有余课时</asp:ListItem>
            <asp:ListItem Value="2">已用完</asp:ListItem>
            <asp:ListItem Value="3">使用中</asp:ListItem>
            <asp:ListItem Value="4">未使用</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" />
        <asp:Repeater ID="repCourse" runat="server" OnItemDataBound="repCourse_ItemDataBound" OnItemCommand="repCourse_ItemCommand">
            <ItemTemplate>
                <div id="kuai" runat="server" class="kuai">
                    <b><%# Eval("Title") %></b> <span class='<%# GetUseScopeStyle(Eval("UseScope")) %>'><%# GetUseScope(Eval("UseScope")) %></span>
                    <span class='<%# GetStateStyle(Eval("LockState"), Eval("UseState"), (decimal)Eval("Lessons") - (decimal)Eval("ConsumeLessons") + (decimal)Eval("BackLessons"), Eval("StuCourseID"), Eval("EndDate"), StuClass) %>'><%# GetState(Eval("StuClassID"), Eval("LockState"), Eval("UseState"), (decimal)Eval("Lessons") - (decimal)Eval("ConsumeLessons") + (decimal)Eval("BackLessons"), Eval("StuCourseID"), Eval("EndDate"), StuClass) %></span><br />
                    课程：<%# Eval("CourseName") %> 班级：<%# Eval("ClassName") %><br />
                    课时：<%# Eval("Lessons", "{0:0.##}") %> 已用：<%# Eval("ConsumeLessons", "{0:0.##}") %> 已退：<%# Eval("BackLessons", "{0:0.##}") %> 余：<%# ((decimal)Eval("Lessons") - (decimal)Eval("ConsumeLessons") + (decimal)Eval("BackLessons")).ToString("0.##") %><br />
                    课价：<%# Eval("UnitPrice", "{0:0.##}") %> 金额：<%# Eval("TotalFee", "{0:0.##}") %> 有效期：<%# GetDate(Eval("StartDate")) %> 至 <%# GetDate(Eval("EndDate")) %><br />
                    单号：<%# Eval("BillID") %> <%# Eval("TrueName") %>
                    <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" Text="编辑" OnClientClick='<%# "location.href=\"PostStuCourse.aspx?StudentID=" + Eval("StudentID") + "&StuCourseID=" + Eval("StuCourseID") + "&module=" + (int)ModuleType + "\";return false;" %>'></asp:LinkButton>
                    <a href='<%# "BackLessons.aspx?StuCourseID=" + Eval("StuCourseID") + "&module=" + Request.QueryString["module"] %>'>退课时</a>
                    <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("StuCourseID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="AttendID" OnRowDeleting="GridView1_RowDeleting" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit">
            <Columns>
                <asp:TemplateField HeaderText="课时">
                    <ItemTemplate><%# Eval("CurrentLessons", "{0:0.##}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxCurrentLessons" runat="server" Width="50px" Text='<%# Eval("CurrentLessons", "{0:0.##}") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="课价">
                    <ItemTemplate><%# Eval("Price", "{0:0.##}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxPrice" runat="server" Width="60px" Text='<%# Eval("Price", "{0:0.##}") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="考勤">
                    <ItemTemplate><%# VELLEREN.SafeConverter.Items.GetAtState(Eval("AtStateID")) %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlAtStateID" runat="server"><asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="2">迟到</asp:ListItem><asp:ListItem Value="3">早退</asp:ListItem><asp:ListItem Value="4">旷课</asp:ListItem><asp:ListItem Value="5">请假</asp:ListItem></asp:DropDownList> <asp:CheckBox ID="cbxMakeUp" runat="server" Text="补课" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="备注">
                    <ItemTemplate><%# Eval("Remark") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
