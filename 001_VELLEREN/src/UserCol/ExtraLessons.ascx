<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.UserCol.ExtraLessons" %>
<table class="extralessons">
    <tr><td>补课地点：</td><td><asp:RadioButtonList ID="rblPlace" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="rblPlace_SelectedIndexChanged">
        <asp:ListItem Value="0" Selected="True">本班</asp:ListItem>
        <asp:ListItem Value="1">他班</asp:ListItem>
    </asp:RadioButtonList></td></tr>
    <tr id="trCourse" runat="server" visible="false"><td>班级范围：</td><td><asp:DropDownList ID="ddlType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlType_SelectedIndexChanged">
        <asp:ListItem Value="0">全部班级</asp:ListItem>
        <asp:ListItem Value="1">同课程班级</asp:ListItem>
    </asp:DropDownList></td></tr>
    <tr id="trClass" runat="server" visible="false"><td>班级：</td><td><asp:DropDownList ID="ddlClass" runat="server" DataTextField="ClassName" DataValueField="ClassID" AutoPostBack="true" OnSelectedIndexChanged="ddlClass_SelectedIndexChanged"></asp:DropDownList></td></tr>
    <tr id="trLD" runat="server" visible="false"><td>课次：</td><td><asp:DropDownList ID="ddlLessonTime" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlLessonTime_SelectedIndexChanged"></asp:DropDownList></td></tr>
</table>
