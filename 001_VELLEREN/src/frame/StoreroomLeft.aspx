<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Frame.StoreroomLeft" %>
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
                <asp:TreeNode Text="仓库" Value="ck" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="产品" NavigateUrl="../Commodity/Commodity.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="新增商品" NavigateUrl="../Commodity/PostCommodity.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="入库" NavigateUrl="../Commodity/InBatch.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="入库录入" NavigateUrl="../Commodity/PostInBatch.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="入库明细" NavigateUrl="../Commodity/InBatchDetails.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="出库" NavigateUrl="../Commodity/OutBatch.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="出库录入" NavigateUrl="../Commodity/StockOutput.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="出库明细" NavigateUrl="../Commodity/OutBatchDetails.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="库存预警" NavigateUrl="../Commodity/CommodityWarn.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="库存" NavigateUrl="../Commodity/StoCommodity.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="领用" NavigateUrl="../Commodity/UseCommodity.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="领用登记" NavigateUrl="../Commodity/PostUseCommodity.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="调拨" NavigateUrl="../Commodity/TuneOut.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="调拨记录" NavigateUrl="../Commodity/TuneOutList.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="报损" NavigateUrl="../Commodity/Scrapped.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="报损登记" NavigateUrl="../Commodity/PostScrapped.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="设置" Value="sz" SelectAction="Expand" Expanded="false">
                    <asp:TreeNode Text="仓库" NavigateUrl="../Commodity/Storeroom.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="供应商" NavigateUrl="../Commodity/AddProvider.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="商品分类" NavigateUrl="../Commodity/CommodityType.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                    <asp:TreeNode Text="单位" NavigateUrl="../Commodity/Unit.aspx" Target="__mt_iframe_right"></asp:TreeNode>
                </asp:TreeNode>
                <asp:TreeNode Text="查询" Value="search" SelectAction="Expand"></asp:TreeNode>
            </Nodes>
        </asp:TreeView>
    </form>
</body>
</html>
