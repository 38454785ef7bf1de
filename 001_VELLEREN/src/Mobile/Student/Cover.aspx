<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.Cover" %>
<%@ Register TagPrefix="ms" Namespace="VELLEREN.Moblie.User_Col" Assembly="VELLEREN" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>首页</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <ms:col_Slide ID="col_Slide1" runat="server" />
        <div id="face" runat="server"></div>
        <asp:Label ID="labSchoolName" runat="server"></asp:Label>
        <div id="div_attends" runat="server" class="block">上课记录</div>
        <div id="div_addclass" runat="server" class="block">选班</div>
        <asp:DataList ID="dalAnns" runat="server">
            <ItemTemplate>
                <a href='AnnShow.aspx?AnnID=<%# Eval("AnnID") %>'><%# Eval("Subject") %></a> <%# Eval("DateAndTime", "{0:yyyy-MM-dd}") %>
            </ItemTemplate>
        </asp:DataList>
    </form>
</body>
</html>
