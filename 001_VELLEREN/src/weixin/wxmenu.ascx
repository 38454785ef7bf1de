<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.wxmenu" %>
<table>
    <tr><td>名称：</td><td><asp:TextBox ID="tbxName" runat="server" MaxLength="20"></asp:TextBox></td></tr>
    <tr><td>类型：</td><td><asp:DropDownList ID="ddlType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlType_SelectedIndexChanged">
            <asp:ListItem Value="">无（含子菜单）</asp:ListItem>
            <asp:ListItem Value="click">点击推事件</asp:ListItem>
            <asp:ListItem Value="view">跳转网页</asp:ListItem>
            <asp:ListItem Value="scancode_push">扫码推事件</asp:ListItem>
            <asp:ListItem Value="scancode_waitmsg">扫码等待消息</asp:ListItem>
            <asp:ListItem Value="pic_sysphoto">系统拍照发图</asp:ListItem>
            <asp:ListItem Value="pic_photo_or_album">拍照或相册发图</asp:ListItem>
            <asp:ListItem Value="pic_weixin">微信相册发图</asp:ListItem>
            <asp:ListItem Value="location_select">发送位置</asp:ListItem>
            <asp:ListItem Value="media_id">下发消息</asp:ListItem>
            <asp:ListItem Value="view_limited">跳转图文消息</asp:ListItem>
            <asp:ListItem Value="miniprogram">小程序</asp:ListItem>
        </asp:DropDownList></td></tr>
    <tr id="trKey" runat="server"><td>Key：</td><td><asp:TextBox ID="tbxKey" runat="server"></asp:TextBox></td></tr>
    <tr id="trUrl" runat="server"><td>网址：</td><td><asp:TextBox ID="tbxUrl" runat="server" Width="300px"></asp:TextBox></td></tr>
    <tr id="trMediaID" runat="server"><td>Media_ID：</td><td><asp:TextBox ID="tbxMedia_ID" runat="server"></asp:TextBox></td></tr>
    <tr id="trAppID" runat="server"><td>小程序AppID：</td><td><asp:TextBox ID="tbxAppID" runat="server"></asp:TextBox></td></tr>
    <tr id="trPagePath" runat="server"><td>小程序页面：</td><td><asp:TextBox ID="tbxPagePath" runat="server"></asp:TextBox></td></tr>
</table>
