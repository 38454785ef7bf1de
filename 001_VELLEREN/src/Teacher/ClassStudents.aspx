<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Teacher.ClassStudents" %>
<%@ Register Src="~/UserCol/ReportServer.ascx" TagPrefix="uc" TagName="ReportServer" %>
<%@ Register Src="~/UserCol/ReportControl.ascx" TagPrefix="uc" TagName="ReportControl" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>班级学员</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:ReportServer ID="ReportServer1" runat="server" />
        显示：<asp:DropDownList ID="ddlOrderMode" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlOrderMode_SelectedIndexChanged">
            <asp:ListItem Value="0">在读学员</asp:ListItem><asp:ListItem Value="1">全部学员</asp:ListItem><asp:ListItem Value="2">在读（含停课）</asp:ListItem>
            <asp:ListItem Value="3">已结课、退班</asp:ListItem><asp:ListItem Value="4">未到期</asp:ListItem><asp:ListItem Value="5">已到期</asp:ListItem>
        </asp:DropDownList>
        <asp:HyperLink ID="hlkSMS" runat="server" Text="短信通知"></asp:HyperLink>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StuClassID" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="StudentID" HeaderText="学号" />
                <asp:HyperLinkField DataTextField="StudentName" DataNavigateUrlFields="StudentID,StuClassID" DataNavigateUrlFormatString="StuControlPanel.aspx?StudentID={0}&StuClassID={1}" HeaderText="学员" />
                <asp:TemplateField HeaderText="性别"><ItemTemplate><%# VELLEREN.SafeConverter.Items.GetSex(Eval("Sex")) %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="SignInID" HeaderText="卡号" />
                <asp:BoundField DataField="MobileTel" HeaderText="手机" />
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="CourseProgress" HeaderText="已上" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="ExpiryDate" HeaderText="到期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="DateAndTime" HeaderText="选班日期" DataFormatString="{0:yyyy-MM-dd}" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <uc:ReportControl ID="ReportControl1" runat="server" />
        <input id="Button1" runat="server" type="button" value="打 印" onclick="window.print();" />
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
