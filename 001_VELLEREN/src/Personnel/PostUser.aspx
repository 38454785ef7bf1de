<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Personnel.PostUser" %>
<%@ Register Src="~/UserCol/FingerCode.ascx" TagPrefix="uc" TagName="FingerCode" %>
<%@ Register Src="~/UserCol/Dictionary.ascx" TagPrefix="uc" TagName="Dictionary" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>员工</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server" enctype="multipart/form-data">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <table class="form">
            <tr><th>姓名</th><td><asp:TextBox ID="tbxTrueName" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr><th>性别</th><td><asp:RadioButtonList ID="rblSex" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">男</asp:ListItem><asp:ListItem Value="0">女</asp:ListItem></asp:RadioButtonList></td></tr>
            <tr><th>照片</th><td><asp:Image ID="__mt_Preview" runat="server" Visible="false" Width="90px" /> <asp:LinkButton ID="lbnDelete" runat="server" Text="删除照片" OnClick="lbnDelete_Click"></asp:LinkButton> <input id="fileImage" runat="server" type="file" /> <asp:HiddenField ID="imgByteString" runat="server" /> <asp:HiddenField ID="imgUrl" runat="server" /></td></tr>
            <tr><th>出生日期</th><td><asp:TextBox ID="tbxBirthday" runat="server"></asp:TextBox></td></tr>
            <tr><th>兼职</th><td><asp:RadioButtonList ID="rblPluralist" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
            <tr><th>授课</th><td><asp:RadioButtonList ID="rblIsTeacher" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
            <tr><th>任聘日期</th><td><asp:TextBox ID="tbxComeDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>合同到期</th><td><asp:TextBox ID="tbxContractDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>离职日期</th><td><asp:TextBox ID="tbxOutDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>专业</th><td><asp:TextBox ID="tbxCourse" runat="server"></asp:TextBox></td></tr>
            <tr><th>毕业学校</th><td><asp:TextBox ID="tbxFinishSchool" runat="server"></asp:TextBox></td></tr>
            <tr><th>学历</th><td><asp:TextBox ID="tbxDiploma" runat="server"></asp:TextBox></td></tr>
            <tr><th>简历</th><td><asp:TextBox ID="tbxResume" runat="server" TextMode="MultiLine" Rows="4" Width="400px"></asp:TextBox></td></tr>
            <tr><th>电话</th><td><asp:TextBox ID="tbxTel" runat="server"></asp:TextBox></td></tr>
            <tr><th>手机</th><td><asp:TextBox ID="tbxPhone" runat="server"></asp:TextBox></td></tr>
            <tr><th>电子邮件</th><td><asp:TextBox ID="tbxUserEmail" runat="server"></asp:TextBox></td></tr>
            <tr><th>家庭住址</th><td><asp:TextBox ID="tbxHomeAddress" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr><th>邮编</th><td><asp:TextBox ID="tbxPostCode" runat="server"></asp:TextBox></td></tr>
            <tr><th>职务</th><td><asp:TextBox ID="tbxHeadship" runat="server"></asp:TextBox></td></tr>
            <tr><th>身份证</th><td><asp:TextBox ID="tbxIDcard" runat="server"></asp:TextBox></td></tr>
            <tr><th>卡号</th><td><asp:TextBox ID="tbxSignInID" runat="server"></asp:TextBox></td></tr>
            <tr><th>基本工资</th><td><asp:TextBox ID="tbxBasePay" runat="server"></asp:TextBox></td></tr>
            <tr><th>课时费</th><td><asp:TextBox ID="tbxHourFee" runat="server"></asp:TextBox></td></tr>
            <tr><th>直播</th><td><asp:TextBox ID="tbxLiveBroadcast" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr id="c1" runat="server" visible="false"><th><asp:Label ID="labCustom1" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom1" runat="server"></asp:TextBox></td></tr>
            <tr id="c2" runat="server" visible="false"><th><asp:Label ID="labCustom2" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom2" runat="server"></asp:TextBox></td></tr>
            <tr id="c3" runat="server" visible="false"><th><asp:Label ID="labCustom3" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom3" runat="server"></asp:TextBox></td></tr>
            <tr id="c4" runat="server" visible="false"><th><asp:Label ID="labCustom4" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom4" runat="server"></asp:TextBox></td></tr>
            <tr id="c5" runat="server" visible="false"><th><asp:Label ID="labCustom5" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxCustom5" runat="server"></asp:TextBox></td></tr>
            <tr><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr id="trGroup" runat="server"><th>隶属组</th><td>
                <table><tr>
                    <td><asp:ListBox ID="lbxSelected" runat="server" SelectionMode="Multiple" Rows="6" Width="160px"></asp:ListBox></td>
                    <td><asp:DropDownList ID="ddlSchool0" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList><br />
                        <asp:Button ID="btnAddUser" runat="server" Text="&lt; 加入" Width="80px" OnClick="btnAddUser_Click" /><br />
                        <asp:Button ID="btnRemoveUser" runat="server" Text="移出 &gt;" Width="80px" OnClick="btnRemoveUser_Click" /></td>
                    <td><asp:ListBox ID="lbxUserGroups" runat="server" SelectionMode="Multiple" Rows="6" Width="160px"></asp:ListBox></td>
                </tr></table>
            </td></tr>
            <tr><th>指纹状态</th><td><asp:DropDownList ID="ddlFingerState" runat="server"><asp:ListItem Value="0">未录入</asp:ListItem><asp:ListItem Value="1">已录入</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>指纹</th><td><uc:FingerCode ID="tbxFingerCode" runat="server" /></td></tr>
            <tr><th>网站提取</th><td><asp:RadioButtonList ID="rblLockWeb" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="0">是</asp:ListItem><asp:ListItem Value="1">否</asp:ListItem></asp:RadioButtonList></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
        <asp:UpdatePanel ID="up" runat="server"><ContentTemplate><uc:Dictionary ID="Dictionary1" runat="server" /></ContentTemplate></asp:UpdatePanel>
    </form>
</body>
</html>
