<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.StuFeeItem" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员收费项服务</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StuFeeItemID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="FeeItemName" HeaderText="收费项" />
                <asp:BoundField DataField="StartDate" HeaderText="开始" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="EndDate" HeaderText="结束" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:BoundField DataField="Amount" HeaderText="次数" />
                <asp:BoundField DataField="NextPrice" HeaderText="续费金额" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="Remark" HeaderText="备注" />
                <asp:BoundField DataField="PostSchoolName" HeaderText="报名点" />
                <asp:BoundField DataField="TrueName" HeaderText="录入员" />
                <asp:TemplateField HeaderText="编辑">
                    <ItemTemplate><div id="divEdit" runat="server" class="lab_button_sub"><asp:HyperLink ID="hlkEdit" runat="server" Text="编辑" NavigateUrl='<%# "PostStuFeeItem.aspx?StudentID=" + Eval("StudentID") + "&BillItemID=" + Eval("BillItemID") + "&StuFeeItemID=" + Eval("StuFeeItemID") %>'></asp:HyperLink></div></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="删除">
                    <ItemTemplate><div id="divDelete" runat="server" class="lab_button_sub"><asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton></div></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
