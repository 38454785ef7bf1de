<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Admin.Course" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>课程管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <uc:Ann ID="Ann1" runat="server" />
        <table>
            <tr><td>分类：</td><td><asp:DropDownList ID="ddlCourseType" runat="server" DataTextField="CourseTypeName" DataValueField="CourseTypeID" DataSource='<%# VELLEREN.swq.Cache.Fill(VELLEREN.swq.Cache.GetCourseType(), "请选择") %>'></asp:DropDownList></td></tr>
            <tr><td>名称：</td><td><asp:TextBox ID="tbxCourseName" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr><td>单位：</td><td><asp:DropDownList ID="ddlUnit" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUnit_SelectedIndexChanged">
                    <asp:ListItem Value="0">请选择</asp:ListItem>
                    <asp:ListItem Value="1">学期</asp:ListItem>
                    <asp:ListItem Value="2">课时</asp:ListItem>
                </asp:DropDownList></td></tr>
            <tr><td><asp:Label ID="labUnitPrice" runat="server" Text="价格："></asp:Label></td><td><asp:TextBox ID="tbxUnitPrice" runat="server"></asp:TextBox></td></tr>
            <tr><td>每课时分钟：</td><td><asp:TextBox ID="tbxLessonMinute" runat="server"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnAdd" runat="server" Text="新 增" OnClick="btnAdd_Click" /></td></tr>
        </table>
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block">
                    <asp:Panel ID="plItem" runat="server">
                        <b><%# Eval("CourseName") %></b> <asp:Label ID="labCourseTypeName" runat="server" Text='<%# Eval("CourseTypeName") %>'></asp:Label>
                        <%# Eval("UnitPrice", "{0:0.00}") %>/<%# Eval("UnitName") %> <%# Eval("LockState").ToString() == "1" ? "" : "(锁定)" %>
                        <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" CommandArgument='<%# Eval("CourseID") %>' Text="编辑"></asp:LinkButton>
                        <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("CourseID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                    </asp:Panel>
                    <asp:Panel ID="plEdit" runat="server">
                        <asp:DropDownList ID="ddlCourseType" runat="server" DataTextField="CourseTypeName" DataValueField="CourseTypeID" DataSource='<%# VELLEREN.swq.Cache.GetCourseType() %>'></asp:DropDownList>
                        <asp:TextBox ID="tbxCourseName" runat="server" Text='<%# Eval("CourseName") %>'></asp:TextBox>
                        <asp:DropDownList ID="ddlUnit" runat="server" OnSelectedIndexChanged="gvddlUnit_SelectedIndexChanged" SelectedValue='<%# Eval("UnitID").ToString() == "1" ? "2" : "1" %>'>
                            <asp:ListItem Value="1">学期</asp:ListItem>
                            <asp:ListItem Value="2">课时</asp:ListItem>
                        </asp:DropDownList>
                        <asp:DropDownList ID="ddlTermUnit" runat="server"></asp:DropDownList>
                        <asp:TextBox ID="tbxUnitPrice" runat="server" Text='<%# Eval("UnitPrice", "{0:0.00}") %>' Width="60px"></asp:TextBox>
                        <asp:TextBox ID="tbxLessonMinute" runat="server" Text='<%# Eval("LessonMinute") %>' Width="40px"></asp:TextBox>
                        <asp:DropDownList ID="ddlLockState" runat="server" SelectedValue='<%# Eval("LockState") %>'>
                            <asp:ListItem Value="1">启用</asp:ListItem>
                            <asp:ListItem Value="0">锁定</asp:ListItem>
                        </asp:DropDownList>
                        <asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" CommandArgument='<%# Eval("CourseID") %>' Text="保存"></asp:LinkButton>
                        <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton>
                    </asp:Panel>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
