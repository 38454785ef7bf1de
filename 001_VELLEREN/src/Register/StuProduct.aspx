<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.StuProduct" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>已购项目</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="BillItemID" OnRowDataBound="GridView1_RowDataBound" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowCommand="GridView1_RowCommand">
            <Columns>
                <asp:TemplateField HeaderText="退">
                    <ItemTemplate><input id="cbxProductID" runat="server" type="checkbox" value='<%# Eval("BillItemID") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="BillID" HeaderText="单号" ReadOnly="True" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" ReadOnly="True" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="ProductName" HeaderText="项目" ReadOnly="True" />
                <asp:TemplateField HeaderText="数量"><ItemTemplate><%# Eval("Amount", "{0:0.##}") %> <%# Eval("UnitName") %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="UnitPrice" HeaderText="单价" ReadOnly="True" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="Discount" HeaderText="优惠" ReadOnly="True" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="TotalPrice" HeaderText="合计" ReadOnly="True" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="BackAmount" HeaderText="已退" ReadOnly="True" DataFormatString="{0:0.##}" />
                <asp:TemplateField HeaderText="新增/续报">
                    <ItemTemplate><%# VELLEREN.SafeConverter.Items.GetStuClassType(Eval("ContinueReg")) %> <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" Text="编辑"></asp:LinkButton></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlContinueReg" runat="server"><asp:ListItem Value="-1">待定</asp:ListItem><asp:ListItem Value="0">试听</asp:ListItem><asp:ListItem Value="1">新增</asp:ListItem><asp:ListItem Value="2">续报</asp:ListItem></asp:DropDownList>
                        <asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" Text="保存"></asp:LinkButton> <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><div id="divState" runat="server"><asp:HyperLink ID="hlkState" runat="server"></asp:HyperLink><asp:LinkButton ID="lbnState" runat="server" CommandName="ChangeState" CommandArgument='<%# Eval("BillItemID") %>'></asp:LinkButton></div></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnBack" runat="server" Text="退 费" OnClick="btnBack_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
