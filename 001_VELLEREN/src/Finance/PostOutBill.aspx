<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.PostOutBill" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>退费单</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="BillItemID" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="ProductName" HeaderText="项目" ReadOnly="true" />
                <asp:TemplateField HeaderText="单价">
                    <ItemTemplate><%# Eval("UnitPrice", "{0:0.00}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxUnitPrice" runat="server" Text='<%# Eval("UnitPrice", "{0:0.00}") %>' Width="60px"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="数量">
                    <ItemTemplate><%# Eval("Amount") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxAmount" runat="server" Text='<%# Eval("Amount") %>' Width="40px"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="UnitName" HeaderText="单位" ReadOnly="true" />
                <asp:TemplateField HeaderText="优惠">
                    <ItemTemplate><%# Eval("Discount", "{0:0.00}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxFavorable" runat="server" Text='<%# Eval("Discount", "{0:0.00}") %>' Width="60px"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="TotalPrice" HeaderText="金额" DataFormatString="{0:0.00}" ReadOnly="true" />
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <table class="form">
            <tr><th>单号</th><td><asp:TextBox ID="tbxBillID" runat="server"></asp:TextBox> <asp:CheckBox ID="cbxAutoID" runat="server" Text="自动编号" Checked="true" AutoPostBack="true" OnCheckedChanged="cbxAutoID_CheckedChanged" /></td></tr>
            <tr><th>日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><th>合计</th><td><asp:TextBox ID="tbxTotalPay" runat="server" Enabled="false"></asp:TextBox></td></tr>
            <tr><th>优惠</th><td><asp:TextBox ID="tbxFavourable" runat="server" AutoPostBack="true" OnTextChanged="tbxFavourable_TextChanged"></asp:TextBox>
                <asp:DropDownList ID="ddlDiscount" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDiscount_SelectedIndexChanged">
                    <asp:ListItem Value="10">不打折</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem><asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem>
                </asp:DropDownList>.<asp:DropDownList ID="ddlDiscountDecimal" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDiscount_SelectedIndexChanged">
                    <asp:ListItem>0</asp:ListItem><asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>4</asp:ListItem><asp:ListItem>5</asp:ListItem><asp:ListItem>6</asp:ListItem><asp:ListItem>7</asp:ListItem><asp:ListItem>8</asp:ListItem><asp:ListItem>9</asp:ListItem>
                </asp:DropDownList>折</td></tr>
            <tr><th>实退</th><td><asp:TextBox ID="tbxPayed" runat="server"></asp:TextBox> <asp:HyperLink ID="hlkPayment" runat="server" Text="钱包"></asp:HyperLink></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr><th>校区</th><td><asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
