<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.LessonDay" %>
<asp:Literal ID="litDay" runat="server"></asp:Literal>
