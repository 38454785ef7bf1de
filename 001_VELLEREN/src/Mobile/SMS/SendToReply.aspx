<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.SMS.SendToReply" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>回复短信</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="FormPost" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
        <table>
            <tr><td>收信人：</td><td><asp:Label ID="labClientName" runat="server"></asp:Label> <asp:Label ID="labMobile" runat="server"></asp:Label></td></tr>
            <tr><td>短信模板：</td><td><asp:DropDownList ID="ddlSmsTemplate" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSmsTemplate_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><td>内容：</td><td><asp:TextBox ID="tbxContent" runat="server" TextMode="MultiLine" Rows="5"></asp:TextBox></td></tr>
            <tr><td>类别：</td><td><asp:DropDownList ID="ddlUserLevel" runat="server">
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
