<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.SMS.sys_Failure" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>失败短信</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnRetry" runat="server" Text="全部重发" OnClick="btnRetry_Click" />
        <asp:Button ID="btnClear" runat="server" Text="清 空" OnClick="btnClear_Click" OnClientClick="return confirm('确定清空发送失败的短信吗？');" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="SendLogID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting" OnRowCommand="GridView1_RowCommand">
            <Columns>
                <asp:BoundField DataField="TargetNo" HeaderText="号码" />
                <asp:BoundField DataField="ClientName" HeaderText="接收人" />
                <asp:BoundField DataField="Content" HeaderText="内容" />
                <asp:BoundField DataField="TrueName" HeaderText="发送人" />
                <asp:BoundField DataField="SendTime" HeaderText="发送时间" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
                <asp:BoundField DataField="ErrorNum" HeaderText="错误号" />
                <asp:TemplateField HeaderText="重发">
                    <ItemTemplate><asp:LinkButton ID="lbtRe" runat="server" CommandName="Re" CommandArgument='<%# Eval("SendLogID") %>' Text="重发"></asp:LinkButton></ItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
