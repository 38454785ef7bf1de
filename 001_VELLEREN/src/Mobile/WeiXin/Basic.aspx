<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.WeiXin.Basic" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>微信接口设置</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <table>
            <tr><td>服务器地址：</td><td><asp:TextBox ID="tbxWX_ServerUrl" runat="server" Width="400px" ReadOnly="true"></asp:TextBox></td></tr>
            <tr><td>支付目录：</td><td><asp:TextBox ID="tbxWX_PayUrl" runat="server" Width="400px" ReadOnly="true"></asp:TextBox></td></tr>
            <tr><td>自动登录地址：</td><td><asp:TextBox ID="tbxWX_AutoLoginUrl" runat="server" Width="400px" ReadOnly="true"></asp:TextBox></td></tr>
            <tr><td>网页授权域名：</td><td><asp:TextBox ID="tbxWX_WebLoginUrl" runat="server" Width="400px" ReadOnly="true"></asp:TextBox></td></tr>
            <tr><td>AppID：</td><td><asp:TextBox ID="tbxWX_AppID" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr><td>AppSecret：</td><td><asp:TextBox ID="tbxWX_AppSecret" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr><td>Token：</td><td><asp:TextBox ID="tbxWX_Token" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr><td>API密钥：</td><td><asp:TextBox ID="tbxWX_APIKey" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr><td>商户号：</td><td><asp:TextBox ID="tbxWX_MCH_ID" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnReset" runat="server" Text="保 存" OnClick="btnReset_Click" /></td></tr>
            <tr><td>验证文件：</td><td><asp:FileUpload ID="fudV" runat="server" /> <asp:Button ID="btnUpV" runat="server" Text="上 传" OnClick="btnUpV_Click" />
                <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="FileName" OnRowDeleting="GridView1_RowDeleting">
                    <Columns>
                        <asp:BoundField DataField="FileName" HeaderText="文件" />
                        <asp:BoundField DataField="DateAndTime" HeaderText="时间" />
                        <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
                    </Columns>
                </asp:GridView></td></tr>
        </table>
    </form>
</body>
</html>
