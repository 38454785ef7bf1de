<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Frame.ServiceLeft" %>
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
                <asp:TreeNode Text="顾问工作台" Value="gwgzt" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="潜在学员" NavigateUrl="../Consultant/PotentialList.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="登记咨询" NavigateUrl="../Consultant/PostPotential.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="查找学员" NavigateUrl="../Consultant/FoundStu.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="潜在信息赠与" NavigateUrl="../Consultant/Move.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="报名客服" Value="bmkf" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="学员报名" NavigateUrl="../Register/PostStudent.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="报名班级" NavigateUrl="../Register/ClassList.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="请假" NavigateUrl="../Register/Leave.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="学员列表" NavigateUrl="../Register/StudentList.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="钱包管理" NavigateUrl="../Register/StuPayment.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="招生二维码" NavigateUrl="../weixin/awm.aspx?module=0" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="顾问管理" Value="gwgly" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="资源分配" NavigateUrl="../ConsultManage/StuAllot.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="客户状态" NavigateUrl="../ConsultManage/Status.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="广告媒体" NavigateUrl="../ConsultManage/Media.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="咨询课程" NavigateUrl="../ConsultManage/Course.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="查询" Value="search" SelectAction="Expand"></asp:TreeNode>
            </Nodes>
        </asp:TreeView>
    </form>
</body>
</html>
