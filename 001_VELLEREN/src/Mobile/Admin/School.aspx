<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Admin.School" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>校区</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        名称：<asp:TextBox ID="tbxSchoolName" runat="server" MaxLength="50"></asp:TextBox>
        <asp:Button ID="btnAdd" runat="server" Text="新 增" OnClick="btnAdd_Click" />
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block">
                    <asp:Panel ID="plItem" runat="server">
                        <b><%# Eval("SchoolName") %></b> <%# Eval("Tel") %> <%# Eval("Address") %> <%# Eval("LockState").ToString() == "1" ? "" : "(锁定)" %>
                        <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" CommandArgument='<%# Eval("SchoolID") %>' Text="编辑"></asp:LinkButton>
                        <span id="divDelete" runat="server" class="lab_button"><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("SchoolID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton></span>
                    </asp:Panel>
                    <asp:Panel ID="plEdit" runat="server">
                        名称：<asp:TextBox ID="tbxSchoolName" runat="server" Text='<%# Eval("SchoolName") %>'></asp:TextBox>
                        电话：<asp:TextBox ID="tbxTel" runat="server" Text='<%# Eval("Tel") %>'></asp:TextBox>
                        地址：<asp:TextBox ID="tbxAddress" runat="server" Text='<%# Eval("Address") %>'></asp:TextBox>
                        硬件授权码：<asp:TextBox ID="tbxHardwarePwd" runat="server" Text='<%# Eval("HardwarePwd") %>'></asp:TextBox>
                        <asp:DropDownList ID="ddlLockState" runat="server" SelectedValue='<%# Eval("LockState") %>'>
                            <asp:ListItem Value="1">启用</asp:ListItem>
                            <asp:ListItem Value="0">锁定</asp:ListItem>
                        </asp:DropDownList>
                        <asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" CommandArgument='<%# Eval("SchoolID") %>' Text="保存"></asp:LinkButton>
                        <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton>
                    </asp:Panel>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
