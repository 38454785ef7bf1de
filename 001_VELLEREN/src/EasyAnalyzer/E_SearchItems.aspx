<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.EasyAnalyzer.SearchItems" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>超级分析器</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table style="width:100%;height:100%">
            <tr>
                <td style="width:180px;vertical-align:top">
                    <asp:TreeView ID="TreeView1" runat="server" ExpandDepth="2">
                        <Nodes>
                            <asp:TreeNode Text="超级分析器" NavigateUrl="E_ReadMe.aspx" Target="_mt_sub_right">
                                <asp:TreeNode Text="老师课时统计" NavigateUrl="BasicLesson.aspx" Target="_mt_sub_right" />
                                <asp:TreeNode Text="老师课时费" NavigateUrl="TeachersCount.aspx" Target="_mt_sub_right" />
                                <asp:TreeNode Text="消耗学费提成" NavigateUrl="FeeCount.aspx" Target="_mt_sub_right" />
                                <asp:TreeNode Text="学员剩余学费" NavigateUrl="E_FeesSurplusCount.aspx" Target="_mt_sub_right" />
                                <asp:TreeNode Text="校区剩余学费" NavigateUrl="FeeSurplus.aspx" Target="_mt_sub_right" />
                            </asp:TreeNode>
                        </Nodes>
                    </asp:TreeView>
                </td>
                <td style="vertical-align:top"><iframe id="_mt_sub_right" runat="server" src="E_ReadMe.aspx" frameborder="0" style="width:100%;height:600px"></iframe></td>
            </tr>
        </table>
    </form>
</body>
</html>
