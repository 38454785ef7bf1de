<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.ConsultManage.PostPotential" %>
<%@ Register Src="~/UserCol/Dictionary.ascx" TagPrefix="uc" TagName="Dictionary" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>潜在学员登记</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <table class="form">
            <tr><th>姓名</th><td><asp:TextBox ID="tbxPotentialName" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr><th>性别</th><td><asp:RadioButtonList ID="rblSex" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">男</asp:ListItem><asp:ListItem Value="0">女</asp:ListItem></asp:RadioButtonList></td></tr>
            <tr><th>称呼</th><td><asp:TextBox ID="tbxAppellation" runat="server"></asp:TextBox></td></tr>
            <tr><th>出生日期</th><td><asp:TextBox ID="tbxBirthday" runat="server"></asp:TextBox></td></tr>
            <tr><th>老学员</th><td><asp:DropDownList ID="ddlOldStudent" runat="server"><asp:ListItem Value="0">否</asp:ListItem><asp:ListItem Value="1">是</asp:ListItem></asp:DropDownList> 学号：<asp:TextBox ID="tbxStudentID" runat="server"></asp:TextBox></td></tr>
            <tr><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>咨询日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><th>咨询课程</th><td><asp:DropDownList ID="ddlCourse" runat="server" DataTextField="CourseName" DataValueField="CourseID"></asp:DropDownList></td></tr>
            <tr><th>获知方式</th><td><asp:DropDownList ID="ddlMedia" runat="server" DataTextField="MediaName" DataValueField="MediaID"></asp:DropDownList></td></tr>
            <tr><th>客户状态</th><td><asp:DropDownList ID="ddlStatus" runat="server" DataTextField="StatusName" DataValueField="StatusID"></asp:DropDownList></td></tr>
            <tr><th>空闲时间</th><td><asp:TextBox ID="tbxFreeTimes" runat="server"></asp:TextBox></td></tr>
            <tr><th>上课时间</th><td><asp:TextBox ID="tbxTimeRule" runat="server"></asp:TextBox></td></tr>
            <tr><th>电话</th><td><asp:TextBox ID="tbxTel" runat="server"></asp:TextBox></td></tr>
            <tr><th>手机</th><td><asp:TextBox ID="tbxPhone" runat="server"></asp:TextBox></td></tr>
            <tr><th>电话1</th><td><asp:TextBox ID="tbxTel1" runat="server"></asp:TextBox></td></tr>
            <tr><th>电话2</th><td><asp:TextBox ID="tbxTel2" runat="server"></asp:TextBox></td></tr>
            <tr><th>电话3</th><td><asp:TextBox ID="tbxTel3" runat="server"></asp:TextBox></td></tr>
            <tr><th>QQ</th><td><asp:TextBox ID="tbxQQ" runat="server"></asp:TextBox></td></tr>
            <tr><th>微信</th><td><asp:TextBox ID="tbxWeiXin" runat="server"></asp:TextBox></td></tr>
            <tr><th>Email</th><td><asp:TextBox ID="tbxEmail" runat="server"></asp:TextBox></td></tr>
            <tr><th>家庭住址</th><td><asp:TextBox ID="tbxHomeAddress" runat="server"></asp:TextBox></td></tr>
            <tr><th>邮编</th><td><asp:TextBox ID="tbxPostCode" runat="server"></asp:TextBox></td></tr>
            <tr><th>学校</th><td><asp:TextBox ID="tbxSchool" runat="server"></asp:TextBox></td></tr>
            <tr><th>年级</th><td><asp:DropDownList ID="ddlGrade" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem>宝宝班</asp:ListItem><asp:ListItem>幼儿小班</asp:ListItem><asp:ListItem>幼儿中班</asp:ListItem><asp:ListItem>幼儿大班</asp:ListItem><asp:ListItem>一年级</asp:ListItem><asp:ListItem>二年级</asp:ListItem><asp:ListItem>三年级</asp:ListItem><asp:ListItem>四年级</asp:ListItem><asp:ListItem>五年级</asp:ListItem><asp:ListItem>六年级</asp:ListItem><asp:ListItem>七年级</asp:ListItem><asp:ListItem>八年级</asp:ListItem><asp:ListItem>九年级</asp:ListItem><asp:ListItem>高一</asp:ListItem><asp:ListItem>高二</asp:ListItem><asp:ListItem>高三</asp:ListItem><asp:ListItem>大一</asp:ListItem><asp:ListItem>大二</asp:ListItem><asp:ListItem>大三</asp:ListItem><asp:ListItem>大四</asp:ListItem><asp:ListItem>成人</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>班级</th><td><asp:TextBox ID="tbxClass" runat="server"></asp:TextBox></td></tr>
            <tr id="c1" runat="server"><th><asp:Label ID="labCustom1" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom1" runat="server"></asp:TextBox></td></tr>
            <tr id="c2" runat="server"><th><asp:Label ID="labCustom2" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom2" runat="server"></asp:TextBox></td></tr>
            <tr id="c3" runat="server"><th><asp:Label ID="labCustom3" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom3" runat="server"></asp:TextBox></td></tr>
            <tr id="c4" runat="server"><th><asp:Label ID="labCustom4" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom4" runat="server"></asp:TextBox></td></tr>
            <tr id="c5" runat="server"><th><asp:Label ID="labCustom5" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom5" runat="server"></asp:TextBox></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server" TextMode="MultiLine"></asp:TextBox></td></tr>
            <tr><th>下次回访</th><td><asp:TextBox ID="tbxNextReplyDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>采集人</th><td><asp:DropDownList ID="ddlGather" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <asp:TextBox ID="tbxGatherers" runat="server"></asp:TextBox></td></tr>
            <tr><th>顾问</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:UpdatePanel ID="up" runat="server"><ContentTemplate>
            <asp:Button ID="btnDetect" runat="server" Text="查 重" OnClick="btnDetect_Click" />
            <asp:Label ID="labDetectMsg" runat="server"></asp:Label>
            <asp:ListBox ID="lbxVMsg" runat="server"></asp:ListBox>
            <asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" Enabled="false" />
            <uc:Dictionary ID="Dictionary1" runat="server" />
        </ContentTemplate></asp:UpdatePanel>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
