<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Commodity.PostTuneOut" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>调拨登记</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>调出仓库：</td><td><asp:Label ID="labStoreroomName" runat="server"></asp:Label></td></tr>
            <tr><td>调入仓库：</td><td><asp:DropDownList ID="ddlStoreroom" runat="server" DataTextField="StoreroomName" DataValueField="StoreroomID"></asp:DropDownList></td></tr>
            <tr><td>数量：</td><td><asp:TextBox ID="tbxAmount" runat="server"></asp:TextBox></td></tr>
            <tr><td>日期：</td><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><td>备注：</td><td><asp:TextBox ID="tbxRemark" runat="server" TextMode="MultiLine"></asp:TextBox></td></tr>
            <tr><td>录入员：</td><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="TuneOutList.aspx">返回</a></span>
    </form>
</body>
</html>
