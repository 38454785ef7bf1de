<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.SimpleCode" %>
<asp:TextBox ID="tbxCode" runat="server" Width="60px" AutoPostBack="true" OnTextChanged="tbxCode_TextChanged"></asp:TextBox>
