<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Frame.SystemLeft" %>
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
                <asp:TreeNode Text="校区管理" Value="xqgl" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="校区" NavigateUrl="../Admin/School.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="用户管理" Value="yhgl" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="用户" NavigateUrl="../Admin/PostUser.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="用户列表" NavigateUrl="../Admin/User.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="用户组" NavigateUrl="../Admin/PostUserGroup.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="字典设置" Value="zdgl" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="学员角色" NavigateUrl="../Admin/StuRole.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="杂费" NavigateUrl="../Admin/OtherFee.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="系统提醒" Value="xttx" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="提醒设置" NavigateUrl="../Admin/PostReminder.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="微信模板消息" NavigateUrl="../weixin/remind_adds.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="自定义字段" Value="zdgl2" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="字段" NavigateUrl="../Admin/Fields.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="数据导入" Value="sjdr" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="学员导入" NavigateUrl="../Admin/ExcelImport2.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="班级导入" NavigateUrl="../Admin/ImportClass.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="课程导入" NavigateUrl="../Admin/ImportCourse.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="系统日志" Value="xtrz" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="系统日志" NavigateUrl="../Admin/SysLog.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="异常日志" NavigateUrl="../Admin/ExceptionLog.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="系统缓存" NavigateUrl="../Admin/SystemCache.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="管理员工具" Value="glgj" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="重建考勤单价" NavigateUrl="../Admin_Tools/AdjustAttendPrice.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="微信设置" Value="wxsz" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="微信接口设置" NavigateUrl="../weixin/Basic.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="查询管理" Value="cxgl" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="查询与插件" NavigateUrl="../Search/SearchList.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="SQL 查询" NavigateUrl="../Search/SqlSearch.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="查询" Value="search" SelectAction="Expand"></asp:TreeNode>
            </Nodes>
        </asp:TreeView>
    </form>
</body>
</html>
