<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.StudentList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员-财务</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        卡号：<asp:TextBox ID="tbxSignInID" runat="server" Width="80px"></asp:TextBox>
        学号：<asp:TextBox ID="tbxStudentID" runat="server" Width="80px"></asp:TextBox>
        姓名：<asp:TextBox ID="tbxStudentName" runat="server" Width="80px"></asp:TextBox>
        电话：<asp:TextBox ID="tbxTel" runat="server" Width="90px"></asp:TextBox>
        录入员：<asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList>
        课程顾问：<asp:DropDownList ID="ddlConsultant" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList>
        <asp:Button ID="btnSelect" runat="server" Text="查 询" OnClick="btnSelect_Click" />
        <asp:HyperLink ID="hlkWX" runat="server" Text="微信通知"></asp:HyperLink> <asp:HyperLink ID="hlkSMS" runat="server" Text="短信通知"></asp:HyperLink>
        排序：<asp:DropDownList ID="ddlOrderMode" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlOrderMode_SelectedIndexChanged">
            <asp:ListItem Value="0">报名日期</asp:ListItem>
            <asp:ListItem Value="3">学号</asp:ListItem>
        </asp:DropDownList>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StudentID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="StudentID" HeaderText="学号" />
                <asp:HyperLinkField DataTextField="StudentName" DataNavigateUrlFields="StudentID" DataNavigateUrlFormatString="StuControlPanel.aspx?StudentID={0}" HeaderText="姓名" />
                <asp:BoundField DataField="Phone" HeaderText="手机" />
                <asp:BoundField DataField="SchoolName" HeaderText="校区" />
                <asp:BoundField DataField="AvailableMoney" HeaderText="钱包余额" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="ConsumedMoney" HeaderText="累计消费" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="DateAndTime" HeaderText="报名日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:TemplateField HeaderText="通知">
                    <ItemTemplate><span id="spanBox" runat="server"><%# Eval("SignInSMS").ToString() == "1" ? "短信" : "" %></span></ItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
