<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Login" %>
<%@ Register Src="~/UserCol/ValidateCode.ascx" TagPrefix="uc" TagName="ValidateCode" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>用户登录</title>
</head>
<body>
    <form id="form1" runat="server">
        <%-- 登录类型：1 员工，其它为学员；学员页未登录时转来带 default=2（autoStudentInfo），如电脑登录页按 default 选登录类型 --%>
        <asp:HiddenField ID="hfdLoginType" runat="server" Value='<%# string.IsNullOrEmpty(Request.QueryString["default"]) ? "1" : Request.QueryString["default"] %>' />
        <table>
            <tr><td>登录名：</td><td><asp:TextBox ID="tbxUserName" runat="server" MaxLength="50"></asp:TextBox></td></tr>
            <tr><td>密　码：</td><td><asp:TextBox ID="tbxPassword" runat="server" TextMode="Password" MaxLength="50"></asp:TextBox></td></tr>
            <tr id="validateNum" runat="server"><td>验证码：</td><td><uc:ValidateCode ID="ValidateCode1" runat="server" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnPost" runat="server" Text="登 录" OnClick="btnPost_Click" CausesValidation="false" />
                <asp:HyperLink ID="hlkReg" runat="server" Text="网上报名"></asp:HyperLink>
                <asp:Button ID="lbnPC" runat="server" Text="电脑版" OnClick="lbnPC_Click" CausesValidation="false" /></td></tr>
        </table>
        <p><%= ViewState["Online"] %><%= ViewState["Copyright"] %><br /><%= ViewState["PoweredBy"] %></p>
    </form>
</body>
</html>
