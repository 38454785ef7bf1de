<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Admin.CourseType" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>课程分类</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        名称：<asp:TextBox ID="tbxCourseTypeName" runat="server" MaxLength="50"></asp:TextBox>
        <asp:Button ID="btnAdd" runat="server" Text="新 增" OnClick="btnAdd_Click" />
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block">
                    <asp:Panel ID="plItem" runat="server">
                        <b><%# Eval("CourseTypeName") %></b> <%# Eval("LockState").ToString() == "1" ? "" : "(锁定)" %>
                        <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" CommandArgument='<%# Eval("CourseTypeID") %>' Text="编辑"></asp:LinkButton>
                        <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("CourseTypeID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                    </asp:Panel>
                    <asp:Panel ID="plEdit" runat="server">
                        <asp:TextBox ID="tbxCourseTypeName" runat="server" Text='<%# Eval("CourseTypeName") %>'></asp:TextBox>
                        <asp:DropDownList ID="ddlLockState" runat="server" SelectedValue='<%# Eval("LockState") %>'>
                            <asp:ListItem Value="1">启用</asp:ListItem>
                            <asp:ListItem Value="0">锁定</asp:ListItem>
                        </asp:DropDownList>
                        <asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" CommandArgument='<%# Eval("CourseTypeID") %>' Text="保存"></asp:LinkButton>
                        <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton>
                    </asp:Panel>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
