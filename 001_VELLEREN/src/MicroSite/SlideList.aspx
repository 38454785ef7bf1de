<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.MicroSite.SlideList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>广告板</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <a href="SlidePost.aspx">新增广告板</a>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="SlideID" OnRowEditing="GridView1_RowEditing" OnRowDataBound="GridView1_RowDataBound" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowDeleting="GridView1_RowDeleting" OnRowCommand="GridView1_RowCommand" OnRowCreated="GridView1_RowCreated">
            <Columns>
                <asp:BoundField DataField="SlideID" HeaderText="编号" />
                <asp:HyperLinkField DataTextField="SlideName" DataNavigateUrlFields="SlideID" DataNavigateUrlFormatString="SlidePost.aspx?SlideID={0}" HeaderText="名称" />
                <asp:TemplateField HeaderText="排序">
                    <ItemTemplate><asp:LinkButton ID="btnUp" runat="server" CommandName="Up" Text="↑"></asp:LinkButton> <asp:LinkButton ID="btnDo" runat="server" CommandName="Do" Text="↓"></asp:LinkButton></ItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
