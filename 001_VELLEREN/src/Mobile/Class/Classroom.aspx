<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Class.Classroom" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>教室</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <table class="form">
            <tr><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID" DataSource='<%# VELLEREN.swq.Cache.Fill(VELLEREN.swq.Cache.GetSchool(), VELLEREN.SafeConverter.Strings.请选择) %>'></asp:DropDownList> <asp:Button ID="btnGo" runat="server" Text="查 看" OnClick="btnGo_Click" /></td></tr>
            <tr><th>教室</th><td><asp:TextBox ID="tbxClassroomName" runat="server"></asp:TextBox></td></tr>
            <tr><th>座位数</th><td><asp:TextBox ID="tbxSeating" runat="server"></asp:TextBox></td></tr>
        </table>
        <asp:Button ID="btnAdd" runat="server" Text="添 加" OnClick="btnAdd_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowCommand="GridView1_RowCommand" OnRowCreated="GridView1_RowCreated" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound"></asp:GridView>
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block">
                    <asp:Panel ID="plItem" runat="server">
                        <b><%# Eval("ClassroomName") %></b> <%# Eval("SchoolName") %> 座位 <%# Eval("Seating") %> <%# Convert.ToInt32(Eval("LockState")) == 1 ? "启用" : "禁用" %>
                        <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" CommandArgument='<%# Eval("ClassroomID") %>' Text="编辑"></asp:LinkButton>
                        <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("ClassroomID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                    </asp:Panel>
                    <asp:Panel ID="plEdit" runat="server">
                        <asp:TextBox ID="tbxClassroomName" runat="server" Text='<%# Eval("ClassroomName") %>'></asp:TextBox>
                        <asp:TextBox ID="tbxSeating" runat="server" Text='<%# Eval("Seating") %>'></asp:TextBox>
                        <asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID" DataSource='<%# VELLEREN.swq.Cache.GetSchool() %>' SelectedValue='<%# Eval("SchoolID").ToString() %>'></asp:DropDownList>
                        <asp:DropDownList ID="ddlLockState" runat="server" SelectedValue='<%# Eval("LockState").ToString() %>'><asp:ListItem Value="1">启用</asp:ListItem><asp:ListItem Value="0">禁用</asp:ListItem></asp:DropDownList>
                        <asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" CommandArgument='<%# Eval("ClassroomID") %>' Text="确定"></asp:LinkButton>
                        <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton>
                    </asp:Panel>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
