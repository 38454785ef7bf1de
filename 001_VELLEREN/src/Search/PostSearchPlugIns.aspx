<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Search.PostSearchPlugIns" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>插件</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:HiddenField ID="hfdSearchID" runat="server" />
        <table>
            <tr><td>主　题：</td><td><asp:TextBox ID="tbxSearchName" runat="server" MaxLength="100" Width="300px"></asp:TextBox>
                <asp:RequiredFieldValidator ID="_tbxSearchName" runat="server" ControlToValidate="tbxSearchName" ErrorMessage="请输入主题"></asp:RequiredFieldValidator></td></tr>
            <tr><td>插件页：</td><td><asp:DropDownList ID="ddlReportFiles" runat="server" DataTextField="FileName" DataValueField="FileName"></asp:DropDownList>（站点 PlugIns 目录下的页面）</td></tr>
            <tr><td>出现位置：</td><td><asp:CheckBoxList ID="cblSetGroup" runat="server" RepeatDirection="Horizontal">
                    <asp:ListItem Value="1">客服</asp:ListItem>
                    <asp:ListItem Value="2">老师</asp:ListItem>
                    <asp:ListItem Value="3">教务</asp:ListItem>
                    <asp:ListItem Value="4">财务</asp:ListItem>
                    <asp:ListItem Value="5">仓库</asp:ListItem>
                    <asp:ListItem Value="6">人事</asp:ListItem>
                    <asp:ListItem Value="7">行政</asp:ListItem>
                    <asp:ListItem Value="8">短信</asp:ListItem>
                    <asp:ListItem Value="9">系统</asp:ListItem>
                </asp:CheckBoxList><asp:CustomValidator ID="CustomValidator1" runat="server" ErrorMessage="请选择出现的位置。"></asp:CustomValidator></td></tr>
            <tr><td>权　限：</td><td>
                <asp:DropDownList ID="ddlAllow" runat="server">
                    <asp:ListItem Value="0">禁止以下组和用户</asp:ListItem>
                    <asp:ListItem Value="1">只允许以下组和用户</asp:ListItem>
                </asp:DropDownList>
                <table><tr>
                    <td><asp:ListBox ID="lbxSelected" runat="server" SelectionMode="Multiple" Rows="6" Width="160px"></asp:ListBox></td>
                    <td><asp:DropDownList ID="ddlGroupAndUsers" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlGroupAndUsers_SelectedIndexChanged">
                            <asp:ListItem Value="0">用户组</asp:ListItem>
                            <asp:ListItem Value="1">用户</asp:ListItem>
                        </asp:DropDownList><br />
                        <asp:Button ID="btnAdd" runat="server" Text="&lt;&lt; 加入" OnClick="btnAdd_Click" CausesValidation="false" /><br />
                        <asp:Button ID="btnClear" runat="server" Text="移出 &gt;&gt;" OnClick="btnClear_Click" CausesValidation="false" /></td>
                    <td><asp:ListBox ID="lbxGroupAndUsers" runat="server" SelectionMode="Multiple" Rows="6" Width="160px"></asp:ListBox></td>
                </tr></table>
            </td></tr>
            <tr><td>状　态：</td><td><asp:RadioButtonList ID="rblLockState" runat="server" RepeatDirection="Horizontal">
                    <asp:ListItem Value="1">启用</asp:ListItem>
                    <asp:ListItem Value="0">锁定</asp:ListItem>
                </asp:RadioButtonList></td></tr>
            <tr><td>说　明：</td><td><asp:TextBox ID="tbxRemark" runat="server" MaxLength="200" Width="300px"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnSubmit" runat="server" Text="提 交" OnClick="btnSubmit_Click" />
                <asp:Button ID="btnSave" runat="server" Text="保 存" OnClick="btnSave_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
