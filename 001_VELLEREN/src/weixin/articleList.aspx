<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.articleList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>图文素材</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <a href='articlePost.aspx?classid=<%= Request.QueryString["classid"] %>'>新增图文</a>
        <asp:Button ID="btnClear" runat="server" Text="刷 新" OnClick="btnClear_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="ArticleID" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="ArticleID" HeaderText="编号" />
                <asp:HyperLinkField DataTextField="ArticleName" DataNavigateUrlFields="ArticleID" DataNavigateUrlFormatString="articlePost.aspx?ArticleID={0}" HeaderText="标题" />
                <asp:TemplateField HeaderText="类型"><ItemTemplate><%# getType(Eval("Action")) %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Orders" HeaderText="排序" />
                <asp:HyperLinkField Text="查看" DataNavigateUrlFields="ArticleID" DataNavigateUrlFormatString="articleShow.aspx?ArticleID={0}" Target="_blank" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
