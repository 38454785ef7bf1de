<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Frame.SMSLeft" %>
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
                <asp:TreeNode Text="媒体用户" Value="sms_read" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="发送失败" NavigateUrl="../SMS/Failure.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="微信消息" NavigateUrl="../weixin/msglist.aspx?type=1" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="微信发送日志" NavigateUrl="../weixin/sendlog.aspx?type=1" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="正在发送微信" NavigateUrl="../weixin/sending.aspx?type=1" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="正在发送" NavigateUrl="../SMS/sys_Sending_perform.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="媒体管理员" Value="sms_tran" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="接收的短信" NavigateUrl="../SMS/SmsReceive.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="发送成功" NavigateUrl="../SMS/sys_Success_perform.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="事件短信" NavigateUrl="../SMS/sys_SendEvent.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="短信帐户" NavigateUrl="../SMS/sys_Account_perform.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="微信基础设置" NavigateUrl="../weixin/wxbasic.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="图文素材" NavigateUrl="../weixin/articleList.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="自动回复" NavigateUrl="../weixin/replyList.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="广告板" NavigateUrl="../MicroSite/SlideList.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="扫生二维码" NavigateUrl="../weixin/awm.aspx?module=1" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
            </Nodes>
        </asp:TreeView>
    </form>
</body>
</html>
