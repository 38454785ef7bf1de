<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.replyList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>自动回复</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <a href="replyPost.aspx">新增关键字</a>
        <asp:Button ID="btnClear" runat="server" Text="刷 新" OnClick="btnClear_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="KeywordID" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="KeywordID" HeaderText="编号" />
                <asp:HyperLinkField DataTextField="KeywordName" DataNavigateUrlFields="KeywordID" DataNavigateUrlFormatString="replyPost.aspx?KeywordID={0}" HeaderText="关键字" />
                <asp:TemplateField HeaderText="类型"><ItemTemplate><%# getType(Eval("Action")) %></ItemTemplate></asp:TemplateField>
                <asp:HyperLinkField Text="查看" DataNavigateUrlFields="KeywordID" DataNavigateUrlFormatString="replyShow.aspx?KeywordID={0}" Target="_blank" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
