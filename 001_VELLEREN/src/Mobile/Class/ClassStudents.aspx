<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Class.ClassStudents" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/Mobile/User_Col/col_ClassControlPanel.ascx" TagPrefix="uc" TagName="col_ClassControlPanel" %>
<%@ Register Src="~/UserCol/ReportControl.ascx" TagPrefix="uc" TagName="ReportControl" %>
<%@ Register Src="~/UserCol/ReportServer.ascx" TagPrefix="uc" TagName="ReportServer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>班级学员</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <uc:col_ClassControlPanel ID="col_ClassControlPanel1" runat="server" />
        <uc:ReportServer ID="ReportServer1" runat="server" />
        <asp:DropDownList ID="ddlOrderMode" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlOrderMode_SelectedIndexChanged">
            <asp:ListItem Value="0">在读学员</asp:ListItem>
            <asp:ListItem Value="1">全部学员</asp:ListItem>
            <asp:ListItem Value="3">待定学员</asp:ListItem>
            <asp:ListItem Value="4">新生</asp:ListItem>
            <asp:ListItem Value="5">退学</asp:ListItem>
        </asp:DropDownList>
        <asp:HyperLink ID="hlkSMS" runat="server" Text="短信" NavigateUrl='<%# "~/SMS/SendHighToStudent.aspx?ClassID=" + Request.QueryString["ClassID"] %>'></asp:HyperLink>
        <asp:HyperLink ID="hlkWX" runat="server" Text="微信" NavigateUrl='<%# "~/weixin/msg.aspx?ClassID=" + Request.QueryString["ClassID"] %>'></asp:HyperLink>
        <uc:ReportControl ID="ReportControl1" runat="server" />
        <asp:Repeater ID="repBlock" runat="server" OnItemDataBound="repBlock_ItemDataBound" OnItemCommand="repBlock_ItemCommand">
            <ItemTemplate>
                <div class="block">
                    <b><%# Eval("StudentID") %> <%# Eval("StudentName") %></b>
                    <%# VELLEREN.SafeConverter.Items.GetSex(Eval("Sex")) %> <%# Eval("Phone") %> <%# Eval("DateAndTime", "{0:yyyy-MM-dd}") %>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
