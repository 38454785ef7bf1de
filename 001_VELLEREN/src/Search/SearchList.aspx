<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Search.SearchList" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>查询管理</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Button ID="btnAdd" runat="server" Text="新增查询" OnClick="btnAdd_Click" />
        <asp:Button ID="btnAddPlugIns" runat="server" Text="登记插件" OnClick="btnAdd_Click" />
        <asp:Button ID="btnApp" runat="server" Text="应用平台" OnClick="btnApp_Click" />
        <asp:HyperLink ID="hlkApp" runat="server" Text="从应用平台安装"></asp:HyperLink>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="SearchID" OnRowDataBound="GridView1_RowDataBound" OnRowCommand="GridView1_RowCommand" OnRowCreated="GridView1_RowCreated" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="SearchID" HeaderText="编号" />
                <asp:TemplateField HeaderText="名称">
                    <ItemTemplate><a href='<%# (int)Eval("SearchType") == 0 ? "Search.aspx?SearchID=" + Eval("SearchID") : "../PlugIns/" + Eval("Params") %>' onclick="<%# url((int)Eval("SearchType"), Eval("Params").ToString(), (int)Eval("SearchID")) %>return false;"><%# Eval("SearchName") %></a></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="类型">
                    <ItemTemplate><%# (int)Eval("SearchType") == 0 ? "查询" : "插件" %></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><%# Eval("LockState").ToString() == "1" ? "启用" : "锁定" %></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="Remark" HeaderText="说明" />
                <asp:TemplateField HeaderText="编辑">
                    <ItemTemplate><asp:LinkButton ID="btnEdit" runat="server" CommandName="Edit" Text="编辑" OnClientClick='<%# "location.href=\"" + ((int)Eval("SearchType") == 0 ? "PostSearch.aspx" : "PostSearchPlugIns.aspx") + "?SearchID=" + Eval("SearchID") + "\";return false;" %>'></asp:LinkButton></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="排序">
                    <ItemTemplate><asp:LinkButton ID="btnUp" runat="server" CommandName="Up" Text="↑"></asp:LinkButton> <asp:LinkButton ID="btnDo" runat="server" CommandName="Do" Text="↓"></asp:LinkButton></ItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" DeleteText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
