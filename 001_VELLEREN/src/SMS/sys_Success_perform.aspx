<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.SMS.sys_Success" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>发送成功</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnClear" runat="server" Text="清 空" OnClick="btnClear_Click" OnClientClick="return confirm('确定清空发送成功的短信吗？');" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="SendLogID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="TargetNo" HeaderText="号码" />
                <asp:BoundField DataField="ClientName" HeaderText="接收人" />
                <asp:BoundField DataField="Content" HeaderText="内容" />
                <asp:BoundField DataField="SendTime" HeaderText="发送时间" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
                <asp:BoundField DataField="TrueName" HeaderText="发送人" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
