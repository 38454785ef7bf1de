<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.PostStudent" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<%@ Register Src="~/UserCol/FingerCode.ascx" TagPrefix="uc" TagName="FingerCode" %>
<%@ Register Src="~/UserCol/Dictionary.ascx" TagPrefix="uc" TagName="Dictionary" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员报名</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server" enctype="multipart/form-data">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <uc:Ann ID="Ann1" runat="server" />
        <asp:ValidationSummary ID="vsyMsgs" runat="server" ShowMessageBox="false" ShowSummary="true" EnableClientScript="false" />
        <table class="form">
            <tr id="tr_4" runat="server"><th>报名类型</th><td><asp:RadioButtonList ID="rblStudentType" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" DataTextField="StuRoleName" DataValueField="StuRoleID" AutoPostBack="true" OnSelectedIndexChanged="rblStudentType_SelectedIndexChanged"></asp:RadioButtonList> <asp:Literal ID="litStuRole" runat="server"></asp:Literal></td></tr>
            <tr id="tr_0" runat="server"><th>照片</th><td><asp:Image ID="__mt_Preview" runat="server" Visible="false" Width="90px" /> <asp:LinkButton ID="lbnDelete" runat="server" Text="删除照片" OnClick="lbnDelete_Click"></asp:LinkButton> <input id="fileImage" runat="server" type="file" /> <asp:HiddenField ID="imgByteString" runat="server" /> <asp:HiddenField ID="imgUrl" runat="server" /></td></tr>
            <tr id="tr_1" runat="server"><th>学号</th><td><asp:TextBox ID="tbxStudentID" runat="server"></asp:TextBox> <asp:CheckBox ID="cbxAutoID" runat="server" Text="自动编号" Checked="true" AutoPostBack="true" OnCheckedChanged="cbxAutoID_CheckedChanged" /></td></tr>
            <tr id="tr_2" runat="server"><th>姓名</th><td><asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate><asp:TextBox ID="tbxStudentName" runat="server" MaxLength="50" AutoPostBack="true" OnTextChanged="tbxStudentName_TextChanged"></asp:TextBox> <asp:HyperLink ID="hlkNameShow" runat="server" Visible="false" Target="_blank"></asp:HyperLink> <asp:RequiredFieldValidator ID="__StudentName" runat="server" ControlToValidate="tbxStudentName" ErrorMessage="请输入姓名" Display="Dynamic" EnableClientScript="false">*</asp:RequiredFieldValidator></ContentTemplate></asp:UpdatePanel></td></tr>
            <tr id="tr_3" runat="server"><th>拼音简码</th><td><asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate><asp:TextBox ID="tbxPYSimple" runat="server"></asp:TextBox></ContentTemplate></asp:UpdatePanel></td></tr>
            <tr id="tr_5" runat="server"><th>别名</th><td><asp:TextBox ID="tbxByname" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_6" runat="server"><th>称呼</th><td><asp:TextBox ID="tbxAppellation" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_7" runat="server"><th>性别</th><td><asp:RadioButtonList ID="rblSex" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">男</asp:ListItem><asp:ListItem Value="0">女</asp:ListItem></asp:RadioButtonList></td></tr>
            <tr id="tr_8" runat="server"><th>出生日期</th><td><asp:TextBox ID="tbxBirthday" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_9" runat="server"><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList> <asp:CompareValidator ID="_ddlSchool" runat="server" ControlToValidate="ddlSchool" ValueToCompare="0" Operator="NotEqual" ErrorMessage="请选择校区" Display="Dynamic" EnableClientScript="false">*</asp:CompareValidator></td></tr>
            <tr id="tr_10" runat="server"><th>密码</th><td><asp:TextBox ID="tbxPassword" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_11" runat="server"><th>积分</th><td><asp:TextBox ID="tbxPoints" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_12" runat="server"><th>报名日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox> <asp:RequiredFieldValidator ID="_tbxDateAndTime" runat="server" ControlToValidate="tbxDateAndTime" ErrorMessage="请输入日期" Display="Dynamic" EnableClientScript="false">*</asp:RequiredFieldValidator></td></tr>
            <tr id="tr_13" runat="server"><th>电话</th><td><asp:TextBox ID="tbxTel" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_14" runat="server"><th>手机</th><td><asp:TextBox ID="tbxPhone" runat="server"></asp:TextBox> <asp:RequiredFieldValidator ID="__tbxPhone" runat="server" ControlToValidate="tbxPhone" ErrorMessage="请输入手机" Display="Dynamic" Enabled="false" EnableClientScript="false">*</asp:RequiredFieldValidator></td></tr>
            <tr id="tr_15" runat="server"><th>电话1</th><td><asp:TextBox ID="tbxTel1" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_16" runat="server"><th>电话2</th><td><asp:TextBox ID="tbxTel2" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_17" runat="server"><th>电话3</th><td><asp:TextBox ID="tbxTel3" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_18" runat="server"><th>QQ</th><td><asp:TextBox ID="tbxQQ" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_19" runat="server"><th>微信</th><td><asp:TextBox ID="tbxWeiXin" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_20" runat="server"><th>Email</th><td><asp:TextBox ID="tbxEmail" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_21" runat="server"><th>身高</th><td><asp:TextBox ID="tbxHeight" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_22" runat="server"><th>体重</th><td><asp:TextBox ID="tbxWeight" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_23" runat="server"><th>家庭住址</th><td><asp:TextBox ID="tbxHomeAddress" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_24" runat="server"><th>国家</th><td><asp:TextBox ID="tbxCountry" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_25" runat="server"><th>民族</th><td><asp:TextBox ID="tbxNation" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_26" runat="server"><th>省份</th><td><select id="ddlProvince" name="ddlProvince"></select></td></tr>
            <tr id="tr_27" runat="server"><th>城市</th><td><select id="ddlCity" name="ddlCity"></select></td></tr>
            <tr id="tr_28" runat="server"><th>区县</th><td><select id="ddlArea" name="ddlArea"></select></td></tr>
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
            <tr id="tr_39" runat="server"><th>VIP到期</th><td><asp:TextBox ID="tbxVIPLastDate" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_40" runat="server"><th>父亲姓名</th><td><asp:TextBox ID="tbxFatherName" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_41" runat="server"><th>父亲电话</th><td><asp:TextBox ID="tbxFatherPhone" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_42" runat="server"><th>父亲单位</th><td><asp:TextBox ID="tbxFatherUnit" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_43" runat="server"><th>父亲职务</th><td><asp:TextBox ID="tbxFatherHeadship" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_44" runat="server"><th>母亲姓名</th><td><asp:TextBox ID="tbxMotherName" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_45" runat="server"><th>母亲电话</th><td><asp:TextBox ID="tbxMotherPhone" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_46" runat="server"><th>母亲单位</th><td><asp:TextBox ID="tbxMotherUnit" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_47" runat="server"><th>母亲职务</th><td><asp:TextBox ID="tbxMotherHeadship" runat="server"></asp:TextBox></td></tr>
            <tr id="c1" runat="server"><th><asp:Label ID="labCustom1" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom1" runat="server"></asp:TextBox></td></tr>
            <tr id="c2" runat="server"><th><asp:Label ID="labCustom2" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom2" runat="server"></asp:TextBox></td></tr>
            <tr id="c3" runat="server"><th><asp:Label ID="labCustom3" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom3" runat="server"></asp:TextBox></td></tr>
            <tr id="c4" runat="server"><th><asp:Label ID="labCustom4" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom4" runat="server"></asp:TextBox></td></tr>
            <tr id="c5" runat="server"><th><asp:Label ID="labCustom5" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom5" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_48" runat="server"><th>身份证</th><td><asp:TextBox ID="tbxIDcard" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_49" runat="server"><th>签到卡号</th><td><asp:TextBox ID="tbxSignInID" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_50" runat="server"><th>签到短信</th><td><asp:CheckBox ID="cbxSignInSMS" runat="server" Text="签到时发短信" /></td></tr>
            <tr id="tr_51" runat="server"><th>课程顾问</th><td><asp:DropDownList ID="ddlConsultant" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <asp:CompareValidator ID="_ddlConsultant" runat="server" ControlToValidate="ddlConsultant" ValueToCompare="0" Operator="NotEqual" ErrorMessage="请选择课程顾问" Display="Dynamic" Enabled="false" EnableClientScript="false">*</asp:CompareValidator> <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlConsultant" /></td></tr>
            <tr id="tr_52" runat="server"><th>广告媒体</th><td><asp:DropDownList ID="ddlMedia" runat="server" DataTextField="MediaName" DataValueField="MediaID"></asp:DropDownList> <asp:Literal ID="litMedia" runat="server"></asp:Literal> <asp:CompareValidator ID="_ddlMedia" runat="server" ControlToValidate="ddlMedia" ValueToCompare="0" Operator="NotEqual" ErrorMessage="请选择获知广告的方式" Display="Dynamic" EnableClientScript="false">*</asp:CompareValidator></td></tr>
            <tr id="tr_53" runat="server"><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server" TextMode="MultiLine" Rows="3" Columns="40"></asp:TextBox></td></tr>
            <tr id="tr_54" runat="server"><th>下次回访</th><td><asp:TextBox ID="tbxNextReplyDate" runat="server"></asp:TextBox></td></tr>
            <tr id="tr_55" runat="server"><th>指纹状态</th><td><asp:DropDownList ID="ddlFingerState" runat="server"><asp:ListItem Value="0">未录入</asp:ListItem><asp:ListItem Value="1">已录入</asp:ListItem></asp:DropDownList></td></tr>
            <tr id="tr_56" runat="server"><th>指纹</th><td><uc:FingerCode ID="tbxFingerCode" runat="server" /></td></tr>
            <tr id="tr_57" runat="server"><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <asp:CompareValidator ID="_ddlUser" runat="server" ControlToValidate="ddlUser" ValueToCompare="0" Operator="NotEqual" ErrorMessage="请选择录入员" Display="Dynamic" EnableClientScript="false">*</asp:CompareValidator></td></tr>
            <tr id="tr_58" runat="server"><th>状态</th><td><asp:DropDownList ID="ddlLockState" runat="server"><asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="0">锁定</asp:ListItem></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
        <asp:UpdatePanel ID="up" runat="server"><ContentTemplate><uc:Dictionary ID="Dictionary1" runat="server" /></ContentTemplate></asp:UpdatePanel>
    </form>
</body>
</html>
