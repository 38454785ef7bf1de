<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.SubAccount" %>
<%@ Register Src="~/Mobile/User_Col/col_StuHeader.ascx" TagPrefix="uc" TagName="col_StuHeader" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>子帐号</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_StuHeader ID="col_StuHeader1" runat="server" />
        <p>学号：<asp:TextBox ID="tbxUserName" runat="server"></asp:TextBox></p>
        <p>密码：<asp:TextBox ID="tbxPassword" runat="server" TextMode="Password"></asp:TextBox></p>
        <asp:Button ID="btnPost" runat="server" Text="绑 定" OnClick="btnPost_Click" />
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block"><%# Eval("SubStudentName") %>（<%# Eval("SubStudentID") %>）
                    <asp:LinkButton ID="lbnSelect" runat="server" CommandName="Select" CommandArgument='<%# Eval("SubStudentID") %>' Text="切换"></asp:LinkButton></div>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
