<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.Menu" %>
<asp:Literal ID="litMenu" runat="server"></asp:Literal>
