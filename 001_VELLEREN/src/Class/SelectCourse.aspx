<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Class.SelectCourse" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>待建课时包</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table class="form">
            <tr><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td>
                <th>科目</th><td><asp:DropDownList ID="ddlCourseType" runat="server" DataTextField="CourseTypeName" DataValueField="CourseTypeID" AutoPostBack="true" OnSelectedIndexChanged="ddlCourseType_SelectedIndexChanged"></asp:DropDownList>
                <asp:DropDownList ID="ddlCourse" runat="server" DataTextField="CourseName" DataValueField="CourseID"></asp:DropDownList><uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlCourse" /></td></tr>
            <tr><th>卡号</th><td><asp:TextBox ID="tbxSignInID" runat="server"></asp:TextBox></td>
                <th>学号</th><td><asp:TextBox ID="tbxStudentID" runat="server"></asp:TextBox></td></tr>
            <tr><th>姓名</th><td><asp:TextBox ID="tbxStudentName" runat="server"></asp:TextBox></td>
                <td colspan="2"><asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" /></td></tr>
        </table>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="BillItemID" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="BillID" HeaderText="单号" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="StudentID" HeaderText="学号" />
                <asp:BoundField DataField="StudentName" HeaderText="学员" />
                <asp:BoundField DataField="ProductName" HeaderText="科目" />
                <asp:BoundField DataField="UnitPrice" HeaderText="单价" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Amount" HeaderText="数量" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="UnitName" HeaderText="单位" />
                <asp:BoundField DataField="TotalPrice" HeaderText="金额" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Remark" HeaderText="备注" />
                <asp:TemplateField HeaderText="课时包"><ItemTemplate><asp:HyperLink ID="hlkState" runat="server"></asp:HyperLink></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
