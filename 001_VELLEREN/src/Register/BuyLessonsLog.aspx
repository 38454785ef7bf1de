<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.BuyLessonsLog" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>购买课时记录</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="BillItemID" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="BillID" HeaderText="单号" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="ProductName" HeaderText="课程" />
                <asp:BoundField DataField="UnitPrice" HeaderText="单价" DataFormatString="{0:0.##}" />
                <asp:TemplateField HeaderText="数量"><ItemTemplate><%# Eval("Amount", "{0:0.##}") %> <%# Eval("UnitName") %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Discount" HeaderText="优惠" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="BackAmount" HeaderText="已退" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="TrueName" HeaderText="录入员" />
            </Columns>
        </asp:GridView>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
