<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.StudentList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员列表</title>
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
        <ul><li id="liAll"><asp:HyperLink ID="hlkWX" runat="server" NavigateUrl="StudentList.aspx?wx=1" Text="已绑定微信的学员"></asp:HyperLink></li></ul>
        排序：<asp:DropDownList ID="ddlOrderMode" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlOrderMode_SelectedIndexChanged">
            <asp:ListItem Value="0">报名日期</asp:ListItem>
            <asp:ListItem Value="3">学号</asp:ListItem>
        </asp:DropDownList>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StudentID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="StudentID" HeaderText="学号" />
                <asp:TemplateField HeaderText="姓名"><ItemTemplate><a href='StudentShow.aspx?StudentID=<%# Eval("StudentID") %>&amp;module=<%# (int)ModuleType %>'><%# Eval("StudentName") %></a></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Phone" HeaderText="手机" />
                <asp:BoundField DataField="Tel" HeaderText="电话" />
                <asp:BoundField DataField="SchoolName" HeaderText="校区" />
                <asp:BoundField DataField="LastClassName" HeaderText="最近报班" />
                <asp:BoundField DataField="DateAndTime" HeaderText="报名日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="TrueName" HeaderText="录入员" />
                <asp:TemplateField HeaderText="通知">
                    <ItemTemplate><span id="spanBox" runat="server"><%# Eval("SignInSMS").ToString() == "1" ? "短信" : "" %></span></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="编辑">
                    <ItemTemplate><asp:LinkButton ID="btnEdit" runat="server" CommandName="Edit" Text="编辑" PostBackUrl='<%# "PostStudent.aspx?StudentID=" + Eval("StudentID") + "&module=" + (int)ModuleType %>'></asp:LinkButton></ItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
