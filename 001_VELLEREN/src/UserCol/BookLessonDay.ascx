<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.BookLessonDay" %>
<asp:Literal ID="litDay" runat="server"></asp:Literal>
