<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Consultant.StudentList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>我的正式学员</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <div class="search">
            校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
            卡号：<asp:TextBox ID="tbxSignInID" runat="server" Width="80px"></asp:TextBox>
            学号：<asp:TextBox ID="tbxStudentID" runat="server" Width="80px"></asp:TextBox>
            姓名：<asp:TextBox ID="tbxStudentName" runat="server" Width="80px"></asp:TextBox>
            电话：<asp:TextBox ID="tbxTel" runat="server" Width="90px"></asp:TextBox>
            年龄：<asp:DropDownList ID="ddlAgeStart" runat="server"><asp:ListItem Value="-1"></asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>6</asp:ListItem><asp:ListItem>9</asp:ListItem><asp:ListItem>12</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>18</asp:ListItem></asp:DropDownList>
            至 <asp:DropDownList ID="ddlAgeEnd" runat="server"><asp:ListItem Value="-1"></asp:ListItem><asp:ListItem>6</asp:ListItem><asp:ListItem>9</asp:ListItem><asp:ListItem>12</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>18</asp:ListItem><asp:ListItem>60</asp:ListItem></asp:DropDownList>
            学校：<asp:TextBox ID="tbxSchool" runat="server" Width="80px"></asp:TextBox>
            年级：<asp:DropDownList ID="ddlGrade" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem>宝宝班</asp:ListItem><asp:ListItem>幼儿小班</asp:ListItem><asp:ListItem>幼儿中班</asp:ListItem><asp:ListItem>幼儿大班</asp:ListItem><asp:ListItem>一年级</asp:ListItem><asp:ListItem>二年级</asp:ListItem><asp:ListItem>三年级</asp:ListItem><asp:ListItem>四年级</asp:ListItem><asp:ListItem>五年级</asp:ListItem><asp:ListItem>六年级</asp:ListItem><asp:ListItem>七年级</asp:ListItem><asp:ListItem>八年级</asp:ListItem><asp:ListItem>九年级</asp:ListItem><asp:ListItem>高一</asp:ListItem><asp:ListItem>高二</asp:ListItem><asp:ListItem>高三</asp:ListItem><asp:ListItem>大一</asp:ListItem><asp:ListItem>大二</asp:ListItem><asp:ListItem>大三</asp:ListItem><asp:ListItem>大四</asp:ListItem><asp:ListItem>成人</asp:ListItem></asp:DropDownList>
            班级：<asp:TextBox ID="tbxClass" runat="server" Width="60px"></asp:TextBox>
            获知方式：<asp:DropDownList ID="ddlMedia" runat="server" DataTextField="MediaName" DataValueField="MediaID"></asp:DropDownList>
            <asp:Button ID="btnSelect" runat="server" Text="查 询" OnClick="btnSelect_Click" />
        </div>
        <div class="tools">
            <asp:HyperLink ID="hlkSMS" runat="server" NavigateUrl="~/SMS/SendHighToStudent.aspx">发短信</asp:HyperLink>
            <asp:HyperLink ID="hlkWX" runat="server" NavigateUrl="~/Register/StudentList.aspx?wx=1">已绑定微信的学员</asp:HyperLink>
        </div>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StudentID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="StudentID" HeaderText="学号" />
                <asp:HyperLinkField DataTextField="StudentName" DataNavigateUrlFields="StudentID" DataNavigateUrlFormatString="StudentShow.aspx?StudentID={0}" HeaderText="姓名" />
                <asp:BoundField DataField="Phone" HeaderText="手机" />
                <asp:BoundField DataField="SchoolName" HeaderText="校区" />
                <asp:BoundField DataField="School" HeaderText="学校" />
                <asp:BoundField DataField="Grade" HeaderText="年级" />
                <asp:BoundField DataField="DateAndTime" HeaderText="报名日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:HyperLinkField Text="选班" DataNavigateUrlFields="StudentID" DataNavigateUrlFormatString="StuClass.aspx?StudentID={0}" HeaderText="选班" />
                <asp:HyperLinkField Text="咨询" DataNavigateUrlFields="StudentID" DataNavigateUrlFormatString="StuPotentials.aspx?StudentID={0}" HeaderText="咨询" />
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
