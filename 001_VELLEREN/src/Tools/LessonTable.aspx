<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Tools.LessonTable" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>课程日历</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div class="block">
            <asp:Button ID="btnUp" runat="server" Text="&lt;" OnClick="btnUp_Click" />
            <asp:Label ID="labMonth" runat="server"></asp:Label>
            <asp:Button ID="btnDown" runat="server" Text="&gt;" OnClick="btnDown_Click" />
            <asp:Button ID="btnShow" runat="server" Text="今天" OnClick="btnShow_Click" />
            <asp:TextBox ID="tbxDateAndTime" runat="server" style="display: none;"></asp:TextBox>
        </div>
        <asp:Literal ID="litContent" runat="server"></asp:Literal>
    </form>
</body>
</html>
