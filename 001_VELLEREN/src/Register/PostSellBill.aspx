<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.PostSellBill" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<%@ Register Src="~/UserCol/ReportServer.ascx" TagPrefix="uc" TagName="ReportServer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员收费登记</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:ReportServer ID="ReportServer1" runat="server" />
        <uc:Ann ID="Ann1" runat="server" />
        <div>
            校区：<asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID" AutoPostBack="true" OnSelectedIndexChanged="ddlPostSchool_SelectedIndexChanged"></asp:DropDownList>
            条码：<asp:TextBox ID="tbxBarcode" runat="server" Width="100px"></asp:TextBox>
            产品：<asp:DropDownList ID="ddlProductType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlProductType_SelectedIndexChanged">
                <asp:ListItem Value="0$0">请选择</asp:ListItem>
                <asp:ListItem Value="1$0">课程</asp:ListItem>
                <asp:ListItem Value="2$0">其他费用</asp:ListItem>
                <asp:ListItem Value="8$0">商品</asp:ListItem>
            </asp:DropDownList>
            <asp:DropDownList ID="ddlProduct" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlProduct_SelectedIndexChanged"></asp:DropDownList>
            <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlProduct" Visible="false" />
            数量：<asp:TextBox ID="tbxAmount" runat="server" Width="50px" AutoPostBack="true" OnTextChanged="tbxAmount_TextChanged">1</asp:TextBox>
            <asp:Label ID="labUnitName" runat="server"></asp:Label>
            单价：<asp:TextBox ID="tbxUnitPrice" runat="server" Width="70px"></asp:TextBox>
            <span id="panSto" runat="server" visible="false">仓库：<asp:DropDownList ID="ddlStoreroom" runat="server" DataTextField="StoreroomName" DataValueField="StoreroomID"></asp:DropDownList></span>
            <asp:Button ID="btnAddItem" runat="server" Text="增 加" OnClick="btnAddItem_Click" />
        </div>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="BillItemID" OnRowDataBound="GridView1_RowDataBound" OnRowCreated="GridView1_RowCreated" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="ProductName" HeaderText="产品" ReadOnly="True" />
                <asp:TemplateField HeaderText="单价">
                    <ItemTemplate><%# Eval("UnitPrice", "{0:0.##}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxUnitPrice" runat="server" Width="60px" Text='<%# Eval("UnitPrice", "{0:0.##}") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="数量">
                    <ItemTemplate><%# Eval("Amount", "{0:0.##}") %> <%# Eval("UnitName") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxAmount" runat="server" Width="50px" Text='<%# Eval("Amount", "{0:0.##}") %>' AutoPostBack="true" OnTextChanged="_tbxAmount_TextChanged"></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="优惠">
                    <ItemTemplate><%# Eval("Discount", "{0:0.##}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxDiscount" runat="server" Width="60px" Text='<%# Eval("Discount", "{0:0.##}") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="TotalPrice" HeaderText="金额" ReadOnly="True" DataFormatString="{0:0.##}" />
                <asp:TemplateField HeaderText="服务期">
                    <ItemTemplate><%# Eval("ServiceStart", "{0:yyyy-MM-dd}") %> <%# Eval("ServiceEnd", "{0:yyyy-MM-dd}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxServiceStart" runat="server" Width="80px" Text='<%# Eval("ServiceStart", "{0:yyyy-MM-dd}") %>'></asp:TextBox> <asp:TextBox ID="tbxServiceEnd" runat="server" Width="80px" Text='<%# Eval("ServiceEnd", "{0:yyyy-MM-dd}") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <table class="form">
            <tr><th>学员</th><td><asp:Label ID="labStudentID" runat="server"></asp:Label> <asp:Label ID="labStudentName" runat="server"></asp:Label> <asp:Label ID="labArrearsTip" runat="server" CssClass="red"></asp:Label></td></tr>
            <tr><th>单号</th><td><asp:TextBox ID="tbxBillID" runat="server"></asp:TextBox> <asp:CheckBox ID="cbxAutoID" runat="server" Text="自动编号" Checked="true" AutoPostBack="true" OnCheckedChanged="cbxAutoID_CheckedChanged" /></td></tr>
            <tr><th>日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><th>合计</th><td><asp:TextBox ID="tbxTotalPay" runat="server" Enabled="false"></asp:TextBox></td></tr>
            <tr><th>优惠</th><td><asp:TextBox ID="tbxDiscount" runat="server" AutoPostBack="true" OnTextChanged="tbxDiscount_TextChanged"></asp:TextBox>
                折扣：<asp:DropDownList ID="ddlDiscount" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDiscount_SelectedIndexChanged">
                    <asp:ListItem Value="10">不打折</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem><asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem>
                </asp:DropDownList>.<asp:DropDownList ID="ddlDiscountDecimal" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDiscount_SelectedIndexChanged">
                    <asp:ListItem Value="0">0</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem>
                </asp:DropDownList>折</td></tr>
            <tr id="yhq" runat="server"><th>优惠券</th><td><asp:CheckBox ID="cbxCoupon" runat="server" Text="使用优惠券" Checked="true" AutoPostBack="true" OnCheckedChanged="cbxCoupon_CheckedChanged" /> <asp:DropDownList ID="ddlCoupon" runat="server" DataTextField="AmountOfMoney" DataValueField="CouponID" DataTextFormatString="{0:0.##}" AutoPostBack="true" OnSelectedIndexChanged="ddlCoupon_SelectedIndexChanged"></asp:DropDownList></td></tr>
            <tr><th>应付</th><td><asp:TextBox ID="tbxPayables" runat="server" Enabled="false"></asp:TextBox></td></tr>
            <tr><th>收款方式</th><td><asp:DropDownList ID="ddlPayMethod" runat="server" DataTextField="PayMethodName" DataValueField="PayMethodID" AutoPostBack="true" OnSelectedIndexChanged="ddlPayMethod_SelectedIndexChanged"></asp:DropDownList> <asp:Label ID="labMoneyMsg" runat="server"></asp:Label></td></tr>
            <tr><th>实收</th><td><asp:TextBox ID="tbxThenPaid" runat="server" AutoPostBack="true" OnTextChanged="tbxThenPaid_TextChanged"></asp:TextBox></td></tr>
            <tr><th>找零</th><td><asp:TextBox ID="tbxGiveChange" runat="server"></asp:TextBox> <asp:HyperLink ID="hlkCode" runat="server" Visible="false">支付记录</asp:HyperLink></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <asp:CheckBox ID="cbxSMS" runat="server" Text="发送短信" /></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="确定支付" OnClick="btnPost_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
