<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Frame.AffairsLeft" %>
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
                <asp:TreeNode Text="班级管理" Value="bjgl" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="班级" NavigateUrl="../Class/ArrangeCourse.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="排课" NavigateUrl="../Class/ArrangeCourse.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="课表" NavigateUrl="../Class/LessonTable.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="考勤" NavigateUrl="../Class/LessonTable.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="学员事务" Value="xysw" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="请假" NavigateUrl="../Affairs/Leave.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="异动" NavigateUrl="../Affairs/Change.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="学员列表" NavigateUrl="../Register/StudentList.aspx?module=1" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="学员考勤" NavigateUrl="../Attend/StuSignIn.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="查询" Value="search" SelectAction="Expand"></asp:TreeNode>
            </Nodes>
        </asp:TreeView>
    </form>
</body>
</html>
