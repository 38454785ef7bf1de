<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.Stu2Code" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>微信绑定二维码</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="twoCode" runat="server" style="width:350px;height:350px;background-repeat:no-repeat;"></div>
        <p><asp:Literal ID="litRemark" runat="server"></asp:Literal></p>
    </form>
</body>
</html>
