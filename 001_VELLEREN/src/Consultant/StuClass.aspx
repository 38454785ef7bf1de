<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Consultant.StuClass" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员选班</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StuClassID" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:HyperLinkField DataTextField="StuClassID" DataNavigateUrlFields="StuClassID" DataNavigateUrlFormatString="StuClassShow.aspx?StuClassID={0}" HeaderText="选班号" />
                <asp:BoundField DataField="ClassID" HeaderText="班号" />
                <asp:BoundField DataField="ClassName" HeaderText="班级" />
                <asp:BoundField DataField="CourseName" HeaderText="课程" />
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="CourseProgress" HeaderText="已上" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="DateAndTime" HeaderText="报班日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:TemplateField HeaderText="状态"><ItemTemplate><%# VELLEREN.SafeConverter.Items.GetScState(Eval("ScStateID")) %></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
