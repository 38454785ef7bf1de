<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Commodity.AddProvider" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>供应商</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        供应商：<asp:TextBox ID="tbxProviderName" runat="server" MaxLength="50"></asp:TextBox>
        <asp:Button ID="btnAdd" runat="server" Text="新 增" OnClick="btnAdd_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="ProviderID" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowCommand="GridView1_RowCommand" OnRowCreated="GridView1_RowCreated" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:TemplateField HeaderText="名称"><ItemTemplate><%# Eval("ProviderName") %></ItemTemplate><EditItemTemplate> <asp:TextBox ID="tbxProviderName" runat="server" Text='<%# Eval("ProviderName") %>'></asp:TextBox></EditItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="联系人"><ItemTemplate><%# Eval("LinkMan") %></ItemTemplate><EditItemTemplate> <asp:TextBox ID="tbxLinkMan" runat="server" Text='<%# Eval("LinkMan") %>'></asp:TextBox></EditItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="电话"><ItemTemplate><%# Eval("Tel") %></ItemTemplate><EditItemTemplate> <asp:TextBox ID="tbxTel" runat="server" Text='<%# Eval("Tel") %>'></asp:TextBox></EditItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="地址"><ItemTemplate><%# Eval("Address") %></ItemTemplate><EditItemTemplate> <asp:TextBox ID="tbxAddress" runat="server" Text='<%# Eval("Address") %>'></asp:TextBox></EditItemTemplate></asp:TemplateField>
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
