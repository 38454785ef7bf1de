<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.StuBill" %>
<%@ Register Src="~/UserCol/ReportServer.ascx" TagPrefix="uc" TagName="ReportServer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员账单</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:ReportServer ID="ReportServer1" runat="server" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="BillID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting" OnRowEditing="GridView1_RowEditing" OnRowCommand="GridView1_RowCommand" OnSelectedIndexChanging="GridView1_SelectedIndexChanging">
            <Columns>
                <asp:TemplateField><ItemTemplate><asp:ImageButton ID="ibnSelect" runat="server" CommandName="Select" ImageUrl="~/App_Themes/Default/node_close.gif" AlternateText="明细" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="BillID" HeaderText="单号" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="Pay" HeaderText="应收" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Discount" HeaderText="优惠" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Payables" HeaderText="应付" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Payed" HeaderText="已付" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="PayMethodName" HeaderText="付款方式" />
                <asp:BoundField DataField="PostSchoolName" HeaderText="校区" />
                <asp:BoundField DataField="TrueName" HeaderText="录入员" />
                <asp:BoundField DataField="Remark" HeaderText="备注" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
                <asp:TemplateField HeaderText="打印"><ItemTemplate><a href="#" onclick='return __mt_PrintConfirm(<%# Eval("BillID") %>);'>打印</a></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:GridView ID="gvItems" runat="server" AutoGenerateColumns="False" DataKeyNames="BillItemID">
            <Columns>
                <asp:BoundField DataField="ProductName" HeaderText="项目" />
                <asp:BoundField DataField="UnitPrice" HeaderText="单价" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Amount" HeaderText="数量" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="UnitName" HeaderText="单位" />
                <asp:BoundField DataField="Discount" HeaderText="优惠" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="TotalPrice" HeaderText="金额" DataFormatString="{0:0.00}" />
            </Columns>
        </asp:GridView>
        <input id="Button1" runat="server" type="button" value="打 印" onclick="window.print();" />
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
