<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.Fields" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>自定义字段</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlFieldType" runat="server">
            <asp:ListItem Value="">全部</asp:ListItem>
            <asp:ListItem Value="Student">学员</asp:ListItem>
            <asp:ListItem Value="Class">班级</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnGoto" runat="server" Text="查 看" OnClick="btnGoto_Click" />
        <asp:Button ID="btnStuRole" runat="server" Text="学员角色" OnClick="btnStuRole_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="CustomID" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:BoundField DataField="TableName" HeaderText="表" ReadOnly="True" />
                <asp:BoundField DataField="CustomName" HeaderText="名称" />
                <asp:TemplateField HeaderText="宽度">
                    <ItemTemplate><%# Eval("CustomWidth") %></ItemTemplate>
                    <EditItemTemplate>
                        <asp:TextBox ID="tbxCustomWidth" runat="server" Text='<%# Bind("CustomWidth") %>' Width="50px"></asp:TextBox>
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><%# Eval("CustomState").ToString() == "1" ? "启用" : "停用" %></ItemTemplate>
                    <EditItemTemplate>
                        <asp:DropDownList ID="ddlCustomState" runat="server" SelectedValue='<%# Bind("CustomState") %>'>
                            <asp:ListItem Value="1">启用</asp:ListItem>
                            <asp:ListItem Value="0">停用</asp:ListItem>
                        </asp:DropDownList>
                    </EditItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
