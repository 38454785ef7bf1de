<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.StuRole" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员角色</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        名称：<asp:TextBox ID="tbxStuRoleName" runat="server"></asp:TextBox> <asp:Button ID="btnAdd" runat="server" Text="添 加" OnClick="btnAdd_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StuRoleID" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowCommand="GridView1_RowCommand" OnRowCreated="GridView1_RowCreated" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="StuRoleID" HeaderText="编号" ReadOnly="true" />
                <asp:BoundField DataField="StuRoleName" HeaderText="名称" />
                <asp:TemplateField HeaderText="默认角色">
                    <ItemTemplate><%# Convert.ToInt32(Eval("DefaultRole")) == 1 ? "是" : "否" %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlDefaultRole" runat="server" SelectedValue='<%# Eval("DefaultRole").ToString() %>'><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="排序"><ItemTemplate><asp:LinkButton ID="btnUp" runat="server" CommandName="Up">上移</asp:LinkButton> <asp:LinkButton ID="btnDo" runat="server" CommandName="Do">下移</asp:LinkButton></ItemTemplate></asp:TemplateField>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:TemplateField HeaderText="删除"><ItemTemplate><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" OnClientClick="return confirm('确定删除吗？');">删除</asp:LinkButton></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="字段"><ItemTemplate><a href='SetStuField.aspx?StuRoleID=<%# Eval("StuRoleID") %>'>报名表字段</a></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
