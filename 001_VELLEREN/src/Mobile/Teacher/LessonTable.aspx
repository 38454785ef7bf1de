<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Teacher.LessonTable" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>我的课表</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <asp:Button ID="btnUp" runat="server" Text="上月" OnClick="btnUp_Click" />
        <b><asp:Label ID="labMonth" runat="server"></asp:Label></b>
        <asp:Button ID="btnDown" runat="server" Text="下月" OnClick="btnDown_Click" />
        <asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox>
        <asp:Button ID="btnShow" runat="server" Text="本月" OnClick="btnShow_Click" />
        <asp:Literal ID="litContent" runat="server"></asp:Literal>
    </form>
</body>
</html>
