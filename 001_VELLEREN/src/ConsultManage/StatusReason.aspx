<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.ConsultManage.StatusReason" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>结果原因</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        名称：<asp:TextBox ID="tbxStatusReasonName" runat="server"></asp:TextBox>
        客户状态：<asp:DropDownList ID="ddlStatus" runat="server"></asp:DropDownList>
        <asp:Button ID="btnAdd" runat="server" Text="添 加" OnClick="btnAdd_Click" />
        <asp:HyperLink ID="hlkUp" runat="server" NavigateUrl="Status.aspx">客户状态</asp:HyperLink>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StatusReasonID" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowCommand="GridView1_RowCommand" OnRowCreated="GridView1_RowCreated" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="StatusReasonID" HeaderText="编号" ReadOnly="true" />
                <asp:BoundField DataField="StatusReasonName" HeaderText="名称" />
                <asp:TemplateField HeaderText="客户状态">
                    <ItemTemplate><%# GetStatusName((int)Eval("StatusID")) %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlStatus" runat="server"></asp:DropDownList></EditItemTemplate>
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
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
