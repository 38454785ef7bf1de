<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.CodeBox" %>
<div id="div_HtmlBox" runat="server">
    <iframe id="HtmlEdit" runat="server" frameborder="0" style="width:100%;height:100%"></iframe>
    <asp:TextBox ID="tbxHtmlEdit" runat="server" TextMode="MultiLine" Width="100%" Height="100%"></asp:TextBox>
</div>
<input type="hidden" id="hidContent" runat="server" />
<input type="hidden" id="__valretec_SCROLLPOSITIONY" runat="server" />
