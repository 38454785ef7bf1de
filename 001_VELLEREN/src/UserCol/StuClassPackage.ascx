<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.StuClassPackage" %>
<ul class="stuclasspackage" style="display:inline;padding:0;list-style:none"><asp:Literal ID="litText" runat="server"></asp:Literal></ul>
