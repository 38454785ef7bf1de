<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Class.TodayLessons" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>今日课程</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        <asp:TextBox ID="tbxStartDate" runat="server"></asp:TextBox>
        <asp:Button ID="btnPost" runat="server" Text="查 询" OnClick="btnPost_Click" />
        <asp:RadioButtonList ID="rblTruancy" runat="server" RepeatLayout="Flow" RepeatDirection="Horizontal"></asp:RadioButtonList>
        <asp:Button ID="btnExc" runat="server" Text="执 行" OnClick="btnExc_Click" />
        <asp:GridView ID="GridView1" runat="server" OnRowDataBound="GridView1_RowDataBound"></asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
