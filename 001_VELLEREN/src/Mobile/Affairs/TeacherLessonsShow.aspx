<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Affairs.TeacherLessonsShow" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>的课时</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
        <asp:Label ID="labMonth" runat="server"></asp:Label>
        <asp:TextBox ID="tbxDateAndTime" runat="server" Width="90px"></asp:TextBox>
        <asp:Button ID="btnUp" runat="server" Text="上月" OnClick="btnUp_Click" />
        <asp:Button ID="btnShow" runat="server" Text="本月" OnClick="btnShow_Click" />
        <asp:Button ID="btnDown" runat="server" Text="下月" OnClick="btnDown_Click" />
        <asp:Repeater ID="repBlock" runat="server">
            <ItemTemplate>
                <div class="block">
                    <b><%# Eval("班级名称") %></b>
                    课次：<%# Eval("总课次") %> 课时：<%# Eval("总课时", "{0:0.##}") %> 小时：<%# Eval("总小时数", "{0:0.##}") %> 人次：<%# Eval("总人次（课次）") %> 课时费：<%# Eval("总课时费", "{0:0.00}") %> 消耗学费：<%# Eval("消耗学费", "{0:0.00}") %>
                </div>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
