<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.Basic" %>
<%@ Register Src="~/UserCol/Dictionary.ascx" TagPrefix="uc" TagName="Dictionary" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>完善资料</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="Form1" runat="server" enctype="multipart/form-data">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <span id="__mt_labBack" runat="server" class="back"><a href="Cover.aspx">返回</a></span>
        <asp:ValidationSummary ID="vsyMsgs" runat="server" ShowMessageBox="false" ShowSummary="true" EnableClientScript="false" />
        <table class="form">
            <tr id="tr_0" runat="server"><th>照片</th><td><div id="divFace" runat="server"><asp:Image ID="__mt_Preview" runat="server" Visible="false" Width="90px" /> <asp:LinkButton ID="lbnDelete" runat="server" Text="删除照片" OnClick="lbnDelete_Click"></asp:LinkButton> <input id="fileImage" runat="server" type="file" /> <asp:HiddenField ID="imgByteString" runat="server" /> <asp:HiddenField ID="imgUrl" runat="server" /></div></td></tr>
            <tr id="tr_1" runat="server"><th>学号</th><td><asp:TextBox ID="tbxStudentID" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_2" runat="server"><th>姓名</th><td><asp:TextBox ID="tbxStudentName" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr id="tr_7" runat="server"><th>性别</th><td><asp:RadioButtonList ID="rblSex" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">男</asp:ListItem><asp:ListItem Value="0">女</asp:ListItem></asp:RadioButtonList></td></tr>
            <tr id="tr_8" runat="server"><th>出生日期</th><td><asp:TextBox ID="tbxBirthday" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_9" runat="server"><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList> <asp:CompareValidator ID="_ddlSchool" runat="server" ControlToValidate="ddlSchool" ValueToCompare="0" Operator="NotEqual" ErrorMessage="请选择校区" Display="Dynamic" EnableClientScript="false">*</asp:CompareValidator></td></tr>
            <tr id="tr_10" runat="server"><th>密码</th><td><asp:TextBox ID="tbxPassword" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_14" runat="server"><th>手机</th><td><asp:TextBox ID="tbxPhone" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_13" runat="server"><th>电话</th><td><asp:TextBox ID="tbxTel" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_15" runat="server"><th>电话1</th><td><asp:TextBox ID="tbxTel1" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_16" runat="server"><th>电话2</th><td><asp:TextBox ID="tbxTel2" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_17" runat="server"><th>电话3</th><td><asp:TextBox ID="tbxTel3" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_18" runat="server"><th>QQ</th><td><asp:TextBox ID="tbxQQ" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_20" runat="server"><th>Email</th><td><asp:TextBox ID="tbxEmail" runat="server"></asp:TextBox></td></tr>
        </table>
        <asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate>
        <table class="form">
            <tr id="tr_4" runat="server"><th>报名类型</th><td><asp:RadioButtonList ID="rblStudentType" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" DataTextField="StuRoleName" DataValueField="StuRoleID" AutoPostBack="true" OnSelectedIndexChanged="rblStudentType_SelectedIndexChanged"></asp:RadioButtonList></td></tr>
            <tr id="tr_21" runat="server"><th>身高</th><td><asp:TextBox ID="tbxHeight" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_22" runat="server"><th>体重</th><td><asp:TextBox ID="tbxWeight" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_23" runat="server"><th>家庭住址</th><td><asp:TextBox ID="tbxHomeAddress" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_24" runat="server"><th>国家</th><td><asp:TextBox ID="tbxCountry" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_25" runat="server"><th>民族</th><td><asp:TextBox ID="tbxNation" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_26" runat="server"><th>省份</th><td><select runat="server" id="ddlProvince" name="ddlProvince"></select></td></tr>
            <tr id="tr_27" runat="server"><th>城市</th><td><select runat="server" id="ddlCity" name="ddlCity"></select></td></tr>
            <tr id="tr_28" runat="server"><th>区县</th><td><select runat="server" id="ddlArea" name="ddlArea"></select></td></tr>
            <tr id="tr_29" runat="server"><th>街道</th><td><asp:TextBox ID="tbxStreet" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_30" runat="server"><th>收货人</th><td><asp:TextBox ID="tbxConsignee" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_31" runat="server"><th>收货人电话</th><td><asp:TextBox ID="tbxConsigneePhone" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_32" runat="server"><th>邮编</th><td><asp:TextBox ID="tbxPostCode" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_33" runat="server"><th>学校</th><td><asp:TextBox ID="tbxSchool" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_34" runat="server"><th>年级</th><td><asp:DropDownList ID="ddlGrade" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem>宝宝班</asp:ListItem><asp:ListItem>幼儿小班</asp:ListItem><asp:ListItem>幼儿中班</asp:ListItem><asp:ListItem>幼儿大班</asp:ListItem><asp:ListItem>一年级</asp:ListItem><asp:ListItem>二年级</asp:ListItem><asp:ListItem>三年级</asp:ListItem><asp:ListItem>四年级</asp:ListItem><asp:ListItem>五年级</asp:ListItem><asp:ListItem>六年级</asp:ListItem><asp:ListItem>七年级</asp:ListItem><asp:ListItem>八年级</asp:ListItem><asp:ListItem>九年级</asp:ListItem><asp:ListItem>高一</asp:ListItem><asp:ListItem>高二</asp:ListItem><asp:ListItem>高三</asp:ListItem><asp:ListItem>大一</asp:ListItem><asp:ListItem>大二</asp:ListItem><asp:ListItem>大三</asp:ListItem><asp:ListItem>大四</asp:ListItem><asp:ListItem>成人</asp:ListItem></asp:DropDownList></td></tr>
            <tr id="tr_35" runat="server"><th>班级</th><td><asp:TextBox ID="tbxClass" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_36" runat="server"><th>单位</th><td><asp:TextBox ID="tbxCompany" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_37" runat="server"><th>职务</th><td><asp:TextBox ID="tbxHeadship" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_38" runat="server"><th>学历</th><td><asp:TextBox ID="tbxDiploma" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_40" runat="server"><th>父亲姓名</th><td><asp:TextBox ID="tbxFatherName" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_41" runat="server"><th>父亲电话</th><td><asp:TextBox ID="tbxFatherPhone" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_42" runat="server"><th>父亲单位</th><td><asp:TextBox ID="tbxFatherUnit" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_43" runat="server"><th>父亲职务</th><td><asp:TextBox ID="tbxFatherHeadship" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_44" runat="server"><th>母亲姓名</th><td><asp:TextBox ID="tbxMotherName" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_45" runat="server"><th>母亲电话</th><td><asp:TextBox ID="tbxMotherPhone" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_46" runat="server"><th>母亲单位</th><td><asp:TextBox ID="tbxMotherUnit" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_47" runat="server"><th>母亲职务</th><td><asp:TextBox ID="tbxMotherHeadship" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_48" runat="server"><th>身份证</th><td><asp:TextBox ID="tbxIDcard" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_49" runat="server"><th>签到卡号</th><td><asp:TextBox ID="tbxSignInID" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_50" runat="server"><th>签到短信</th><td><asp:CheckBox ID="cbxSignInSMS" runat="server" Text="签到时发短信" /></td></tr>
            <tr id="tr_52" runat="server"><th>广告媒体</th><td><asp:DropDownList ID="ddlMedia" runat="server" DataTextField="MediaName" DataValueField="MediaID"></asp:DropDownList> <asp:CompareValidator ID="_ddlMedia" runat="server" ControlToValidate="ddlMedia" ValueToCompare="0" Operator="NotEqual" ErrorMessage="请选择获知广告的方式" Display="Dynamic" EnableClientScript="false">*</asp:CompareValidator></td></tr>
            <tr id="tr_58" runat="server"><th>状态</th><td><asp:DropDownList ID="ddlLockState" runat="server"><asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="0">锁定</asp:ListItem></asp:DropDownList></td></tr>
        </table>
        </ContentTemplate></asp:UpdatePanel>
        <asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
        <asp:UpdatePanel ID="up" runat="server"><ContentTemplate><uc:Dictionary ID="Dictionary1" runat="server" /></ContentTemplate></asp:UpdatePanel>
    </form>
</body>
</html>
