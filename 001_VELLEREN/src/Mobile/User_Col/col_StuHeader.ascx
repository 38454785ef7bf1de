<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.User_Col.col_StuHeader" %>
<div class="header"><span id="Link1" runat="server"><a href="<%= ResolveUrl("~/Mobile/Student/Cover.aspx") %>">首页</a></span></div>
