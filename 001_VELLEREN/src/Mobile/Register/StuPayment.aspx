<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Register.StuPayment" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/Mobile/User_Col/col_StuControlPanel.ascx" TagPrefix="uc" TagName="col_StuControlPanel" %>
<%@ Register Src="~/UserCol/ReportServer.ascx" TagPrefix="uc" TagName="ReportServer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>学员钱包</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <uc:ReportServer ID="ReportServer1" runat="server" />
        <uc:col_StuControlPanel ID="col_StuControlPanel1" runat="server" />
        <asp:FormView ID="fvStudent" runat="server" DataKeyNames="StudentID">
            <ItemTemplate>
                <asp:Image ID="imgPhoto" runat="server" Width="60" />
                <p><%# Eval("StudentName") %>（<%# Eval("StudentID") %>） 钱包余额：<%# Eval("AvailableMoney", "{0:0.00}") %> 信用：<%# Eval("CreditMoney", "{0:0.00}") %> 赠送：<%# Eval("GiveMoney", "{0:0.00}") %></p>
            </ItemTemplate>
        </asp:FormView>
        <asp:FormView ID="FormView1" runat="server"></asp:FormView>
        <div id="divSellInfo" runat="server" visible="false">本次消费 <asp:Label ID="labPayed" runat="server"></asp:Label><span id="spanMissing" runat="server">，余额尚差 <asp:Label ID="labMissing" runat="server"></asp:Label></span></div>
        <table class="form">
            <tr><th>学员</th><td><asp:Label ID="labStudentID" runat="server"></asp:Label> <asp:Label ID="labStudentName" runat="server"></asp:Label></td></tr>
            <tr><th>类型</th><td><asp:DropDownList ID="ddlPaymentType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlPaymentType_SelectedIndexChanged">
                <asp:ListItem Value="1">交费</asp:ListItem>
                <asp:ListItem Value="2">退费</asp:ListItem>
                <asp:ListItem Value="3">借款</asp:ListItem>
                <asp:ListItem Value="4">扣除借款</asp:ListItem>
                <asp:ListItem Value="7">赠送</asp:ListItem>
                <asp:ListItem Value="8">扣除赠送</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><th>收款方式</th><td><asp:DropDownList ID="ddlPayMethod" runat="server" DataTextField="PayMethodName" DataValueField="PayMethodID"></asp:DropDownList></td></tr>
            <tr><th>金额</th><td><asp:TextBox ID="tbxPayMoney" runat="server"></asp:TextBox></td></tr>
            <tr><th>日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr id="trCredit" runat="server" visible="false"><th>还款日期</th><td><asp:TextBox ID="tbxCreditExpiration" runat="server"></asp:TextBox></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr><th>校区</th><td><asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>经办人</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
            <tr><th></th><td><asp:CheckBox ID="cbxSMS" runat="server" Text="发送短信" /></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block">
                    <asp:Panel ID="plItem" runat="server">
                        <b><%# Eval("PaymentTypeName") %></b> <%# Eval("PayMoney", "{0:0.00}") %> <%# Eval("PayMethodName") %> <%# Eval("DateAndTime") %> <%# Eval("Remark") %>
                        <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" CommandArgument='<%# Eval("PaymentID") %>' Text="编辑"></asp:LinkButton>
                        <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("PaymentID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                        <a href="#" onclick='return __mt_PrintConfirm(<%# Eval("PaymentID") %>);'>打印</a>
                    </asp:Panel>
                    <asp:Panel ID="plEdit" runat="server">
                        <asp:TextBox ID="tbxPayMoney" runat="server" Text='<%# Eval("PayMoney", "{0:0.##}") %>'></asp:TextBox>
                        <asp:DropDownList ID="ddlPayMethod" runat="server" DataTextField="PayMethodName" DataValueField="PayMethodID"></asp:DropDownList>
                        <asp:TextBox ID="tbxDateAndTime" runat="server" Text='<%# Eval("DateAndTime") %>'></asp:TextBox>
                        <asp:TextBox ID="tbxCreditExpiration" runat="server" Text='<%# Eval("CreditExpiration") %>'></asp:TextBox>
                        <asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox>
                        <asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
                        <asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" CommandArgument='<%# Eval("PaymentID") %>' Text="保存"></asp:LinkButton>
                        <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton>
                    </asp:Panel>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"></span>
        <input id="Button1" runat="server" type="button" value="返 回" onclick="history.back();" />
    </form>
</body>
</html>
