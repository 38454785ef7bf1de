<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Consultant.PublicPotentials" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<%@ Register Src="~/UserCol/Progress.ascx" TagPrefix="uc" TagName="Progress" %>
<%@ Register Src="~/UserCol/Dictionary.ascx" TagPrefix="uc" TagName="Dictionary" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>公共资源</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <div class="search">
            校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
            课程：<asp:DropDownList ID="ddlCourse" runat="server" DataTextField="CourseName" DataValueField="CourseID"></asp:DropDownList>
            姓名：<asp:TextBox ID="tbxPotentialName" runat="server"></asp:TextBox>
            电话：<asp:TextBox ID="tbxTel" runat="server"></asp:TextBox>
            QQ：<asp:TextBox ID="tbxQQ" runat="server"></asp:TextBox>
            日期：<asp:TextBox ID="tbxStartDate" runat="server"></asp:TextBox> 至 <asp:TextBox ID="tbxEndDate" runat="server"></asp:TextBox>
            年龄：<asp:DropDownList ID="ddlAgeStart" runat="server"><asp:ListItem Value="-1"></asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>6</asp:ListItem><asp:ListItem>9</asp:ListItem><asp:ListItem>12</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>18</asp:ListItem></asp:DropDownList>
            至 <asp:DropDownList ID="ddlAgeEnd" runat="server"><asp:ListItem Value="-1"></asp:ListItem><asp:ListItem>6</asp:ListItem><asp:ListItem>9</asp:ListItem><asp:ListItem>12</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>18</asp:ListItem><asp:ListItem>60</asp:ListItem></asp:DropDownList>
            学校：<asp:TextBox ID="tbxSchool" runat="server"></asp:TextBox>
            年级：<asp:DropDownList ID="ddlGrade" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem>宝宝班</asp:ListItem><asp:ListItem>幼儿小班</asp:ListItem><asp:ListItem>幼儿中班</asp:ListItem><asp:ListItem>幼儿大班</asp:ListItem><asp:ListItem>一年级</asp:ListItem><asp:ListItem>二年级</asp:ListItem><asp:ListItem>三年级</asp:ListItem><asp:ListItem>四年级</asp:ListItem><asp:ListItem>五年级</asp:ListItem><asp:ListItem>六年级</asp:ListItem><asp:ListItem>七年级</asp:ListItem><asp:ListItem>八年级</asp:ListItem><asp:ListItem>九年级</asp:ListItem><asp:ListItem>高一</asp:ListItem><asp:ListItem>高二</asp:ListItem><asp:ListItem>高三</asp:ListItem><asp:ListItem>大一</asp:ListItem><asp:ListItem>大二</asp:ListItem><asp:ListItem>大三</asp:ListItem><asp:ListItem>大四</asp:ListItem><asp:ListItem>成人</asp:ListItem></asp:DropDownList>
            班级：<asp:TextBox ID="tbxClass" runat="server"></asp:TextBox>
            获知方式：<asp:DropDownList ID="ddlMedia" runat="server" DataTextField="MediaName" DataValueField="MediaID"></asp:DropDownList>
            采集人：<asp:DropDownList ID="ddlGather" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode2" runat="server" UsersControlID="ddlGather" />
            状态：<asp:ListBox ID="ddlStatus" runat="server" SelectionMode="Multiple" Rows="3" DataTextField="StatusName" DataValueField="StatusID"></asp:ListBox>
            回访：<asp:DropDownList ID="ddlNextReplyDate" runat="server"><asp:ListItem Value="0">全部</asp:ListItem><asp:ListItem Value="1">今天应回访</asp:ListItem><asp:ListItem Value="3">三天内应回访</asp:ListItem><asp:ListItem Value="7">七天内应回访</asp:ListItem></asp:DropDownList>
            顾问：<asp:DropDownList ID="ddlConsult" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlConsult" />
            <asp:Button ID="btnSelect" runat="server" Text="查 询" OnClick="btnSelect_Click" />
        </div>
        <div class="tools">
            排序：<asp:DropDownList ID="ddlOrderMode" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlOrderMode_SelectedIndexChanged"><asp:ListItem Value="0">登记日期</asp:ListItem><asp:ListItem Value="1">最后回访</asp:ListItem><asp:ListItem Value="2">下次回访</asp:ListItem><asp:ListItem Value="3">编号</asp:ListItem></asp:DropDownList>
            <asp:Button ID="btnMy" runat="server" Text="我的资源" OnClick="btnMy_Click" />
            <uc:Progress ID="Progress1" runat="server" />
        </div>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="PotentialID" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound" OnRowCommand="GridView1_RowCommand">
            <Columns>
                <asp:BoundField DataField="PotentialID" HeaderText="编号" />
                <asp:TemplateField HeaderText="姓名"><ItemTemplate><a href="javascript:void(0)" onclick='<%# GetUrl(Eval("PotentialID"), false) %>'><%# Eval("PotentialName") %></a></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="CourseName" HeaderText="课程" />
                <asp:BoundField DataField="StatusName" HeaderText="状态" />
                <asp:BoundField DataField="TrueName" HeaderText="原顾问" />
                <asp:BoundField DataField="DateAndTime" HeaderText="咨询日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="ReCount" HeaderText="回访次数" />
                <asp:BoundField DataField="LastPostContent" HeaderText="最后回访" />
                <asp:TemplateField HeaderText="占有"><ItemTemplate><asp:LinkButton ID="btnPrivate" runat="server" CommandName="private" CommandArgument='<%# Eval("PotentialID") %>'>占有</asp:LinkButton></ItemTemplate></asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <asp:UpdatePanel ID="up" runat="server"><ContentTemplate>
            <uc:Dictionary ID="Dictionary1" runat="server" />
        </ContentTemplate></asp:UpdatePanel>
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
