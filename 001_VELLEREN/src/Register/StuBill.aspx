<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.StuBill" %>
<%@ Register Src="~/UserCol/ReportServer.ascx" TagPrefix="uc" TagName="ReportServer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员消费单</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <uc:ReportServer ID="ReportServer1" runat="server" />
        <div id="divAddBill" runat="server"><a href='<%= "PostSellBill.aspx?StudentID=" + Server.UrlEncode(Request.QueryString["StudentID"] ?? "") + "&module=" + Server.UrlEncode(Request.QueryString["module"] ?? "") %>'>缴费报班</a> <a href='<%= "StuProduct.aspx?StudentID=" + Server.UrlEncode(Request.QueryString["StudentID"] ?? "") + "&module=" + Server.UrlEncode(Request.QueryString["module"] ?? "") %>'>退费</a></div>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="BillID" OnRowDataBound="GridView1_RowDataBound" OnRowCommand="GridView1_RowCommand" OnRowDeleting="GridView1_RowDeleting" OnRowEditing="GridView1_RowEditing" OnSelectedIndexChanging="GridView1_SelectedIndexChanging">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate><asp:ImageButton ID="ibnSelect" runat="server" CommandName="Select" AlternateText="明细" ImageUrl="~/App_Themes/Default/node_close.gif" /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="BillID" HeaderText="单号" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="Pay" HeaderText="合计" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="Discount" HeaderText="优惠" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="Payables" HeaderText="应付" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="Payed" HeaderText="已付" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="PayMethodName" HeaderText="收款方式" />
                <asp:BoundField DataField="Remark" HeaderText="备注" />
                <asp:BoundField DataField="PostSchoolName" HeaderText="校区" />
                <asp:BoundField DataField="TrueName" HeaderText="录入员" />
                <asp:TemplateField HeaderText="状态"><ItemTemplate><asp:HyperLink ID="hlkState" runat="server"></asp:HyperLink></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="支付"><ItemTemplate><asp:HyperLink ID="hlkCode" runat="server">支付记录</asp:HyperLink></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="编辑"><ItemTemplate><asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" Text="编辑" OnClientClick='<%# "location.href=\"" + (Eval("BillTypeID").ToString() == "0" ? "PostOutBill" : "PostSellBill") + ".aspx?StudentID=" + Eval("StudentID") + "&BillID=" + Eval("BillID") + "&module=" + (int)ModuleType + "\";return false;" %>'></asp:LinkButton></ItemTemplate></asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
                <asp:TemplateField HeaderText="打印"><ItemTemplate><a href="#" onclick='return __mt_PrintConfirm(<%# Eval("BillID") %>);'>打印</a></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:GridView ID="gvItems" runat="server" AutoGenerateColumns="False" DataKeyNames="BillItemID">
            <Columns>
                <asp:BoundField DataField="ProductName" HeaderText="产品" />
                <asp:BoundField DataField="UnitPrice" HeaderText="单价" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="Amount" HeaderText="数量" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="UnitName" HeaderText="单位" />
                <asp:BoundField DataField="Discount" HeaderText="优惠" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="ServiceStart" HeaderText="服务开始" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="ServiceEnd" HeaderText="服务结束" DataFormatString="{0:yyyy-MM-dd}" />
            </Columns>
        </asp:GridView>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
