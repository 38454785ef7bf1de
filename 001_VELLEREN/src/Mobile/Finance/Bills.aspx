<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Finance.Bills" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/UserCol/ReportServer.ascx" TagPrefix="uc" TagName="ReportServer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>消费单</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        <uc:ReportServer ID="ReportServer1" runat="server" />
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        单号：<asp:TextBox ID="tbxBillID" runat="server"></asp:TextBox>
        <asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" />
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block">
                    <asp:Panel ID="plItem" runat="server">
                        <asp:LinkButton ID="lbnSelect" runat="server" CommandName="Select" CommandArgument='<%# Eval("BillID") %>'><b><%# Eval("BillID") %></b></asp:LinkButton>
                        <%# Eval("StudentID") %> <%# Eval("StudentName") %> <%# Eval("DateAndTime", "{0:yyyy-MM-dd HH:mm}") %> <%# Eval("TrueName") %>
                        <asp:HyperLink ID="hlkEdit" runat="server" Text="编辑" NavigateUrl='<%# (Eval("BillTypeID").ToString() == "0" ? "PostOutBill" : "PostSellBill") + ".aspx?BillID=" + Eval("BillID") + "&StudentID=" + Eval("StudentID") %>'></asp:HyperLink>
                        <a href="#" onclick='return __mt_PrintConfirm(<%# Eval("BillID") %>);'>打印</a>
                        <span id="divDelete" runat="server" class="lab_button"><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("BillID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton></span>
                    </asp:Panel>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Repeater ID="reItems" runat="server">
            <ItemTemplate>
                <div class="block"><%# Eval("ProductName") %> <%# Eval("UnitPrice", "{0:0.00}") %> × <%# Eval("Amount") %> <%# Eval("UnitName") %></div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
