<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.StuPayment" %>
<%@ Register Src="~/UserCol/ReportServer.ascx" TagPrefix="uc" TagName="ReportServer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>钱包管理</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:ReportServer ID="ReportServer1" runat="server" />
        <asp:FormView ID="fvStudent" runat="server" DataKeyNames="StudentID">
            <ItemTemplate>
                <p>学员：<%# Eval("StudentName") %>（<%# Eval("StudentID") %>） 钱包余额：<%# Eval("AvailableMoney", "{0:0.00}") %> 信用：<%# Eval("CreditMoney", "{0:0.00}") %> 赠送：<%# Eval("GiveMoney", "{0:0.00}") %></p>
            </ItemTemplate>
        </asp:FormView>
        <div id="divSellInfo" runat="server" visible="false">本次消费：<asp:Label ID="labPayed" runat="server"></asp:Label> <span id="spanMissing" runat="server">尚差 <asp:Label ID="labMissing" runat="server"></asp:Label></span></div>
        <table class="form">
            <tr><th>学员</th><td><asp:Label ID="labStudentID" runat="server"></asp:Label> <asp:Label ID="labStudentName" runat="server"></asp:Label></td></tr>
            <tr><th>类型</th><td><asp:DropDownList ID="ddlPaymentType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlPaymentType_SelectedIndexChanged">
                <asp:ListItem Value="1">交费</asp:ListItem>
                <asp:ListItem Value="2">退费</asp:ListItem>
                <asp:ListItem Value="3">借款</asp:ListItem>
                <asp:ListItem Value="4">扣除借款</asp:ListItem>
                <asp:ListItem Value="7">赠送</asp:ListItem>
                <asp:ListItem Value="8">扣除赠送</asp:ListItem>
                <asp:ListItem Value="12">忽略金额</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><th>收款方式</th><td><asp:DropDownList ID="ddlPayMethod" runat="server" DataTextField="PayMethodName" DataValueField="PayMethodName"></asp:DropDownList></td></tr>
            <tr><th>金额</th><td><asp:TextBox ID="tbxPayMoney" runat="server"></asp:TextBox></td></tr>
            <tr><th>日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr id="trCredit" runat="server" visible="false"><th>还款日期</th><td><asp:TextBox ID="tbxCreditExpiration" runat="server"></asp:TextBox></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr><th>校区</th><td><asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>经办人</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
            <tr><th></th><td><asp:CheckBox ID="cbxSMS" runat="server" Text="发送短信" /></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="PaymentID" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowDeleting="GridView1_RowDeleting" OnRowUpdating="GridView1_RowUpdating" OnRowEditing="GridView1_RowEditing" OnRowDataBound="GridView1_RowDataBound" OnRowCommand="GridView1_RowCommand">
            <Columns>
                <asp:BoundField DataField="PaymentID" HeaderText="单号" ReadOnly="true" />
                <asp:BoundField DataField="PaymentTypeName" HeaderText="类型" ReadOnly="true" />
                <asp:TemplateField HeaderText="金额">
                    <ItemTemplate><%# Eval("PayMoney", "{0:c2}") %></ItemTemplate>
                    <EditItemTemplate> <asp:TextBox ID="tbxPayMoney" runat="server" Text='<%# Eval("PayMoney", "{0:0.##}") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="收款方式">
                    <ItemTemplate><%# Eval("PayMethodName") %></ItemTemplate>
                    <EditItemTemplate> <asp:DropDownList ID="ddlPayMethod" runat="server" DataTextField="PayMethodName" DataValueField="PayMethodName"></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="日期">
                    <ItemTemplate><%# Eval("DateAndTime") %></ItemTemplate>
                    <EditItemTemplate> <asp:TextBox ID="tbxDateAndTime" runat="server" Text='<%# Eval("DateAndTime") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="备注">
                    <ItemTemplate><%# Eval("Remark") %></ItemTemplate>
                    <EditItemTemplate> <asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="还款日期">
                    <ItemTemplate><%# Eval("CreditExpiration", "{0:yyyy-MM-dd}") %></ItemTemplate>
                    <EditItemTemplate> <asp:TextBox ID="tbxCreditExpiration" runat="server" Text='<%# Eval("CreditExpiration", "{0:yyyy-MM-dd}") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="校区">
                    <ItemTemplate><%# Eval("PostSchoolName") %></ItemTemplate>
                    <EditItemTemplate> <asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="TrueName" HeaderText="经办人" ReadOnly="true" />
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
                <asp:TemplateField HeaderText="打印"><ItemTemplate><a href="#" onclick='return __mt_PrintConfirm(<%# Eval("PaymentID") %>);'>打印</a></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <input id="Button1" runat="server" type="button" value="打 印" onclick="window.print();" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
