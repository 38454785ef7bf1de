<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Affairs.Analysis" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>教务提醒</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <div class="block">待排课班级：<asp:HyperLink ID="hlkNum0" runat="server"></asp:HyperLink></div>
        <div class="block">课时将尽的学员：<asp:HyperLink ID="hlkNum1" runat="server"></asp:HyperLink></div>
    </form>
</body>
</html>
