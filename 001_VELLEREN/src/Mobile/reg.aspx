<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.reg" %>
<%@ Register Src="~/UserCol/Dictionary.ascx" TagPrefix="uc" TagName="Dictionary" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>网上报名</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server" enctype="multipart/form-data">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:ValidationSummary ID="vsyMsgs" runat="server" ShowMessageBox="false" ShowSummary="true" EnableClientScript="false" />
        <table class="form">
            <tr><th>照片</th><td><asp:Image ID="__mt_Preview" runat="server" Visible="false" Width="90px" /> <input id="fileImage" runat="server" type="file" /> <asp:HiddenField ID="imgByteString" runat="server" /> <asp:HiddenField ID="imgUrl" runat="server" /></td></tr>
            <tr id="tr_4" runat="server"><th>报名类型</th><td><asp:RadioButtonList ID="rblStudentType" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" DataTextField="StuRoleName" DataValueField="StuRoleID" AutoPostBack="true" OnSelectedIndexChanged="rblStudentType_SelectedIndexChanged"></asp:RadioButtonList></td></tr>
            <tr id="tr_2" runat="server"><th>姓名</th><td><asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate><asp:TextBox ID="tbxStudentName" runat="server" MaxLength="50"></asp:TextBox> <asp:HyperLink ID="hlkNameShow" runat="server" Visible="false" Target="_blank"></asp:HyperLink> <asp:RequiredFieldValidator ID="__StudentName" runat="server" ControlToValidate="tbxStudentName" ErrorMessage="请输入姓名" Display="Dynamic" EnableClientScript="false">*</asp:RequiredFieldValidator></ContentTemplate></asp:UpdatePanel></td></tr>
            <tr id="tr_7" runat="server"><th>性别</th><td><asp:RadioButtonList ID="rblSex" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">男</asp:ListItem><asp:ListItem Value="0">女</asp:ListItem></asp:RadioButtonList></td></tr>
            <tr id="tr_8" runat="server"><th>出生日期</th><td><asp:TextBox ID="tbxBirthday" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_9" runat="server"><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList> <asp:CompareValidator ID="_ddlSchool" runat="server" ControlToValidate="ddlSchool" ValueToCompare="0" Operator="NotEqual" ErrorMessage="请选择校区" Display="Dynamic" EnableClientScript="false">*</asp:CompareValidator></td></tr>
            <tr id="tr_14" runat="server"><th>手机</th><td><asp:TextBox ID="tbxPhone" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_18" runat="server"><th>QQ</th><td><asp:TextBox ID="tbxQQ" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_20" runat="server"><th>Email</th><td><asp:TextBox ID="tbxEmail" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_33" runat="server"><th>学校</th><td><asp:TextBox ID="tbxSchool" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_34" runat="server"><th>年级</th><td><asp:DropDownList ID="ddlGrade" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem>宝宝班</asp:ListItem><asp:ListItem>幼儿小班</asp:ListItem><asp:ListItem>幼儿中班</asp:ListItem><asp:ListItem>幼儿大班</asp:ListItem><asp:ListItem>一年级</asp:ListItem><asp:ListItem>二年级</asp:ListItem><asp:ListItem>三年级</asp:ListItem><asp:ListItem>四年级</asp:ListItem><asp:ListItem>五年级</asp:ListItem><asp:ListItem>六年级</asp:ListItem><asp:ListItem>七年级</asp:ListItem><asp:ListItem>八年级</asp:ListItem><asp:ListItem>九年级</asp:ListItem><asp:ListItem>高一</asp:ListItem><asp:ListItem>高二</asp:ListItem><asp:ListItem>高三</asp:ListItem><asp:ListItem>大一</asp:ListItem><asp:ListItem>大二</asp:ListItem><asp:ListItem>大三</asp:ListItem><asp:ListItem>大四</asp:ListItem><asp:ListItem>成人</asp:ListItem></asp:DropDownList></td></tr>
            <tr id="tr_35" runat="server"><th>班级</th><td><asp:TextBox ID="tbxClass" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_48" runat="server"><th>身份证</th><td><asp:TextBox ID="tbxIDcard" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_52" runat="server"><th>广告媒体</th><td><asp:DropDownList ID="ddlMedia" runat="server" DataTextField="MediaName" DataValueField="MediaID"></asp:DropDownList> <asp:CompareValidator ID="_ddlMedia" runat="server" ControlToValidate="ddlMedia" ValueToCompare="0" Operator="NotEqual" ErrorMessage="请选择获知广告的方式" Display="Dynamic" EnableClientScript="false">*</asp:CompareValidator></td></tr>
            <tr id="tr_53" runat="server"><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server" TextMode="MultiLine" Rows="3" Columns="40"></asp:TextBox></td></tr>
            <tr id="tr_58" runat="server"><th>状态</th><td><asp:DropDownList ID="ddlLockState" runat="server"><asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="0">锁定</asp:ListItem></asp:DropDownList></td></tr>
        </table>
        <div><asp:CheckBox ID="cbxXY" runat="server" Text="我已阅读并同意" /> <asp:HyperLink ID="hlkService" runat="server" Text="服务条款"></asp:HyperLink></div>
        <asp:Button ID="btnPost" runat="server" Text="报 名" OnClick="btnPost_Click" />
        <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="up" runat="server"><ContentTemplate><uc:Dictionary ID="Dictionary1" runat="server" /></ContentTemplate></asp:UpdatePanel>
    </form>
</body>
</html>
