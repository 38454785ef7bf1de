<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Affairs.Change" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>异动列表</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <a href="PostChange.aspx">异动处理</a>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="ChangeID" OnRowDeleting="GridView1_RowDeleting" EmptyDataText="没有异动记录">
            <Columns>
                <asp:HyperLinkField DataNavigateUrlFields="ChangeID,StuClassID" DataNavigateUrlFormatString="PostChange.aspx?ChangeID={0}&StuClassID={1}" Text="修改" HeaderText="修改" />
                <asp:BoundField DataField="StudentName" HeaderText="学员" />
                <asp:BoundField DataField="ClassName" HeaderText="班级" />
                <asp:TemplateField HeaderText="类型">
                    <ItemTemplate><%# ChangeTypeName(Eval("ChangeType")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="Lessons" HeaderText="退课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="IntoAccount" HeaderText="退费" DataFormatString="{0:f2}" />
                <asp:BoundField DataField="TrueName" HeaderText="经办人" />
                <asp:BoundField DataField="Remark" HeaderText="备注" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
