<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.StuServiceSub" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>其它服务处理</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <div id="divSellInfo" runat="server" visible="false"><span id="spanMissing" runat="server"><asp:Label ID="labMissing" runat="server"></asp:Label></span></div>
        <table class="form">
            <tr><th>服务</th><td><asp:Label ID="labOtherFeeName" runat="server"></asp:Label></td></tr>
            <tr><th>类型</th><td><asp:RadioButtonList ID="rblType" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="rblType_SelectedIndexChanged"><asp:ListItem Value="0">退费</asp:ListItem><asp:ListItem Value="1">使用</asp:ListItem></asp:RadioButtonList></td></tr>
            <tr id="trEndDate" runat="server"><th>结束日期</th><td><asp:TextBox ID="tbxEndDate" runat="server"></asp:TextBox></td></tr>
            <tr id="trAmount" runat="server"><th>次数</th><td><asp:TextBox ID="tbxAmount" runat="server" AutoPostBack="true" OnTextChanged="tbxAmount_TextChanged"></asp:TextBox></td></tr>
            <tr id="trBackPrice" runat="server"><th>退费金额</th><td><asp:TextBox ID="tbxBackPrice" runat="server"></asp:TextBox> <asp:Label ID="labAveragePrice" runat="server"></asp:Label></td></tr>
            <tr><th>日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox></td></tr>
            <tr><th>校区</th><td><asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>录入员</th><td><asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="btnSave" runat="server" Text="保 存" OnClick="btnSave_Click" />
        <span id="Label1" runat="server">服务流水</span>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StuServiceSubID" OnRowDataBound="GridView1_RowDataBound" OnRowCommand="GridView1_RowCommand" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:TemplateField HeaderText="类型"><ItemTemplate><%# (int)Eval("SubType") == 0 ? "退费" : "使用" %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Amount" HeaderText="数量" ReadOnly="True" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="NextPrice" HeaderText="金额" ReadOnly="True" DataFormatString="{0:0.##}" />
                <asp:TemplateField HeaderText="日期">
                    <ItemTemplate><%# Eval("DateAndTime", "{0:yyyy-MM-dd HH:mm}") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxDateAndTime" runat="server" Text='<%# Eval("DateAndTime") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="备注">
                    <ItemTemplate><%# Eval("Remark") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="校区">
                    <ItemTemplate><%# Eval("PostSchoolName") %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlPostSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="TrueName" HeaderText="录入员" ReadOnly="True" />
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
