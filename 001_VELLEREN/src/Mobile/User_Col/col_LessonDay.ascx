<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.User_Col.col_LessonDay" %>
<div class="days"><asp:Literal ID="litDays" runat="server" EnableViewState="false"></asp:Literal></div>
