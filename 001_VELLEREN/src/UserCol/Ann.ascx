<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.Ann" %>
<div id="divAnn" runat="server" class="ann"><asp:Literal ID="litText" runat="server"></asp:Literal></div>
