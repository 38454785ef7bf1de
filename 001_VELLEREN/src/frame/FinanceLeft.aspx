<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Frame.FinanceLeft" %>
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
                <asp:TreeNode Text="收费" Value="sf" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="学员收费" NavigateUrl="../Finance/StuPayment.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="欠费" NavigateUrl="../Finance/Unpaid.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="赊欠学员" NavigateUrl="../Finance/loan.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="账单明细" NavigateUrl="../Finance/BillDetails.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="学员列表" NavigateUrl="../Register/StudentList.aspx?module=2" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="账目" Value="zm" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="帐户" NavigateUrl="../Finance/Account.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="收支分类" NavigateUrl="../Finance/IncomeClass.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="收支表" NavigateUrl="../Finance/IncomeTable.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="收费月报" NavigateUrl="../Finance/FeeTable.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="月度课消" NavigateUrl="../Finance/LessonFee.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="月度收入" NavigateUrl="../Finance/CakeFee.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="课酬结算" NavigateUrl="../Finance/EditLesson.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="查询" Value="search" SelectAction="Expand"></asp:TreeNode>
            </Nodes>
        </asp:TreeView>
    </form>
</body>
</html>
