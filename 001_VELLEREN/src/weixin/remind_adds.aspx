<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.remind_adds" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>微信模板消息</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <p>模板名称与模板ID（每行一个）：</p>
        <asp:TextBox ID="tbxAdds" runat="server" TextMode="MultiLine" Rows="15" Width="600px"></asp:TextBox>
        <p><asp:Button ID="btnF" runat="server" Text="识 别" OnClick="btnF_Click" />
            <asp:Button ID="btnAdd" runat="server" Text="保 存" OnClick="btnAdd_Click" />
            <asp:Label ID="labMsg" runat="server" ForeColor="Red"></asp:Label></p>
    </form>
</body>
</html>
