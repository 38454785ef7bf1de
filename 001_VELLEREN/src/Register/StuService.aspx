<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.StuService" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员其它服务</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StuServiceID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="ProductName" HeaderText="服务" />
                <asp:TemplateField HeaderText="余量"><ItemTemplate><%# Q((int)Eval("QType"), Eval("Amount"), Eval("StartDate"), Eval("EndDate")) %> <%# Eval("UnitName") %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="NextPrice" HeaderText="续费金额" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="Remark" HeaderText="备注" />
                <asp:BoundField DataField="PostSchoolName" HeaderText="报名点" />
                <asp:BoundField DataField="TrueName" HeaderText="录入员" />
                <asp:TemplateField HeaderText="使用"><ItemTemplate><a href='<%# "StuServiceSub.aspx?module=" + (int)ModuleType + "&StuServiceID=" + Eval("StuServiceID") + "&StudentID=" + Eval("StudentID") %>'>使用/退费</a></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="编辑"><ItemTemplate><asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" OnClientClick='<%# "location.href=\"PostStuService.aspx?module=" + (int)ModuleType + "&StuServiceID=" + Eval("StuServiceID") + "&StudentID=" + Eval("StudentID") + "\";return false;" %>'>编辑</asp:LinkButton></ItemTemplate></asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
