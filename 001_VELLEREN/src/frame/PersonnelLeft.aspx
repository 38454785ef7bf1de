<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Frame.PersonnelLeft" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title></title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/left.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:TreeView ID="TreeView1" runat="server" ShowLines="false" ExpandDepth="1">
            <Nodes>
                <asp:TreeNode Text="人事" Value="rs" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="员工" NavigateUrl="../Personnel/PostUser.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="员工签到" NavigateUrl="../Personnel/UserSignIn.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="查询" Value="search" SelectAction="Expand"></asp:TreeNode>
            </Nodes>
        </asp:TreeView>
    </form>
</body>
</html>
