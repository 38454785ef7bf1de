<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Cert" %>
<%@ Register Src="~/UserCol/ValidateCode.ascx" TagPrefix="uc" TagName="ValidateCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>安装凭证</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Wizard ID="Wizard1" runat="server" OnNextButtonClick="Wizard1_NextButtonClick" OnFinishButtonClick="Wizard1_FinishButtonClick"
            StartNextButtonText="下一步" FinishPreviousButtonText="上一步" FinishCompleteButtonText="安装">
            <WizardSteps>
                <asp:WizardStep ID="stepPwd" runat="server" Title="凭证密码" StepType="Start">
                    <p>凭证密码：<asp:TextBox ID="tbxPwd" runat="server" TextMode="Password"></asp:TextBox></p>
                    <p>验证码：<uc:ValidateCode ID="ValidateCode1" runat="server" /></p>
                </asp:WizardStep>
                <asp:WizardStep ID="stepAllow" runat="server" Title="凭证权限" StepType="Finish">
                    <p><asp:DropDownList ID="ddlAllow" runat="server">
                            <asp:ListItem Value="1">允许以下用户组或用户</asp:ListItem>
                            <asp:ListItem Value="0">禁止以下用户组或用户</asp:ListItem>
                        </asp:DropDownList>
                        <asp:DropDownList ID="ddlGroupAndUsers" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlGroupAndUsers_SelectedIndexChanged">
                            <asp:ListItem Value="0">用户组</asp:ListItem>
                            <asp:ListItem Value="1">用户</asp:ListItem>
                        </asp:DropDownList></p>
                    <table><tr>
                        <td><asp:ListBox ID="lbxGroupAndUsers" runat="server" SelectionMode="Multiple" Rows="10" Width="160px"></asp:ListBox></td>
                        <td><asp:Button ID="btnAdd" runat="server" Text="添加 &gt;&gt;" OnClick="btnAdd_Click" /><br />
                            <asp:Button ID="btnClear" runat="server" Text="清空" OnClick="btnClear_Click" /></td>
                        <td><asp:ListBox ID="lbxSelected" runat="server" SelectionMode="Multiple" Rows="10" Width="160px"></asp:ListBox></td>
                    </tr></table>
                </asp:WizardStep>
            </WizardSteps>
        </asp:Wizard>
        <asp:Label ID="labMsg" runat="server" ForeColor="Red"></asp:Label>
    </form>
</body>
</html>
