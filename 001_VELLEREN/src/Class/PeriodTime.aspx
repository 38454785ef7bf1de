<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Class.PeriodTime" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>上课时间段</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        分组：<asp:DropDownList ID="ddlGroupType" runat="server" DataTextField="PeriodTimeGroupName" DataValueField="PeriodTimeGroupID"></asp:DropDownList>
        <asp:Button ID="btnGo" runat="server" Text="查 询" OnClick="btnGo_Click" />
        <asp:Button ID="btnGroup" runat="server" Text="时间段分组" OnClick="btnGroup_Click" /><br />
        时间段：<asp:TextBox ID="tbxPeriodTimeName" runat="server"></asp:TextBox>（如 8:00~8:45）
        <asp:RegularExpressionValidator ID="_tbxPeriodTimeName" runat="server" ControlToValidate="tbxPeriodTimeName" ValidationExpression="\d{1,2}[:：]\d{2}~\d{1,2}[:：]\d{2}" ErrorMessage="格式：开始~结束" Display="Dynamic" EnableClientScript="false"></asp:RegularExpressionValidator>
        <asp:Button ID="btnAdd" runat="server" Text="添 加" OnClick="btnAdd_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="PeriodTimeID" OnRowDataBound="GridView1_RowDataBound" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowCommand="GridView1_RowCommand" OnRowCreated="GridView1_RowCreated" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:TemplateField HeaderText="开始">
                    <ItemTemplate><%# Eval("StartTime") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxStartTime" runat="server" Text='<%# Eval("StartTime") %>' Width="60px"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="结束">
                    <ItemTemplate><%# Eval("EndTime") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxEndTime" runat="server" Text='<%# Eval("EndTime") %>' Width="60px"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="分组">
                    <ItemTemplate><%# VELLEREN.swq.Cache.GetPeriodTimeGroup().Rows.Find(Eval("PeriodTimeGroupID")) == null ? "" : VELLEREN.swq.Cache.GetPeriodTimeGroup().Rows.Find(Eval("PeriodTimeGroupID"))["PeriodTimeGroupName"] %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlGroupType" runat="server" DataTextField="PeriodTimeGroupName" DataValueField="PeriodTimeGroupID"></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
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
