<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.StuClass" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员选班</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Button ID="btnAddClass" runat="server" Text="选 班" OnClick="btnAddClass_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StuClassID" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="StuClassID" HeaderText="选班号" />
                <asp:HyperLinkField DataTextField="ClassID" DataNavigateUrlFields="ClassID" DataNavigateUrlFormatString="Class.aspx?ClassID={0}" HeaderText="班号" />
                <asp:HyperLinkField DataTextField="ClassName" DataNavigateUrlFields="StuClassID" DataNavigateUrlFormatString="StuClassShow.aspx?StuClassID={0}" HeaderText="班级" />
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="CourseProgress" HeaderText="已上" DataFormatString="{0:0.##}" />
                <asp:TemplateField HeaderText="课时库存"><ItemTemplate><%# ((decimal)Eval("Lessons") - (decimal)Eval("CourseProgress")).ToString("0.##") %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="UnitPrice" HeaderText="单价" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="DateAndTime" HeaderText="报班日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:TemplateField HeaderText="新增/续报"><ItemTemplate><%# VELLEREN.SafeConverter.Items.GetStuClassType(Eval("ContinueReg")) %></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
