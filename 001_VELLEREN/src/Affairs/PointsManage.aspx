<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Affairs.PointsManage" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>积分管理</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <p>学员：<asp:Label ID="labStudentName" runat="server"></asp:Label> 积分：<asp:Label ID="labPoints" runat="server"></asp:Label></p>
        积分：<asp:TextBox ID="tbxPoints" runat="server"></asp:TextBox>
        原因：<asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox>
        <asp:Button ID="btnPost" runat="server" Text="增 加" OnClick="btnPost_Click" />
        <input id="Button1" runat="server" type="button" value="返 回" onclick="history.back();" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StuPointID" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" ReadOnly="true" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
                <asp:TemplateField HeaderText="积分">
                    <ItemTemplate><%# Eval("Points") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxPoints" runat="server" Text='<%# Eval("Points") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="原因">
                    <ItemTemplate><%# Eval("Remark") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="TrueName" HeaderText="经办人" ReadOnly="true" />
                <asp:TemplateField HeaderText="编辑">
                    <ItemTemplate><div id="divEdit" runat="server" class="lab_button_sub"><asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" Text="编辑"></asp:LinkButton></div></ItemTemplate>
                    <EditItemTemplate><asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" Text="保存"></asp:LinkButton> <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="删除">
                    <ItemTemplate><div id="divDelete" runat="server" class="lab_button_sub"><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton></div></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
