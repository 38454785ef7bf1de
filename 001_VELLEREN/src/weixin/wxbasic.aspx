<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.basic" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>微信基础设置</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>微信公众号：</td><td><asp:DropDownList ID="ddlWX" runat="server">
                    <asp:ListItem Value="0">不启用</asp:ListItem>
                    <asp:ListItem Value="1">使用平台公众号</asp:ListItem>
                    <asp:ListItem Value="2">使用自有公众号</asp:ListItem>
                </asp:DropDownList> <asp:HyperLink ID="hlkHelp" runat="server" Text="帮助" NavigateUrl="readme.aspx" Target="_blank"></asp:HyperLink></td></tr>
            <tr id="tr11" runat="server"><td>扫码绑定：</td><td><asp:Image ID="imgTwoCode" runat="server" /></td></tr>
            <tr id="tr2" runat="server"><td>AppID：</td><td><asp:TextBox ID="tbxWX_AppID" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr id="tr3" runat="server"><td>AppSecret：</td><td><asp:TextBox ID="tbxWX_AppSecret" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr id="tr4" runat="server"><td>Token：</td><td><asp:TextBox ID="tbxWX_Token" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr id="tr5" runat="server"><td>API密钥：</td><td><asp:TextBox ID="tbxWX_APIKey" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr id="tr6" runat="server"><td>商户号：</td><td><asp:TextBox ID="tbxWX_MCH_ID" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr id="tr7" runat="server"><td>公众号二维码：</td><td><asp:Image ID="imgAWM" runat="server" Width="120px" />
                <asp:FileUpload ID="fudQYM" runat="server" /> <asp:Button ID="btnUpQYM" runat="server" Text="上 传" OnClick="btnUpQYM_Click" /></td></tr>
            <tr id="tr8" runat="server"><td>二维码说明：</td><td><asp:TextBox ID="tbxAWMRmark" runat="server" Width="300px"></asp:TextBox></td></tr>
            <tr id="tr9" runat="server"><td>验证文件：</td><td><asp:FileUpload ID="fudV" runat="server" /> <asp:Button ID="btnUpV" runat="server" Text="上 传" OnClick="btnUpV_Click" />
                <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="FileName" OnRowDeleting="GridView1_RowDeleting">
                    <Columns>
                        <asp:BoundField DataField="FileName" HeaderText="文件" />
                        <asp:BoundField DataField="DateAndTime" HeaderText="时间" />
                        <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
                    </Columns>
                </asp:GridView></td></tr>
            <tr><td></td><td><asp:Button ID="btnReset" runat="server" Text="保 存" OnClick="btnReset_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
