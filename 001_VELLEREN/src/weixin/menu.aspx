<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.menu" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<%@ Register Src="wxmenu.ascx" TagPrefix="uc" TagName="wxmenu" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>微信菜单</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:Ann ID="Ann1" runat="server" Visible="false" />
        <table>
            <tr>
                <td valign="top"><h4>菜单1</h4><uc:wxmenu ID="wxmenu1" runat="server" />
                    <h5>子菜单1-1</h5><uc:wxmenu ID="wxmenu1_1" runat="server" />
                    <h5>子菜单1-2</h5><uc:wxmenu ID="wxmenu1_2" runat="server" />
                    <h5>子菜单1-3</h5><uc:wxmenu ID="wxmenu1_3" runat="server" />
                    <h5>子菜单1-4</h5><uc:wxmenu ID="wxmenu1_4" runat="server" />
                    <h5>子菜单1-5</h5><uc:wxmenu ID="wxmenu1_5" runat="server" />
                </td>
                <td valign="top"><h4>菜单2</h4><uc:wxmenu ID="wxmenu2" runat="server" />
                    <h5>子菜单2-1</h5><uc:wxmenu ID="wxmenu2_1" runat="server" />
                    <h5>子菜单2-2</h5><uc:wxmenu ID="wxmenu2_2" runat="server" />
                    <h5>子菜单2-3</h5><uc:wxmenu ID="wxmenu2_3" runat="server" />
                    <h5>子菜单2-4</h5><uc:wxmenu ID="wxmenu2_4" runat="server" />
                    <h5>子菜单2-5</h5><uc:wxmenu ID="wxmenu2_5" runat="server" />
                </td>
                <td valign="top"><h4>菜单3</h4><uc:wxmenu ID="wxmenu3" runat="server" />
                    <h5>子菜单3-1</h5><uc:wxmenu ID="wxmenu3_1" runat="server" />
                    <h5>子菜单3-2</h5><uc:wxmenu ID="wxmenu3_2" runat="server" />
                    <h5>子菜单3-3</h5><uc:wxmenu ID="wxmenu3_3" runat="server" />
                    <h5>子菜单3-4</h5><uc:wxmenu ID="wxmenu3_4" runat="server" />
                    <h5>子菜单3-5</h5><uc:wxmenu ID="wxmenu3_5" runat="server" />
                </td>
            </tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
    </form>
</body>
</html>
