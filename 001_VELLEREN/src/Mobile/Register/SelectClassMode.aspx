<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Register.SelectClassMode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>选班方式</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table id="tabPost" runat="server" class="form">
            <tr><td><span id="lab00" runat="server" class="lab_button"><asp:LinkButton ID="lbn00" runat="server" Text="选择已选班级（老学员续费）" OnClick="lbn00_Click"></asp:LinkButton></span></td></tr>
            <tr><td><span id="lab01" runat="server" class="lab_button"><asp:LinkButton ID="lbn01" runat="server" Text="选择新班级" OnClick="lbn01_Click"></asp:LinkButton></span></td></tr>
            <tr><td><span id="lab02" runat="server" class="lab_button"><asp:LinkButton ID="lbn02" runat="server" Text="一对一开班" OnClick="lbn02_Click"></asp:LinkButton></span></td></tr>
        </table>
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
