<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.WalletSurplus" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>钱包余额学员</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        学员：<asp:TextBox ID="tbxStudentID" runat="server"></asp:TextBox>
        <asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StudentID" OnRowDataBound="GridView1_RowDataBound" OnDataBinding="GridView1_DataBinding">
            <Columns>
                <asp:BoundField DataField="StudentID" HeaderText="学号" />
                <asp:HyperLinkField DataTextField="StudentName" DataNavigateUrlFields="StudentID" DataNavigateUrlFormatString="StuControlPanel.aspx?StudentID={0}" HeaderText="姓名" />
                <asp:BoundField DataField="Phone" HeaderText="手机" />
                <asp:BoundField DataField="Tel" HeaderText="电话" />
                <asp:BoundField DataField="SchoolName" HeaderText="校区" />
                <asp:BoundField DataField="AvailableMoney" HeaderText="余额" DataFormatString="{0:0.00}" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
