<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.StuClass" %>
<%@ Register Src="~/UserCol/ReportServer.ascx" TagPrefix="uc" TagName="ReportServer" %>
<%@ Register Src="~/UserCol/ReportControl.ascx" TagPrefix="uc" TagName="ReportControl" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员选班</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <uc:ReportServer ID="ReportServer1" runat="server" />
        <div id="divAddBill" runat="server"><a href='<%= "PostSellBill.aspx?StudentID=" + Request.QueryString["StudentID"] + "&module=" + Request.QueryString["module"] %>'>缴费报班</a></div>
        <div id="divOne" runat="server"><a href='<%# "PostOneClass.aspx?StudentID=" + Request.QueryString["StudentID"] %>'>一对一开班</a></div>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StuClassID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit">
            <Columns>
                <asp:BoundField DataField="StuClassID" HeaderText="选班号" ReadOnly="True" />
                <asp:BoundField DataField="ClassID" HeaderText="班号" ReadOnly="True" />
                <asp:BoundField DataField="ClassName" HeaderText="班级" ReadOnly="True" />
                <asp:BoundField DataField="Lessons" HeaderText="课时" ReadOnly="True" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="UnitPrice" HeaderText="单价" ReadOnly="True" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="DateAndTime" HeaderText="报班日期" ReadOnly="True" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:TemplateField HeaderText="新增/续报">
                    <ItemTemplate><%# VELLEREN.SafeConverter.Items.GetStuClassType(Eval("ContinueReg")) %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlContinueReg" runat="server"><asp:ListItem Value="-1">待定</asp:ListItem><asp:ListItem Value="0">试听</asp:ListItem><asp:ListItem Value="1">新增</asp:ListItem><asp:ListItem Value="2">续报</asp:ListItem></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <uc:ReportControl ID="ReportControl1" runat="server" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
