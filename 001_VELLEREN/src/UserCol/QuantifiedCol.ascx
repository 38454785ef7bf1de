<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.QuantifiedCol" %>
<%@ Register Src="~/UserCol/Progress.ascx" TagPrefix="uc" TagName="Progress" %>
<%@ Register TagPrefix="uc" Namespace="VELLEREN.UserCol" Assembly="VELLEREN" %>
<table class="quantified">
    <tr id="trCurrent" runat="server"><td>当前：</td><td><asp:Label ID="colMaxLessons" runat="server"></asp:Label> <asp:Label ID="colValidDate" runat="server"></asp:Label></td></tr>
    <tr id="trProgress" runat="server"><td>进度：</td><td><uc:Progress ID="colProgress" runat="server" /></td></tr>
    <tr id="trLessons" runat="server"><td>课时：</td><td><uc:LessonList ID="colLessons" runat="server"></uc:LessonList><asp:Literal ID="litUnit" runat="server"></asp:Literal></td></tr>
    <tr id="trExpiryDate" runat="server"><td>到期：</td><td><asp:TextBox ID="colExpiryDate" runat="server" Width="100px"></asp:TextBox></td></tr>
    <tr id="trSync" runat="server"><td></td><td><asp:CheckBox ID="colSyncClassLessons" runat="server" Text="同步班级课时" /> <asp:CheckBox ID="colSyncClassTime" runat="server" Text="同步班级时间" /></td></tr>
</table>
