<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.Leave" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>学员请假</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        卡号：<asp:TextBox ID="tbxSignInID" runat="server" Width="80px"></asp:TextBox>
        学号：<asp:TextBox ID="tbxStudentID" runat="server" Width="80px"></asp:TextBox>
        姓名：<asp:TextBox ID="tbxStudentName" runat="server" Width="80px"></asp:TextBox>
        <asp:Button ID="btnSelect" runat="server" Text="查 询" OnClick="btnSelect_Click" />
        <a href="PostLeave.aspx?module=<%= (int)ModuleType %>">请假登记</a>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="LeaveID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="StudentID" HeaderText="学号" />
                <asp:TemplateField HeaderText="姓名"><ItemTemplate><a href='<%# "LeaveShow.aspx?module=" + (int)ModuleType + "&LeaveID=" + Eval("LeaveID") %>'><%# Server.HtmlEncode(Convert.ToString(Eval("StudentName"))) %></a></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="StartDate" HeaderText="开始" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="EndDate" HeaderText="结束" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="Remark" HeaderText="原因" />
                <asp:BoundField DataField="PostSchoolName" HeaderText="办理校区" />
                <asp:BoundField DataField="TrueName" HeaderText="录入员" />
                <asp:TemplateField HeaderText="编辑"><ItemTemplate><asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" OnClientClick='<%# "location.href=\"PostLeave.aspx?module=" + (int)ModuleType + "&LeaveID=" + Eval("LeaveID") + "\";return false;" %>'>编辑</asp:LinkButton></ItemTemplate></asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
