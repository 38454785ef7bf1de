<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.OtherFee" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>其它收费</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        名称：<asp:TextBox ID="tbxOtherFeeName" runat="server" MaxLength="50"></asp:TextBox>
        单位：<asp:DropDownList ID="ddlUnit" runat="server" DataTextField="OtherFeeUnitName" DataValueField="OtherFeeUnitID"></asp:DropDownList>
        <asp:Button ID="btnUnit" runat="server" Text="单位" OnClick="btnUnit_Click" />
        单价：<asp:TextBox ID="tbxPrice" runat="server" Width="60px"></asp:TextBox>
        <asp:Button ID="btnAdd" runat="server" Text="新 增" OnClick="btnAdd_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="OtherFeeID" OnRowDataBound="GridView1_RowDataBound" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowCommand="GridView1_RowCommand" OnRowCreated="GridView1_RowCreated" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:BoundField DataField="OtherFeeName" HeaderText="名称" />
                <asp:TemplateField HeaderText="单位">
                    <ItemTemplate><%# Eval("UnitName") %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlUnitName" runat="server" DataTextField="OtherFeeUnitName" DataValueField="OtherFeeUnitName" DataSource='<%# VELLEREN.swq.Cache.GetOtherFeeUnit() %>'></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="计量">
                    <ItemTemplate><%# Eval("QType").ToString() == "2" ? "时段" : Eval("QType").ToString() == "3" ? "期" : Eval("QType").ToString() == "1" ? "课时" : "无" %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlQuantifiedType" runat="server" SelectedValue='<%# Bind("QType") %>'>
                        <asp:ListItem Value="0">无</asp:ListItem>
                        <asp:ListItem Value="1">课时</asp:ListItem>
                        <asp:ListItem Value="2">时段</asp:ListItem>
                        <asp:ListItem Value="3">期</asp:ListItem>
                    </asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="单价">
                    <ItemTemplate><%# Eval("Price", "{0:0.00}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxPrice" runat="server" Text='<%# Bind("Price", "{0:0.00}") %>' Width="60px"></asp:TextBox></EditItemTemplate>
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
