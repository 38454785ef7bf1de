<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Finance.PostOutBill" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/Mobile/User_Col/col_StuControlPanel.ascx" TagPrefix="uc" TagName="col_StuControlPanel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>退货单</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <uc:col_StuControlPanel ID="col_StuControlPanel1" runat="server" />
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block">
                    <asp:Panel ID="plItem" runat="server">
                        <b><%# Eval("ProductName") %></b> <%# Eval("UnitPrice", "{0:0.00}") %> × <%# Eval("Amount", "{0:0.##}") %> <%# Eval("UnitName") %> 优惠 <%# Eval("Discount", "{0:0.00}") %> = <%# Eval("TotalPrice", "{0:0.00}") %>
                        <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" Text="编辑"></asp:LinkButton>
                        <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" Text="删除"></asp:LinkButton>
                    </asp:Panel>
                    <asp:Panel ID="plEdit" runat="server">
                        <b><%# Eval("ProductName") %></b>
                        单价 <asp:TextBox ID="tbxUnitPrice" runat="server" Text='<%# Eval("UnitPrice", "{0:0.00}") %>'></asp:TextBox>
                        数量 <asp:TextBox ID="tbxAmount" runat="server" Text='<%# Eval("Amount", "{0:0.##}") %>'></asp:TextBox>
                        优惠 <asp:TextBox ID="tbxFavorable" runat="server" Text='<%# Eval("Discount", "{0:0.00}") %>'></asp:TextBox>
                        <asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" Text="确定"></asp:LinkButton>
                        <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton>
                    </asp:Panel>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="ProductName" HeaderText="产品" ReadOnly="true" />
                <asp:TemplateField HeaderText="单价"><ItemTemplate><%# Eval("UnitPrice", "{0:0.00}") %></ItemTemplate><EditItemTemplate><asp:TextBox ID="tbxUnitPrice" runat="server" Text='<%# Eval("UnitPrice", "{0:0.00}") %>'></asp:TextBox></EditItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="数量"><ItemTemplate><%# Eval("Amount", "{0:0.##}") %></ItemTemplate><EditItemTemplate><asp:TextBox ID="tbxAmount" runat="server" Text='<%# Eval("Amount", "{0:0.##}") %>'></asp:TextBox></EditItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="优惠"><ItemTemplate><%# Eval("Discount", "{0:0.00}") %></ItemTemplate><EditItemTemplate><asp:TextBox ID="tbxFavorable" runat="server" Text='<%# Eval("Discount", "{0:0.00}") %>'></asp:TextBox></EditItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="TotalPrice" HeaderText="金额" DataFormatString="{0:0.00}" ReadOnly="true" />
                <asp:CommandField ShowEditButton="true" ShowDeleteButton="true" />
            </Columns>
        </asp:GridView>
        <table class="form">
            <tr><th>单号</th><td><asp:TextBox ID="tbxBillID" runat="server"></asp:TextBox> <asp:CheckBox ID="cbxAutoID" runat="server" Text="自动编号" Checked="true" AutoPostBack="true" OnCheckedChanged="cbxAutoID_CheckedChanged" /> <asp:Label ID="Label3" runat="server"></asp:Label></td></tr>
            <tr><th>日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><th>总额</th><td><asp:TextBox ID="tbxTotalPay" runat="server" ReadOnly="true"></asp:TextBox></td></tr>
            <tr><th>优惠</th><td><asp:TextBox ID="tbxFavourable" runat="server" AutoPostBack="true" OnTextChanged="tbxFavourable_TextChanged"></asp:TextBox>
                <asp:DropDownList ID="ddlDiscount" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDiscount_SelectedIndexChanged">
                    <asp:ListItem Value="10">不打折</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem><asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem>
                </asp:DropDownList>.<asp:DropDownList ID="ddlDiscountDecimal" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDiscount_SelectedIndexChanged">
                    <asp:ListItem Value="0">0</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem>
                </asp:DropDownList>折</td></tr>
            <tr><th>退款</th><td><asp:TextBox ID="tbxPayed" runat="server"></asp:TextBox> <asp:HyperLink ID="hlkPayment" runat="server" Text="钱包"></asp:HyperLink></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr><th>报名点</th><td><asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
