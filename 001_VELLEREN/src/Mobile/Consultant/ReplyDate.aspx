<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Consultant.ReplyDate" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>待回访</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <asp:HyperLink ID="hlkSMS" runat="server" Text="发短信" NavigateUrl='<%# "../SMS/SendHighToStudent.aspx" %>'></asp:HyperLink>
        <asp:Repeater ID="repBlock" runat="server" OnItemDataBound="repBlock_ItemDataBound" OnItemCommand="repBlock_ItemCommand">
            <ItemTemplate>
                <div class="block">
                    <b><%# Eval("PotentialName") %></b> <%# Eval("Phone") %> 下次回访：<%# Eval("NextReplyDate", "{0:yyyy-MM-dd}") %> <%# Eval("Remark") %>
                    <asp:HyperLink ID="hlkEdit" runat="server" Text="编辑" NavigateUrl='<%# "PostPotential.aspx?PotentialID=" + Eval("PotentialID") %>'></asp:HyperLink>
                    <span id="divDelete" runat="server" class="lab_button"><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("PotentialID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton></span>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
