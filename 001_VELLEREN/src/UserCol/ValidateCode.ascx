<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.ValidateCode" %>
<asp:TextBox ID="tbxValidateNum" runat="server" MaxLength="6" Width="60px" autocomplete="off"></asp:TextBox>
<asp:Image ID="imgCode" runat="server" AlternateText="验证码" ToolTip="看不清？换一张" style="cursor:pointer;vertical-align:middle" onclick="ChangeVerifyCode(this)" />
<asp:RequiredFieldValidator ID="__tbxValidateNum" runat="server" ControlToValidate="tbxValidateNum" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:RegularExpressionValidator ID="_tbxValidateNum" runat="server" ControlToValidate="tbxValidateNum" ValidationExpression="^\w{4,6}$" Display="Dynamic"></asp:RegularExpressionValidator>
