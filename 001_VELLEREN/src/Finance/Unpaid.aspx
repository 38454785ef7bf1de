<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.Unpaid" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>暂不支付消费单</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
    <script type="text/javascript">
        // 把消费明细移到所选行之下（row 从1计数，cols 为列数）。
        function CreateSubMenu(row, cols) {
            var grid = document.getElementById('GridView1'), items = document.getElementById('divItems');
            if (!grid || !items) return;
            var tr = grid.insertRow(row + 1), td = tr.insertCell(0);
            td.colSpan = cols; td.appendChild(items); items.style.display = '';
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        学员：<asp:TextBox ID="tbxStudentID" runat="server"></asp:TextBox>
        单号：<asp:TextBox ID="tbxBillID" runat="server"></asp:TextBox>
        <asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="BillID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting" OnSelectedIndexChanging="GridView1_SelectedIndexChanging">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate><asp:ImageButton ID="ibnSelect" runat="server" CommandName="Select" ImageUrl='<%# accTheme("node_close.gif") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="BillID" HeaderText="单号" />
                <asp:BoundField DataField="StudentName" HeaderText="学员" />
                <asp:BoundField DataField="SchoolName" HeaderText="校区" />
                <asp:BoundField DataField="Payables" HeaderText="应收" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Arrearage" HeaderText="欠费" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><asp:HyperLink ID="hlkState" runat="server"></asp:HyperLink> <asp:HyperLink ID="hlkCode" runat="server" Text="支付"></asp:HyperLink></ItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <div id="divItems" style="display:none"><asp:GridView ID="gvItems" runat="server" AutoGenerateColumns="False" DataKeyNames="BillItemID">
            <Columns>
                <asp:BoundField DataField="ProductName" HeaderText="项目" />
                <asp:BoundField DataField="UnitPrice" HeaderText="单价" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="Amount" HeaderText="数量" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="UnitName" HeaderText="单位" />
                <asp:BoundField DataField="Discount" HeaderText="优惠" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="TotalPrice" HeaderText="金额" DataFormatString="{0:0.00}" />
            </Columns>
        </asp:GridView></div>
    </form>
</body>
</html>
