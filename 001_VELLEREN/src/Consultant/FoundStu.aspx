<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Consultant.FoundStu" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>查找学员</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        姓名：<asp:TextBox ID="tbxStudentName" runat="server"></asp:TextBox>
        电话：<asp:TextBox ID="tbxTel" runat="server"></asp:TextBox>
        <asp:Button ID="btnSelect" runat="server" Text="查 找" OnClick="btnSelect_Click" />
        <h3><asp:Label ID="labTitle" runat="server" Text="潜在学员" Visible="false"></asp:Label></h3>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="PotentialID" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="PotentialID" HeaderText="编号" />
                <asp:BoundField DataField="PotentialName" HeaderText="姓名" />
                <asp:BoundField DataField="CourseName" HeaderText="意向课程" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <h3><asp:Label ID="labTitle2" runat="server" Text="在读学员" Visible="false"></asp:Label></h3>
        <asp:GridView ID="GridView2" runat="server" AutoGenerateColumns="False">
            <Columns>
                <asp:BoundField DataField="StudentID" HeaderText="学号" />
                <asp:BoundField DataField="StudentName" HeaderText="姓名" />
                <asp:BoundField DataField="Phone" HeaderText="手机" />
                <asp:BoundField DataField="SchoolName" HeaderText="校区" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
