<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.Cake" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>业绩分配</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table class="form">
            <tr><th>业绩</th><td><asp:Label ID="labFee" runat="server"></asp:Label> <asp:HyperLink ID="hlkControlPanel" runat="server" Text="学员控制面板" NavigateUrl="#"></asp:HyperLink></td></tr>
            <tr><th>试听</th><td><asp:DropDownList ID="ddlConsult" runat="server"></asp:DropDownList></td></tr>
            <tr><th>回访</th><td><asp:DropDownList ID="ddlReply" runat="server"></asp:DropDownList></td></tr>
            <tr><th>咨询师</th><td><asp:Label ID="labConsult" runat="server"></asp:Label></td></tr>
            <tr><th>上课老师</th><td><asp:DropDownList ID="ddlTeacher" runat="server"></asp:DropDownList></td></tr>
            <tr><th>分配给</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList><uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlUser" /></td></tr>
            <tr><th>比例</th><td><asp:TextBox ID="tbxRatio" runat="server" Width="50px" AutoPostBack="true" OnTextChanged="tbxRatio_TextChanged"></asp:TextBox>%</td></tr>
            <tr><th>金额</th><td><asp:TextBox ID="tbxCakeMoney" runat="server" Width="80px"></asp:TextBox></td></tr>
            <tr><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnAdd" runat="server" Text="添 加" OnClick="btnAdd_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="CakeID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit">
            <Columns>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" DataFormatString="{0:yyyy-MM-dd}" ReadOnly="true" />
                <asp:BoundField DataField="ToTrueName" HeaderText="分配给" />
                <asp:TemplateField HeaderText="比例">
                    <ItemTemplate><%# (Convert.ToDecimal(Eval("Ratio")) * 100).ToString("0.##") %>%</ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxRatio" runat="server" Text='<%# (Convert.ToDecimal(Eval("Ratio")) * 100).ToString("0.##") %>' Width="50px"></asp:TextBox>%</EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="金额">
                    <ItemTemplate><%# Eval("CakeMoney", "{0:0.00}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxCakeMoney" runat="server" Text='<%# Eval("CakeMoney", "{0:0.00}") %>' Width="80px"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="SchoolName" HeaderText="校区" ReadOnly="true" />
                <asp:BoundField DataField="TrueName" HeaderText="录入员" ReadOnly="true" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
