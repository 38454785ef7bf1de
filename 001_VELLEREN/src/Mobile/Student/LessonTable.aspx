<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.LessonTable" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>课程表</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <div id="face" runat="server"></div>
        <asp:Label ID="labName" runat="server"></asp:Label> <asp:Label ID="labSchoolName" runat="server"></asp:Label>
        <span id="__mt_labBack" runat="server" class="back"><a href="index.aspx">返回</a></span>
        <p><asp:Label ID="labMonth" runat="server"></asp:Label> <asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></p>
        <p><asp:Button ID="btnUp" runat="server" Text="上月" OnClick="btnUp_Click" /><asp:HyperLink ID="hlkUp" runat="server" Text="上月"></asp:HyperLink>
            <asp:Button ID="btnShow" runat="server" Text="本月" OnClick="btnShow_Click" /><asp:HyperLink ID="hlkShow" runat="server" Text="本月"></asp:HyperLink>
            <asp:Button ID="btnDown" runat="server" Text="下月" OnClick="btnDown_Click" /><asp:HyperLink ID="hlkDown" runat="server" Text="下月"></asp:HyperLink></p>
        <asp:Literal ID="litContent" runat="server"></asp:Literal>
    </form>
</body>
</html>
