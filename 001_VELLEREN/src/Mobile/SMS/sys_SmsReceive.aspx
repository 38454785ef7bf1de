<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.SMS.sys_SmsReceive" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>收到的短信</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <asp:Button ID="btnDownSMS" runat="server" Text="接收短信" OnClick="btnDownSMS_Click" />
        <asp:Label ID="labMsg" runat="server"></asp:Label>
        <asp:Button ID="btnClear" runat="server" Text="清 空" OnClick="btnClear_Click" OnClientClick="return confirm('确定清空吗？');" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" Visible="false" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting"></asp:GridView>
        <asp:Repeater ID="repBlock" runat="server" OnItemDataBound="repBlock_ItemDataBound" OnItemCommand="repBlock_ItemCommand">
            <ItemTemplate>
                <div class="block">
                    <b><%# Eval("ClientName") %> <%# Eval("Mobile") %></b> <%# Eval("RepTime", "{0:yyyy-MM-dd HH:mm}") %> <%# Eval("TrueName") %><br />
                    <%# Eval("Msg") %>
                    <a href='SendToReply.aspx?SMSID=<%# Eval("SMSID") %>'>回复</a>
                    <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("SMSID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
