<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Login" %>
<%@ Register Src="~/UserCol/ValidateCode.ascx" TagPrefix="uc" TagName="ValidateCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>用户登录</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/login.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div id="twoCode" runat="server" class="twocode"></div>
        <p class="remark"><asp:Literal ID="litRemark" runat="server"></asp:Literal></p>
        <asp:HiddenField ID="hfdLoginType" runat="server" Value="1" />
        <asp:HiddenField ID="hfdShowType" runat="server" Value="1" />
        <table class="login">
            <tr>
                <td>登录名：</td>
                <td><asp:TextBox ID="tbxUserName" runat="server" MaxLength="50"></asp:TextBox>
                    <asp:RequiredFieldValidator ID="_tbxUserName" runat="server" ControlToValidate="tbxUserName" Display="Dynamic" EnableClientScript="false"></asp:RequiredFieldValidator></td>
            </tr>
            <tr>
                <td>密　码：</td>
                <td><asp:TextBox ID="tbxPassword" runat="server" TextMode="Password" MaxLength="50"></asp:TextBox>
                    <asp:RequiredFieldValidator ID="_tbxPassword" runat="server" ControlToValidate="tbxPassword" Display="Dynamic" EnableClientScript="false"></asp:RequiredFieldValidator></td>
            </tr>
            <tr id="trValidateNum" runat="server">
                <td>验证码：</td>
                <td><uc:ValidateCode ID="ValidateCode1" runat="server" /></td>
            </tr>
            <tr>
                <td>保　存：</td>
                <td><asp:DropDownList ID="ddlSaveCookie" runat="server">
                        <asp:ListItem Value="0">不保存</asp:ListItem>
                        <asp:ListItem Value="1">保存一年</asp:ListItem>
                    </asp:DropDownList></td>
            </tr>
            <tr>
                <td></td>
                <td><asp:Button ID="btnSubmit" runat="server" Text="登 录" OnClick="btnSubmit_Click" CausesValidation="false" />
                    <asp:HyperLink ID="hlkReg" runat="server" Text="网上报名"></asp:HyperLink>
                    <asp:Button ID="lbnM" runat="server" Text="手机版" OnClick="lbnM_Click" CausesValidation="false" /></td>
            </tr>
        </table>
        <%-- 开启学员登录时（hfdShowType 为 3）两种登录都可选：登录页按 default 选登录类型 --%>
        <% if (hfdShowType.Value == "3") { %><p class="logintype"><a href="Login.aspx?default=1">员工登录</a> <a href="Login.aspx?default=2">学员登录</a></p><% } %>
        <p class="online"><%= ViewState["Online"] %></p>
        <p class="copyright"><%= ViewState["Copyright"] %><br /><%= ViewState["PoweredBy"] %></p>
    </form>
</body>
</html>
