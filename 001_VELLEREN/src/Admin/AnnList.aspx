<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.AnnList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>系统公告</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnAdd" runat="server" Text="发布公告" OnClientClick="location.href='AnnPost.aspx';return false;" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="AnnID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:HyperLinkField HeaderText="主题" DataTextField="Subject" DataNavigateUrlFields="AnnID" DataNavigateUrlFormatString="AnnPost.aspx?AnnID={0}" />
                <asp:TemplateField HeaderText="查看者">
                    <ItemTemplate><%# Eval("Viewer").ToString() == "2" ? "员工" : Eval("Viewer").ToString() == "3" ? "学员" : "所有人" %></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="TrueName" HeaderText="录入员" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" />
                <asp:BoundField DataField="BrowseNum" HeaderText="浏览" />
                <asp:TemplateField HeaderText="删除"><ItemTemplate><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" OnClientClick="return confirm('确定删除吗？');">删除</asp:LinkButton></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <asp:Button ID="btnClear" runat="server" Text="全部删除" OnClick="btnClear_Click" OnClientClick="return confirm('确定删除全部公告吗？');" />
    </form>
</body>
</html>
