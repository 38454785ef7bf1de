<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.Password" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>修改密码</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="Form1" runat="server">
        <table>
            <tr><td>姓名：</td><td><asp:Label ID="labStudentName" runat="server"></asp:Label></td></tr>
            <tr><td>学号：</td><td><asp:Label ID="labStudentID" runat="server"></asp:Label></td></tr>
            <tr><td>原密码：</td><td><asp:TextBox ID="tbxOldPassword" runat="server" TextMode="Password"></asp:TextBox></td></tr>
            <tr><td>新密码：</td><td><asp:TextBox ID="tbxPassword" runat="server" TextMode="Password"></asp:TextBox></td></tr>
            <tr><td>确认密码：</td><td><asp:TextBox ID="tbxPassword2" runat="server" TextMode="Password"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" /> <asp:Label ID="labMsg" runat="server"></asp:Label></td></tr>
        </table>
        <div id="divBinds" runat="server">
            <asp:Repeater ID="repBinds" runat="server" OnItemCommand="repBinds_ItemCommand">
                <ItemTemplate><p><%# Eval("NickName") %>
                    <asp:LinkButton ID="lbnUnBind" runat="server" CommandName="select" CommandArgument='<%# Eval("OpenID") + "$" + Eval("CID") + "$" + Eval("UsingFor") %>' Text="解除绑定"></asp:LinkButton></p></ItemTemplate>
            </asp:Repeater>
        </div>
    </form>
</body>
</html>
