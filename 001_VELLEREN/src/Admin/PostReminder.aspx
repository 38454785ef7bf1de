<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.PostReminder" %>
<%@ Register Src="~/UserCol/CodeBox.ascx" TagPrefix="uc" TagName="CodeBox" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>系统提醒</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table class="form">
            <tr><th>标题</th><td><asp:TextBox ID="tbxTitle" runat="server" Width="300px"></asp:TextBox> <asp:RequiredFieldValidator ID="_tbxTitle" runat="server" ControlToValidate="tbxTitle" ErrorMessage="请输入标题" Display="Dynamic" EnableClientScript="false">*</asp:RequiredFieldValidator></td></tr>
            <tr><th>提示信息</th><td><asp:TextBox ID="tbxMessage" runat="server" Width="300px"></asp:TextBox> <asp:RequiredFieldValidator ID="_tbxMessage" runat="server" ControlToValidate="tbxMessage" ErrorMessage="请输入提示信息" Display="Dynamic" EnableClientScript="false">*</asp:RequiredFieldValidator></td></tr>
            <tr><th>计数查询</th><td><uc:CodeBox ID="tbxCountSql" runat="server" /> <asp:Button ID="btnDefaultSet" runat="server" Text="恢复默认" OnClick="btnRestoreDef_Click" CausesValidation="false" /></td></tr>
            <tr><th>内容查询</th><td><uc:CodeBox ID="tbxContentSql" runat="server" /></td></tr>
            <tr><th>链接地址</th><td><asp:TextBox ID="tbxNavigateUrl" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr><th>打开位置</th><td><asp:TextBox ID="tbxTarget" runat="server"></asp:TextBox></td></tr>
            <tr><th>适用于</th><td>
                <asp:DropDownList ID="ddlAllow" runat="server"><asp:ListItem Value="1">允许以下用户</asp:ListItem><asp:ListItem Value="0">禁止以下用户</asp:ListItem></asp:DropDownList>
                <table><tr>
                    <td><asp:ListBox ID="lbxSelected" runat="server" SelectionMode="Multiple" Rows="8" Width="160px"></asp:ListBox></td>
                    <td><asp:DropDownList ID="ddlGroupAndUsers" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlGroupAndUsers_SelectedIndexChanged" CausesValidation="false"><asp:ListItem Value="0">用户组</asp:ListItem><asp:ListItem Value="1">用户</asp:ListItem></asp:DropDownList><br />
                        <asp:Button ID="btnAdd" runat="server" Text="&lt; 加入" OnClick="btnAdd_Click" CausesValidation="false" /><br />
                        <asp:Button ID="btnClear" runat="server" Text="移出 &gt;" OnClick="btnClear_Click" CausesValidation="false" /></td>
                    <td><asp:ListBox ID="lbxGroupAndUsers" runat="server" SelectionMode="Multiple" Rows="8" Width="160px"></asp:ListBox></td>
                </tr></table>
            </td></tr>
            <tr><th>状态</th><td><asp:RadioButtonList ID="rblLockState" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">启用</asp:ListItem><asp:ListItem Value="0">禁用</asp:ListItem></asp:RadioButtonList></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server" TextMode="MultiLine" Rows="3" Width="300px"></asp:TextBox></td></tr>
        </table>
        <asp:Button ID="btnSubmit" runat="server" Text="提 交" OnClick="btnSubmit_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
