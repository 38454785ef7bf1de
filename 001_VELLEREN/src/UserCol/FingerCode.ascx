<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.FingerCode" %>
<asp:TextBox ID="tbxFingerCode" runat="server" Width="200px"></asp:TextBox>
<input id="btnGet" runat="server" type="button" value="采集指纹" />
