<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Consultant.StuPotentials" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员的咨询记录</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <input id="btnAdd" runat="server" type="button" value="登记咨询" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="PotentialID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="PotentialID" HeaderText="编号" />
                <asp:BoundField DataField="PotentialName" HeaderText="姓名" />
                <asp:BoundField DataField="CourseName" HeaderText="咨询课程" />
                <asp:BoundField DataField="StatusName" HeaderText="状态" />
                <asp:BoundField DataField="DateAndTime" HeaderText="登记日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="TrueName" HeaderText="顾问" />
                <asp:TemplateField HeaderText="编辑"><ItemTemplate><asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" Text="编辑" PostBackUrl='<%# "PostPotential.aspx?PotentialID=" + Eval("PotentialID") %>'></asp:LinkButton></ItemTemplate></asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
