<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.ReportControl" %>
<asp:Repeater ID="repReports" runat="server">
    <ItemTemplate><a href="#" onclick="<%# PrintScript(Eval("ReportID")) %>"><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("ReportName"))) %></a> </ItemTemplate>
</asp:Repeater>
