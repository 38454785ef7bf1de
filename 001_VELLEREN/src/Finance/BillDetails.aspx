<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.BillDetails" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员消费明细</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        <asp:DropDownList ID="ddlYear" runat="server"></asp:DropDownList>年
        <asp:DropDownList ID="ddlMonth" runat="server">
            <asp:ListItem Value="1">1月</asp:ListItem>
            <asp:ListItem Value="2">2月</asp:ListItem>
            <asp:ListItem Value="3">3月</asp:ListItem>
            <asp:ListItem Value="4">4月</asp:ListItem>
            <asp:ListItem Value="5">5月</asp:ListItem>
            <asp:ListItem Value="6">6月</asp:ListItem>
            <asp:ListItem Value="7">7月</asp:ListItem>
            <asp:ListItem Value="8">8月</asp:ListItem>
            <asp:ListItem Value="9">9月</asp:ListItem>
            <asp:ListItem Value="10">10月</asp:ListItem>
            <asp:ListItem Value="11">11月</asp:ListItem>
            <asp:ListItem Value="12">12月</asp:ListItem>
        </asp:DropDownList>
        类型：<asp:DropDownList ID="ddlType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlType_SelectedIndexChanged">
            <asp:ListItem Value="0">全部</asp:ListItem>
            <asp:ListItem Value="1">欠费</asp:ListItem>
            <asp:ListItem Value="2">多次支付</asp:ListItem>
            <asp:ListItem Value="3">钱包支付</asp:ListItem>
        </asp:DropDownList>
        <asp:DropDownList ID="ddlLeState" runat="server" Visible="false"></asp:DropDownList>
        学号：<asp:TextBox ID="tbxStudentID" runat="server" Width="80px"></asp:TextBox>
        姓名：<asp:TextBox ID="tbxStudentName" runat="server" Width="80px"></asp:TextBox>
        <asp:Button ID="btnSelect" runat="server" Text="查 询" OnClick="btnSelect_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="BillItemID" OnRowDataBound="GridView1_RowDataBound" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit">
            <Columns>
                <asp:BoundField DataField="BillID" HeaderText="单号" ReadOnly="true" />
                <asp:TemplateField HeaderText="学员">
                    <ItemTemplate><a href="javascript:void(0)" onclick="<%# url((int)Eval("StudentID"), Eval("BillID")) %>"><%# Eval("StudentName") %></a></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="项目">
                    <ItemTemplate><%# Eval("ProductName") %><%# ContinueReg(Eval("ContinueReg"), Eval("ProductType"), Eval("BillTypeID")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="Amount" HeaderText="数量" DataFormatString="{0:0.##}" ReadOnly="true" />
                <asp:BoundField DataField="UnitPrice" HeaderText="单价" DataFormatString="{0:0.00}" ReadOnly="true" />
                <asp:BoundField DataField="Payables" HeaderText="应收" DataFormatString="{0:0.00}" ReadOnly="true" />
                <asp:BoundField DataField="Arrearage" HeaderText="欠费" DataFormatString="{0:0.00}" ReadOnly="true" />
                <asp:TemplateField HeaderText="业绩">
                    <ItemTemplate><a href='Cake.aspx?BillItemID=<%# Eval("BillItemID") %>&amp;profit=<%# Eval("Profit", "{0:0.00}") %>' title="业绩分配"><%# GetCakePer(Eval("CakeMoney"), Eval("Profit")) %></a></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxProfit" runat="server" Width="60px" Text='<%# Eval("Profit", "{0:0.00}") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="备注">
                    <ItemTemplate><%# Eval("BIRemark") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("BIRemark") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" DataFormatString="{0:yyyy-MM-dd}" ReadOnly="true" />
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
