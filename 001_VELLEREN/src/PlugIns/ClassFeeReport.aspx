<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.PlugIns.ClassFeeReport" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>老师课时费</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div>
            校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
            老师：<asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList>
            <asp:DropDownList ID="ddlNian" runat="server"></asp:DropDownList>
            <asp:DropDownList ID="ddlKC" runat="server" Visible="false"></asp:DropDownList>
            上课日期：<asp:TextBox ID="tbxStartDate" runat="server" Width="90"></asp:TextBox>
            至 <asp:TextBox ID="tbxEndDate" runat="server" Width="90"></asp:TextBox>
            <asp:Button ID="btnCX" runat="server" Text="查 询" OnClick="btnCX_Click" />
            <asp:Button ID="btnExport" runat="server" Text="导 出" OnClick="btnExport1_Click" />
        </div>
        <asp:GridView ID="gdvData" runat="server" AutoGenerateColumns="false" AllowSorting="true" EmptyDataText="没有数据"></asp:GridView>
        合计课时费：<asp:Label ID="labHJ" runat="server"></asp:Label>
    </form>
</body>
</html>
