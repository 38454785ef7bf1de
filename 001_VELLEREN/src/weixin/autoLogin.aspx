<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.WeiXin.autoLogin" %>
<form id="form1" runat="server"></form>
