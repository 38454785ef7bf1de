<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.Dictionary" %>
<asp:UpdatePanel ID="UpdatePanel2" runat="server" OnLoad="UpdatePanel2_Load"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<div id="divSelect" class="dropselect" style="display:none;position:absolute;background:#fff;border:1px solid #999;z-index:99" onmouseover="select=true;" onmouseout="select=false;"></div>
