<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.Remark" %>
<span id="nar" runat="server"></span><span id="nar2" runat="server"></span><asp:Literal ID="litText" runat="server"></asp:Literal>
