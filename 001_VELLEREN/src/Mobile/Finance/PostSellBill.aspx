<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Finance.PostSellBill" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/Mobile/User_Col/col_StuControlPanel.ascx" TagPrefix="uc" TagName="col_StuControlPanel" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<%@ Register Src="~/UserCol/ReportServer.ascx" TagPrefix="uc" TagName="ReportServer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>消费单-财务</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <uc:ReportServer ID="ReportServer1" runat="server" />
        <uc:col_StuControlPanel ID="col_StuControlPanel1" runat="server" />
        <uc:Ann ID="Ann1" runat="server" />
        <div class="block">学员：<asp:Label ID="labStudentID" runat="server"></asp:Label> <asp:Label ID="labStudentName" runat="server"></asp:Label> <asp:Label ID="labArrearsTip" runat="server"></asp:Label></div>
        <table class="form">
            <tr><th>单号</th><td><asp:TextBox ID="tbxBillID" runat="server"></asp:TextBox></td></tr>
            <tr><th>日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><th>条码</th><td><asp:TextBox ID="tbxBarcode" runat="server"></asp:TextBox></td></tr>
            <tr><th>类别</th><td><asp:DropDownList ID="ddlProductType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlProductType_SelectedIndexChanged">
                <asp:ListItem Value="0$0">请选择</asp:ListItem>
                <asp:ListItem Value="1$0">课程</asp:ListItem>
                <asp:ListItem Value="2$0">其他费用</asp:ListItem>
                <asp:ListItem Value="8$0">商品</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><th>产品</th><td><asp:DropDownList ID="ddlProduct" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlProduct_SelectedIndexChanged"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlProduct" /></td></tr>
            <tr><th>数量</th><td><asp:TextBox ID="tbxAmount" runat="server" AutoPostBack="true" OnTextChanged="tbxAmount_TextChanged"></asp:TextBox> <asp:Label ID="labUnitName" runat="server"></asp:Label></td></tr>
            <tr><th>单价</th><td><asp:TextBox ID="tbxUnitPrice" runat="server"></asp:TextBox></td></tr>
            <tr id="trSto" runat="server" visible="false"><th>仓库</th><td><asp:DropDownList ID="ddlStoreroom" runat="server" DataTextField="StoreroomName" DataValueField="StoreroomID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnAddItem" runat="server" Text="增 加" OnClick="btnAddItem_Click" />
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
        <table class="form">
            <tr><th>总额</th><td><asp:TextBox ID="tbxTotalPay" runat="server" ReadOnly="true"></asp:TextBox></td></tr>
            <tr><th>优惠</th><td><asp:TextBox ID="tbxFavourable" runat="server" AutoPostBack="true" OnTextChanged="tbxFavourable_TextChanged"></asp:TextBox>
                <asp:DropDownList ID="ddlDiscount" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDiscount_SelectedIndexChanged">
                    <asp:ListItem Value="10">不打折</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem><asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem>
                </asp:DropDownList>.<asp:DropDownList ID="ddlDiscountDecimal" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDiscount_SelectedIndexChanged">
                    <asp:ListItem Value="0">0</asp:ListItem><asp:ListItem Value="1">1</asp:ListItem><asp:ListItem Value="2">2</asp:ListItem><asp:ListItem Value="3">3</asp:ListItem><asp:ListItem Value="4">4</asp:ListItem><asp:ListItem Value="5">5</asp:ListItem><asp:ListItem Value="6">6</asp:ListItem><asp:ListItem Value="7">7</asp:ListItem><asp:ListItem Value="8">8</asp:ListItem><asp:ListItem Value="9">9</asp:ListItem>
                </asp:DropDownList>折</td></tr>
            <tr><th>应收</th><td><asp:TextBox ID="tbxPayed" runat="server"></asp:TextBox> <span id="spanAcc" runat="server" visible="false">余额不足，差 <asp:Label ID="labMissing" runat="server"></asp:Label> <asp:HyperLink ID="hlkPayment" runat="server" Text="充值"></asp:HyperLink></span></td></tr>
            <tr><th></th><td><asp:CheckBox ID="cbxInstant" runat="server" Text="立即付款" /></td></tr>
            <tr><th>付款方式</th><td><asp:DropDownList ID="ddlPayMethod" runat="server" DataTextField="PayMethodName" DataValueField="PayMethodName"></asp:DropDownList></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr><th></th><td><asp:CheckBox ID="cbxSMS" runat="server" Text="发送短信" /></td></tr>
            <tr><th>报名点</th><td><asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
