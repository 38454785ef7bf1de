<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.ConsultManage.Course" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>咨询课程设置</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        名称：<asp:TextBox ID="tbxCourseName" runat="server"></asp:TextBox> <asp:Button ID="btnAdd" runat="server" Text="添 加" OnClick="btnAdd_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="CourseID" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowCommand="GridView1_RowCommand" OnRowCreated="GridView1_RowCreated" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="CourseID" HeaderText="编号" ReadOnly="true" />
                <asp:TemplateField HeaderText="名称">
                    <ItemTemplate><%# Eval("CourseName") %></ItemTemplate>
                    <EditItemTemplate> <asp:TextBox ID="tbxCourseName" runat="server" Text='<%# Eval("CourseName") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><%# Convert.ToInt32(Eval("LockState")) == 1 ? "启用" : "禁用" %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlLockState" runat="server" SelectedValue='<%# Eval("LockState").ToString() %>'><asp:ListItem Value="1">启用</asp:ListItem><asp:ListItem Value="0">禁用</asp:ListItem></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="排序"><ItemTemplate><asp:LinkButton ID="btnUp" runat="server" CommandName="Up">上移</asp:LinkButton> <asp:LinkButton ID="btnDo" runat="server" CommandName="Do">下移</asp:LinkButton></ItemTemplate></asp:TemplateField>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
