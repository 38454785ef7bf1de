<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Finance.Payments" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>收支</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        编号：<asp:TextBox ID="tbxPaymentID" runat="server"></asp:TextBox>
        <asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" />
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block">
                    <asp:Panel ID="plItem" runat="server">
                        <b><%# Eval("PaymentID") %></b> <%# Eval("StudentID") %> <%# Eval("StudentName") %> <%# Eval("PaymentTypeName") %> <%# Eval("PayMethodName") %>
                        <%# Eval("PayMoney", "{0:0.00}") %> <%# Eval("DateAndTime", "{0:yyyy-MM-dd}") %> <%# Eval("PostSchoolName") %> <%# Eval("TrueName") %> <%# Eval("Remark") %>
                        <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" CommandArgument='<%# Eval("PaymentID") %>' Text="编辑"></asp:LinkButton>
                        <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("PaymentID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                    </asp:Panel>
                    <asp:Panel ID="plEdit" runat="server">
                        金额：<asp:TextBox ID="tbxPayMoney" runat="server" Enabled="false" Text='<%# Eval("PayMoney", "{0:0.00}") %>'></asp:TextBox>
                        付款方式：<asp:DropDownList ID="ddlPayMethod" runat="server" DataTextField="PayMethodName" DataValueField="PayMethodID"></asp:DropDownList>
                        日期：<asp:TextBox ID="tbxDateAndTime" runat="server" Text='<%# Eval("DateAndTime") %>'></asp:TextBox>
                        有效期：<asp:TextBox ID="tbxCreditExpiration" runat="server" Text='<%# Eval("CreditExpiration", "{0:yyyy-MM-dd}") %>'></asp:TextBox>
                        校区：<asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
                        备注：<asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox>
                        <asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" CommandArgument='<%# Eval("PaymentID") %>' Text="保存"></asp:LinkButton>
                        <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton>
                    </asp:Panel>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
