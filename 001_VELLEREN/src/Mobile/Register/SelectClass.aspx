<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Register.SelectClass" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>选择班级</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:Ann ID="Ann1" runat="server" />
        <div class="block">课程：<asp:Label ID="labCourseName" runat="server"></asp:Label></div>
        <table class="form">
            <tr><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>状态</th><td><asp:DropDownList ID="ddlDateFilter" runat="server">
                <asp:ListItem Value="4">未结课</asp:ListItem>
                <asp:ListItem Value="1">未开课</asp:ListItem>
                <asp:ListItem Value="2">上课中</asp:ListItem>
                <asp:ListItem Value="0">全部</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><th>老师</th><td><asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlTeacher" /></td></tr>
        </table>
        <asp:Button ID="btnSelect" runat="server" Text="查 询" OnClick="btnSelect_Click" />
        <asp:Repeater ID="repBlock" runat="server" OnItemDataBound="repBlock_ItemDataBound" OnItemCommand="repBlock_ItemCommand">
            <ItemTemplate>
                <div class="block">
                    <b><%# Eval("ClassID") %> <%# Eval("ClassName") %></b> <%# Eval("TeacherName") %> <%# Eval("TimeRule") %> <%# Eval("StartDate", "{0:yyyy-MM-dd}") %> <%# Eval("StuCount") %>/<%# Eval("PlanCount") %>
                    <span id="divConflict" runat="server"><asp:HyperLink ID="hlkTimeConflict" runat="server" Text="时间冲突" NavigateUrl='<%# "TimeConflict.aspx?StudentID=" + Server.UrlEncode(Request.QueryString["StudentID"] ?? "") + "&ClassID=" + Eval("ClassID") + "&geturl=" + VELLEREN.swq.Web.PathAndQuery() %>'></asp:HyperLink></span>
                    <span id="divAdd" runat="server"><asp:HyperLink ID="hlkAdd" runat="server" Text="选择" NavigateUrl='<%# "PostStuClass.aspx?StudentID=" + Server.UrlEncode(Request.QueryString["StudentID"] ?? "") + "&ProductID=" + Server.UrlEncode(Request.QueryString["ProductID"] ?? "") + "&ClassID=" + Eval("ClassID") + "&BillItemID=" + Server.UrlEncode(Request.QueryString["BillItemID"] ?? "") + "&GetUrl=" + VELLEREN.swq.Web.PathAndQuery() %>'></asp:HyperLink></span>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
