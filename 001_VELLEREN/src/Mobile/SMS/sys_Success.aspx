<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.SMS.sys_Success" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>发送成功</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <asp:Button ID="btnClear" runat="server" Text="清 空" OnClick="btnClear_Click" OnClientClick="return confirm('确定清空吗？');" />
        <asp:Repeater ID="repBlock" runat="server" OnItemDataBound="repBlock_ItemDataBound" OnItemCommand="repBlock_ItemCommand">
            <ItemTemplate>
                <div class="block">
                    <b><%# Eval("ClientName") %> <%# Eval("TargetNo") %></b> <%# Eval("SendTime", "{0:yyyy-MM-dd HH:mm}") %> <%# Eval("TrueName") %><br />
                    <%# Eval("Content") %>
                    <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("SendLogID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
