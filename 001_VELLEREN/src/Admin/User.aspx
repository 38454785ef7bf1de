<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Admin.User" %>
<%-- 用户列表（保存用户后转到这里）：源码中只有手机版的 VELLEREN.Mobile.Admin.User 一个列表类，此页用它 --%>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>用户</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <table class="form">
            <tr><th>用户名</th><td><asp:TextBox ID="tbxUserName" runat="server"></asp:TextBox></td></tr>
            <tr><th>姓名</th><td><asp:TextBox ID="tbxTrueName" runat="server"></asp:TextBox></td></tr>
            <tr><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnFound" runat="server" Text="查 询" OnClick="btnFound_Click" />
        <asp:Button ID="btnAdd" runat="server" Text="新 增" OnClick="btnAdd_Click" />
        <asp:GridView ID="GridView1" runat="server" Visible="false" DataKeyNames="UserID" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound"></asp:GridView>
        <asp:Repeater ID="repBlock" runat="server">
            <ItemTemplate>
                <div class="block">
                    <a href='PostUser.aspx?UserID=<%# Eval("UserID") %>'><b><%# Eval("UserName") %></b> <%# Eval("TrueName") %></a>
                    <%# Eval("SchoolName") %> <%# Eval("LockState").ToString() == "1" ? "" : "(锁定)" %>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
