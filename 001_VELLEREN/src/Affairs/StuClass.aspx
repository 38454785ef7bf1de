<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Affairs.StuClass" %>
<%@ Register Src="~/UserCol/ReportServer.ascx" TagPrefix="uc" TagName="ReportServer" %>
<%@ Register Src="~/UserCol/ReportControl.ascx" TagPrefix="uc" TagName="ReportControl" %>
<%@ Register Src="~/UserCol/Menu.ascx" TagPrefix="uc" TagName="Menu" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员选班-教务</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:ReportServer ID="ReportServer1" runat="server" />
        <uc:Menu ID="Menu1" runat="server" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StuClassID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:HyperLinkField DataTextField="StuClassID" DataNavigateUrlFields="StuClassID" DataNavigateUrlFormatString="StuClassShow.aspx?StuClassID={0}" HeaderText="选班号" />
                <asp:BoundField DataField="ClassID" HeaderText="班号" />
                <asp:BoundField DataField="ClassName" HeaderText="班级" />
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="CourseProgress" HeaderText="已上" DataFormatString="{0:0.##}" />
                <asp:TemplateField HeaderText="课时库存"><ItemTemplate><%# ((decimal)Eval("Lessons") - (decimal)Eval("CourseProgress")).ToString("0.##") %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="UnitPrice" HeaderText="单价" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="DateAndTime" HeaderText="报班日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:TemplateField HeaderText="状态"><ItemTemplate><%# VELLEREN.SafeConverter.Items.GetScState(Eval("ScStateID")) %></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="异动"><ItemTemplate><a href="#" onclick='<%# "return __mt_Menu_Menu1(this, " + Eval("StuClassID") + ", " + Eval("StudentID") + ");" %>'>异动</a></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="编辑">
                    <ItemTemplate><div id="divEdit" runat="server" class="lab_button_sub"><asp:HyperLink ID="hlkEdit" runat="server" Text="编辑" NavigateUrl='<%# "../Register/PostStuClass.aspx?module=1&StudentID=" + Eval("StudentID") + "&StuClassID=" + Eval("StuClassID") + "&ClassID=" + Eval("ClassID") %>'></asp:HyperLink></div></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="删除">
                    <ItemTemplate><div id="divDelete" runat="server" class="lab_button_sub"><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton></div></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <uc:ReportControl ID="ReportControl1" runat="server" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
