<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.SMS.SendToUser" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>发送消息给员工</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="FormPost" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
        <table>
            <tr><td>员工：</td><td><asp:CheckBox ID="cbxAll" runat="server" Text="全选" AutoPostBack="true" OnCheckedChanged="cbxAll_CheckedChanged" />
                <asp:CheckBoxList ID="cblUsers" runat="server" DataTextField="TrueName" DataValueField="UserID" RepeatColumns="3"></asp:CheckBoxList></td></tr>
            <tr><td>其它号码：</td><td><asp:TextBox ID="tbxTargetNos" runat="server" TextMode="MultiLine" Rows="3"></asp:TextBox></td></tr>
            <tr><td>通道：</td><td><asp:DropDownList ID="ddlGangway" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlGangway_SelectedIndexChanged">
                    <asp:ListItem Value="1">短信与软件</asp:ListItem>
                    <asp:ListItem Value="2">短信</asp:ListItem>
                    <asp:ListItem Value="3">软件</asp:ListItem>
                </asp:DropDownList></td></tr>
            <tr><td>短信模板：</td><td><asp:DropDownList ID="ddlSmsTemplate" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSmsTemplate_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><td>内容：</td><td><asp:TextBox ID="tbxContent" runat="server" TextMode="MultiLine" Rows="5"></asp:TextBox></td></tr>
            <tr id="trUserLevel" runat="server"><td>类别：</td><td><asp:DropDownList ID="ddlUserLevel" runat="server">
                    <asp:ListItem Value="0">请选择</asp:ListItem>
                    <asp:ListItem Value="1">通知</asp:ListItem>
                    <asp:ListItem Value="2">广告</asp:ListItem>
                </asp:DropDownList>
                <asp:CompareValidator ID="_ddlUserLevel" runat="server" ControlToValidate="ddlUserLevel" Operator="NotEqual" ValueToCompare="0" ErrorMessage="请选择类别！"></asp:CompareValidator></td></tr>
            <tr><td>发送时间：</td><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnGoto" runat="server" Text="发 送" OnClick="btnGoto_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
