<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.User_Col.col_Header" %>
<div class="header"><asp:Literal ID="litModules" runat="server" EnableViewState="false"></asp:Literal></div>
