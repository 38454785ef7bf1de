<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.PointManage" %>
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
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        积分：<asp:TextBox ID="tbxPoints" runat="server"></asp:TextBox>
        原因：<asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox>
        <asp:Button ID="btnPost" runat="server" Text="增 加" OnClick="btnPost_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StuPointID" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="日期">
                    <ItemTemplate><%# Eval("DateAndTime", "{0:yyyy-MM-dd HH:mm}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxDateAndTime" runat="server" Text='<%# Eval("DateAndTime") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="积分">
                    <ItemTemplate><%# Eval("Points") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxPoints" runat="server" Text='<%# Eval("Points") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="原因">
                    <ItemTemplate><%# Eval("Remark") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="PostSchoolName" HeaderText="校区" ReadOnly="true" />
                <asp:BoundField DataField="TrueName" HeaderText="经办人" ReadOnly="true" />
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
