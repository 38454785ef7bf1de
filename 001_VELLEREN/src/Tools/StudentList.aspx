<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Tools.StudentList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        卡号：<asp:TextBox ID="tbxSignInID" runat="server" Width="90px"></asp:TextBox>
        学号：<asp:TextBox ID="tbxStudentID" runat="server" Width="90px"></asp:TextBox>
        姓名：<asp:TextBox ID="tbxStudentName" runat="server" Width="90px"></asp:TextBox>
        电话：<asp:TextBox ID="tbxTel" runat="server" Width="90px"></asp:TextBox>
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        <asp:Button ID="btnSelect" runat="server" Text="查 询" OnClick="btnSelect_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StudentID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:HyperLinkField HeaderText="学号" DataTextField="StudentID" DataNavigateUrlFields="StudentID" DataNavigateUrlFormatString="StudentShow.aspx?StudentID={0}" />
                <asp:BoundField DataField="StudentName" HeaderText="姓名" />
                <asp:BoundField DataField="SchoolName" HeaderText="校区" />
                <asp:BoundField DataField="Tel" HeaderText="电话" />
                <asp:BoundField DataField="Phone" HeaderText="手机" />
                <asp:BoundField DataField="SignInID" HeaderText="卡号" />
                <asp:TemplateField HeaderText="删除"><ItemTemplate><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" OnClientClick="return confirm('确定删除吗？');">删除</asp:LinkButton></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
