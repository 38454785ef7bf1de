<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Class.Classroom" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>教室</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID" DataSource='<%# VELLEREN.swq.Cache.GetSchool() %>'></asp:DropDownList>
        <asp:Button ID="btnGo" runat="server" Text="查 询" OnClick="btnGo_Click" /><br />
        教室名称：<asp:TextBox ID="tbxClassroomName" runat="server"></asp:TextBox>
        座位数：<asp:TextBox ID="tbxSeating" runat="server" Width="50px"></asp:TextBox>
        <asp:Button ID="btnAdd" runat="server" Text="添 加" OnClick="btnAdd_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="ClassroomID" OnRowDataBound="GridView1_RowDataBound" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowCommand="GridView1_RowCommand" OnRowCreated="GridView1_RowCreated" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:BoundField DataField="ClassroomName" HeaderText="教室" />
                <asp:BoundField DataField="Seating" HeaderText="座位数" />
                <asp:TemplateField HeaderText="校区">
                    <ItemTemplate><%# Eval("SchoolName") %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID" DataSource='<%# VELLEREN.swq.Cache.GetSchool() %>' SelectedValue='<%# Bind("SchoolID") %>'></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><%# Eval("LockState").ToString() == "1" ? "启用" : "锁定" %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlLockState" runat="server" SelectedValue='<%# Bind("LockState") %>'>
                        <asp:ListItem Value="1">启用</asp:ListItem>
                        <asp:ListItem Value="0">锁定</asp:ListItem>
                    </asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="排序">
                    <ItemTemplate><asp:LinkButton ID="btnUp" runat="server" CommandName="Up" Text="↑"></asp:LinkButton> <asp:LinkButton ID="btnDo" runat="server" CommandName="Do" Text="↓"></asp:LinkButton></ItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
