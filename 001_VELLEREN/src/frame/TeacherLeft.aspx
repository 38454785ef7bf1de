<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Frame.TeacherLeft" %>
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
                <asp:TreeNode Text="老师工作台" Value="lsgzt" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="我的班级" NavigateUrl="../Teacher/ClassList.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="我的课表" NavigateUrl="../Teacher/TeacherTime.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="考勤" NavigateUrl="../Teacher/TeacherTime.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="请假" NavigateUrl="../Teacher/Leave.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="查询" Value="search" SelectAction="Expand"></asp:TreeNode>
            </Nodes>
        </asp:TreeView>
    </form>
</body>
</html>
