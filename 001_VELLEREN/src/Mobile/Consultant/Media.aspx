<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Consultant.Media" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>广告媒体</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        名称：<asp:TextBox ID="tbxMediaName" runat="server"></asp:TextBox> <asp:Button ID="btnAdd" runat="server" Text="添 加" OnClick="btnAdd_Click" />
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block">
                    <asp:Panel ID="plItem" runat="server">
                        <b><%# Eval("MediaID") %> <%# Eval("MediaName") %></b> <%# Convert.ToInt32(Eval("LockState")) == 1 ? "启用" : "禁用" %>
                        <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" CommandArgument='<%# Eval("MediaID") %>' Text="编辑"></asp:LinkButton>
                        <span id="divDelete" runat="server" class="lab_button"><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("MediaID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton></span>
                    </asp:Panel>
                    <asp:Panel ID="plEdit" runat="server">
                        <asp:TextBox ID="tbxMediaName" runat="server" Text='<%# Eval("MediaName") %>'></asp:TextBox>
                        <asp:DropDownList ID="ddlLockState" runat="server" SelectedValue='<%# Eval("LockState").ToString() %>'><asp:ListItem Value="1">启用</asp:ListItem><asp:ListItem Value="0">禁用</asp:ListItem></asp:DropDownList>
                        <asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" CommandArgument='<%# Eval("MediaID") %>' Text="确定"></asp:LinkButton>
                        <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton>
                    </asp:Panel>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
