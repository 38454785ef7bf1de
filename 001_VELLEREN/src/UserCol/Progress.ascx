<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.Progress" %>
<table cellpadding="0" cellspacing="0" style="display:inline-table"><tr>
    <td id="tdTitle" runat="server"><asp:Literal ID="litTitleText" runat="server"></asp:Literal></td>
    <td><div id="divProBg" runat="server" style="background:#e0e0e0;height:8px;display:inline-block"><div id="divPro" runat="server" style="background:#4caf50;height:8px"></div></div></td>
    <td><span id="spanText" runat="server"><asp:Literal ID="litText" runat="server"></asp:Literal></span></td>
</tr></table>
