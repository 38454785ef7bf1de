<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.StuProduct" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>消费明细</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="BillItemID" OnRowDataBound="GridView1_RowDataBound" OnRowCommand="GridView1_RowCommand">
            <Columns>
                <asp:TemplateField><ItemTemplate><input id="cbxProductID" runat="server" type="checkbox" value='<%# Eval("BillItemID") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="BillID" HeaderText="单号" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="ProductName" HeaderText="项目" />
                <asp:BoundField DataField="UnitPrice" HeaderText="单价" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Amount" HeaderText="数量" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="UnitName" HeaderText="单位" />
                <asp:BoundField DataField="TotalPrice" HeaderText="金额" DataFormatString="{0:0.00}" />
                <asp:TemplateField HeaderText="新增/续报">
                    <ItemTemplate><%# VELLEREN.SafeConverter.Items.GetBillItemType(Eval("ContinueReg")) %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlContinueReg" runat="server"><asp:ListItem Value="-1">待定</asp:ListItem><asp:ListItem Value="0">试听</asp:ListItem><asp:ListItem Value="1">新增</asp:ListItem><asp:ListItem Value="2">续费</asp:ListItem></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><div id="divState" runat="server" class="lab_button"><asp:HyperLink ID="hlkState" runat="server"></asp:HyperLink><asp:LinkButton ID="lbnState" runat="server" CommandName="ChangeState" CommandArgument='<%# Eval("BillItemID") %>'></asp:LinkButton></div></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnBack" runat="server" Text="退 费" OnClick="btnBack_Click" />
        <input id="Button1" runat="server" type="button" value="打 印" onclick="window.print();" />
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
