<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.sendmsg2" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>发微信消息</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Repeater ID="repStudents" runat="server">
            <ItemTemplate><span class="lab_button"><%# Eval("StudentName") %></span></ItemTemplate>
        </asp:Repeater>
        <table class="form">
            <tr><th>消息类型</th><td><asp:DropDownList ID="rblMsgType" runat="server"></asp:DropDownList></td></tr>
            <tr><th><asp:Label ID="labName1" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxKeyword1Coder" runat="server"></asp:TextBox></td></tr>
            <tr><th><asp:Label ID="labName2" runat="server"></asp:Label></th><td><asp:TextBox ID="tbxKeyword2Coder" runat="server"></asp:TextBox></td></tr>
        </table>
        <div id="divKeyword3" runat="server"><asp:Label ID="labName3" runat="server"></asp:Label> <asp:TextBox ID="tbxKeyword3Coder" runat="server"></asp:TextBox></div>
        <div id="divKeyword4" runat="server"><asp:Label ID="labName4" runat="server"></asp:Label> <asp:TextBox ID="tbxKeyword4Coder" runat="server"></asp:TextBox></div>
        <div id="divKeyword5" runat="server"><asp:Label ID="labName5" runat="server"></asp:Label> <asp:TextBox ID="tbxKeyword5Coder" runat="server"></asp:TextBox></div>
        <table class="form">
            <tr><th></th><td><asp:CheckBox ID="cbxSMS" runat="server" Text="同时发短信" /></td></tr>
            <tr><th>图文</th><td><asp:DropDownList ID="ddlArticle" runat="server"></asp:DropDownList></td></tr>
            <tr><th>内容</th><td><asp:TextBox ID="tbxArticleContent" runat="server" TextMode="MultiLine" Rows="4"></asp:TextBox></td></tr>
        </table>
        <asp:HiddenField ID="hfdArticleType" runat="server" />
        <asp:HiddenField ID="hfdArticleImages" runat="server" />
        <asp:HiddenField ID="hfdBase64" runat="server" />
        <asp:HiddenField ID="hfdVoiceID" runat="server" />
        <asp:Button ID="btnPost" runat="server" Text="发 送" OnClick="btnPost_Click" />
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
