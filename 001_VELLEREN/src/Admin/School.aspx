<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.School" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>校区</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        名称：<asp:TextBox ID="tbxSchoolName" runat="server" MaxLength="50"></asp:TextBox>
        <asp:Button ID="btnAdd" runat="server" Text="新 增" OnClick="btnAdd_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="SchoolID" OnRowDataBound="GridView1_RowDataBound" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowCommand="GridView1_RowCommand" OnRowCreated="GridView1_RowCreated" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" EditText="编辑" UpdateText="保存" CancelText="取消" />
                <asp:TemplateField HeaderText="名称">
                    <ItemTemplate><%# Eval("SchoolName") %></ItemTemplate>
                    <EditItemTemplate> <asp:TextBox ID="tbxSchoolName" runat="server" Text='<%# Eval("SchoolName") %>' MaxLength="50"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="电话">
                    <ItemTemplate><%# Eval("Tel") %></ItemTemplate>
                    <EditItemTemplate> <asp:TextBox ID="tbxTel" runat="server" Text='<%# Eval("Tel") %>' MaxLength="50"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="地址">
                    <ItemTemplate><%# Eval("Address") %></ItemTemplate>
                    <EditItemTemplate> <asp:TextBox ID="tbxAddress" runat="server" Text='<%# Eval("Address") %>' MaxLength="200"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="硬件授权码">
                    <ItemTemplate><%# Eval("HardwarePwd") %></ItemTemplate>
                    <EditItemTemplate> <asp:TextBox ID="tbxHardwarePwd" runat="server" Text='<%# Eval("HardwarePwd") %>' MaxLength="50"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="坐标（x,y）">
                    <ItemTemplate><%# Eval("Longitude", "{0:0.######}") %>,<%# Eval("Latitude", "{0:0.######}") %></ItemTemplate>
                    <EditItemTemplate> <asp:TextBox ID="tbxCardXY" runat="server" Text='<%# Eval("Longitude", "{0:0.######}") + "," + Eval("Latitude", "{0:0.######}") %>' Width="120px"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><%# Eval("LockState").ToString() == "1" ? "启用" : "锁定" %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlLockState" runat="server" SelectedValue='<%# Eval("LockState") %>'>
                        <asp:ListItem Value="1">启用</asp:ListItem>
                        <asp:ListItem Value="0">锁定</asp:ListItem>
                    </asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:HyperLinkField HeaderText="用户" Text="用户" DataNavigateUrlFields="SchoolID" DataNavigateUrlFormatString="SchoolUsers.aspx?SchoolID={0}" />
                <asp:HyperLinkField HeaderText="课程" Text="课程" DataNavigateUrlFields="SchoolID" DataNavigateUrlFormatString="SchoolCourses.aspx?SchoolID={0}&amp;GetURL=School.aspx" />
                <asp:TemplateField HeaderText="排序">
                    <ItemTemplate><asp:LinkButton ID="btnUp" runat="server" CommandName="Up" Text="↑"></asp:LinkButton> <asp:LinkButton ID="btnDo" runat="server" CommandName="Do" Text="↓"></asp:LinkButton></ItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" DeleteText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
