<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.GoPayment" %>
<%@ Register Src="~/UserCol/ReportServer.ascx" TagPrefix="uc" TagName="ReportServer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>支付记录</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:ReportServer ID="ReportServer1" runat="server" />
        <div id="divSellInfo" runat="server" visible="false">
            学员：<asp:Label ID="labStudentID" runat="server"></asp:Label> <asp:Label ID="labStudentName" runat="server"></asp:Label>
            账单：<asp:Label ID="labBillID" runat="server"></asp:Label>
            应付：<asp:Label ID="labPayables" runat="server"></asp:Label>
            已付：<asp:Label ID="labPayed" runat="server"></asp:Label>
            <asp:Label ID="labArrears" runat="server"></asp:Label>
            钱包余额：<asp:Label ID="labAvailable" runat="server"></asp:Label>
        </div>
        <table class="form">
            <tr><th>收款方式</th><td><asp:DropDownList ID="ddlPayMethod" runat="server" DataTextField="PayMethodName" DataValueField="PayMethodID"></asp:DropDownList></td></tr>
            <tr><th>金额</th><td><asp:TextBox ID="tbxPayMoney" runat="server"></asp:TextBox></td></tr>
            <tr><th>日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr id="trCredit" runat="server" visible="false"><th>还款日期</th><td><asp:TextBox ID="tbxCreditExpiration" runat="server"></asp:TextBox></td></tr>
            <tr><th>校区</th><td><asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>经办人</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
            <tr><th></th><td><asp:CheckBox ID="cbxSMS" runat="server" Text="发送短信" /></td></tr>
        </table>
        <asp:Button ID="btnPost" runat="server" Text="收 款" OnClick="btnPost_Click" />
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
                    <EditItemTemplate> <asp:DropDownList ID="ddlPayMethod" runat="server" DataTextField="PayMethodName" DataValueField="PayMethodID"></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="日期">
                    <ItemTemplate><%# Eval("DateAndTime") %></ItemTemplate>
                    <EditItemTemplate> <asp:TextBox ID="tbxDateAndTime" runat="server" Text='<%# Eval("DateAndTime") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="备注">
                    <ItemTemplate><%# Eval("Remark") %></ItemTemplate>
                    <EditItemTemplate> <asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox></EditItemTemplate>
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
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
