<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Consultant.PublicPotentials" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<%@ Register Src="~/UserCol/Progress.ascx" TagPrefix="uc" TagName="Progress" %>
<%@ Register Src="~/UserCol/Dictionary.ascx" TagPrefix="uc" TagName="Dictionary" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>公共资源</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <uc:col_Header ID="col_Header1" runat="server" />
        排序：<asp:DropDownList ID="ddlOrderMode" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlOrderMode_SelectedIndexChanged"><asp:ListItem Value="0">登记日期</asp:ListItem><asp:ListItem Value="1">最后回访</asp:ListItem><asp:ListItem Value="2">下次回访</asp:ListItem><asp:ListItem Value="3">编号</asp:ListItem></asp:DropDownList>
        <asp:Button ID="btnPrivate" runat="server" Text="我的资源" OnClick="btnPrivate_Click" />
        <uc:Progress ID="Progress1" runat="server" />
        <table class="form">
            <tr><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>课程</th><td><asp:DropDownList ID="ddlCourse" runat="server" DataTextField="CourseName" DataValueField="CourseID"></asp:DropDownList></td></tr>
            <tr><th>姓名</th><td><asp:TextBox ID="tbxPotentialName" runat="server"></asp:TextBox></td></tr>
            <tr><th>电话</th><td><asp:TextBox ID="tbxTel" runat="server"></asp:TextBox></td></tr>
            <tr><th>QQ</th><td><asp:TextBox ID="tbxQQ" runat="server"></asp:TextBox></td></tr>
            <tr><th>咨询日期</th><td><asp:TextBox ID="tbxStartDate" runat="server"></asp:TextBox> 至 <asp:TextBox ID="tbxEndDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>年龄</th><td><asp:DropDownList ID="ddlAgeStart" runat="server"><asp:ListItem Value="-1"></asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>6</asp:ListItem><asp:ListItem>9</asp:ListItem><asp:ListItem>12</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>18</asp:ListItem></asp:DropDownList>
                至 <asp:DropDownList ID="ddlAgeEnd" runat="server"><asp:ListItem Value="-1"></asp:ListItem><asp:ListItem>6</asp:ListItem><asp:ListItem>9</asp:ListItem><asp:ListItem>12</asp:ListItem><asp:ListItem>15</asp:ListItem><asp:ListItem>18</asp:ListItem><asp:ListItem>60</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>学校</th><td><asp:TextBox ID="tbxSchool" runat="server"></asp:TextBox></td></tr>
            <tr><th>年级</th><td><asp:DropDownList ID="ddlGrade" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem>宝宝班</asp:ListItem><asp:ListItem>幼儿小班</asp:ListItem><asp:ListItem>幼儿中班</asp:ListItem><asp:ListItem>幼儿大班</asp:ListItem><asp:ListItem>一年级</asp:ListItem><asp:ListItem>二年级</asp:ListItem><asp:ListItem>三年级</asp:ListItem><asp:ListItem>四年级</asp:ListItem><asp:ListItem>五年级</asp:ListItem><asp:ListItem>六年级</asp:ListItem><asp:ListItem>七年级</asp:ListItem><asp:ListItem>八年级</asp:ListItem><asp:ListItem>九年级</asp:ListItem><asp:ListItem>高一</asp:ListItem><asp:ListItem>高二</asp:ListItem><asp:ListItem>高三</asp:ListItem><asp:ListItem>大一</asp:ListItem><asp:ListItem>大二</asp:ListItem><asp:ListItem>大三</asp:ListItem><asp:ListItem>大四</asp:ListItem><asp:ListItem>成人</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>班级</th><td><asp:TextBox ID="tbxClass" runat="server"></asp:TextBox></td></tr>
            <tr><th>回访</th><td><asp:DropDownList ID="ddlNextReplyDate" runat="server"><asp:ListItem Value="0">全部</asp:ListItem><asp:ListItem Value="1">今天应回访</asp:ListItem><asp:ListItem Value="3">三天内应回访</asp:ListItem><asp:ListItem Value="7">七天内应回访</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>状态</th><td><asp:CheckBoxList ID="ddlStatus" runat="server" RepeatLayout="Flow" RepeatDirection="Horizontal" DataTextField="StatusName" DataValueField="StatusID"></asp:CheckBoxList></td></tr>
            <tr><th>顾问</th><td><asp:DropDownList ID="ddlConsult" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlConsult" /></td></tr>
        </table>
        <asp:Button ID="btnSelect" runat="server" Text="查 询" OnClick="btnSelect_Click" />
        <asp:Repeater ID="repBlock" runat="server" OnItemDataBound="repBlock_ItemDataBound" OnItemCommand="repBlock_ItemCommand">
            <ItemTemplate>
                <div class="block">
                    <b><%# Eval("PotentialID") %> <%# Eval("PotentialName") %></b> <%# Eval("Phone") %> <%# Eval("CourseName") %> <%# Eval("StatusName") %> <%# Eval("DateAndTime", "{0:yyyy-MM-dd}") %>
                    <asp:LinkButton ID="lbnPrivate" runat="server" CommandName="private" CommandArgument='<%# Eval("PotentialID") %>' Text="领取"></asp:LinkButton>
                    <asp:HyperLink ID="hlkEdit" runat="server" Text="编辑" NavigateUrl='<%# "PostPotential.aspx?PotentialID=" + Eval("PotentialID") %>'></asp:HyperLink>
                    <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("PotentialID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <asp:UpdatePanel ID="up" runat="server"><ContentTemplate>
            <uc:Dictionary ID="Dictionary1" runat="server" />
        </ContentTemplate></asp:UpdatePanel>
    </form>
</body>
</html>
