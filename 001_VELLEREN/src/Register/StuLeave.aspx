<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.StuLeave" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>学员请假</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <a href='<%= "PostLeave.aspx?module=" + (int)ModuleType + "&StudentID=" + Server.UrlEncode(Request.QueryString["StudentID"] ?? "") %>'>请假登记</a>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="LeaveID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:TemplateField HeaderText="编号"><ItemTemplate><a href='<%# "LeaveShow.aspx?module=" + (int)ModuleType + "&LeaveID=" + Eval("LeaveID") %>'><%# Eval("LeaveID") %></a></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="开始"><ItemTemplate><%# ClearZone(Eval("StartDate")) %></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="结束"><ItemTemplate><%# ClearZone(Eval("EndDate")) %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Remark" HeaderText="原因" />
                <asp:BoundField DataField="PostSchoolName" HeaderText="办理校区" />
                <asp:BoundField DataField="TrueName" HeaderText="录入员" />
                <asp:BoundField DataField="DateAndTime" HeaderText="登记日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:TemplateField HeaderText="编辑"><ItemTemplate><asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" OnClientClick='<%# "location.href=\"PostLeave.aspx?module=" + (int)ModuleType + "&LeaveID=" + Eval("LeaveID") + "\";return false;" %>'>编辑</asp:LinkButton></ItemTemplate></asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
