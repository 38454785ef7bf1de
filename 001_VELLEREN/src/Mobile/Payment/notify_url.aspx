<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Payment.Notify_Url" %>
<form id="form1" runat="server"></form>
