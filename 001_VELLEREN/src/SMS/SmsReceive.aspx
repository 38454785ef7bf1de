<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.SMS.sys_SmsReceive" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>接收短信</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:Button ID="btnDownSMS" runat="server" Text="下载短信" OnClick="btnDownSMS_Click" />
        <asp:Button ID="btnClear" runat="server" Text="清 空" OnClick="btnClear_Click" OnClientClick="return confirm('确定清空下载的短信吗？');" />
        <asp:Label ID="labMsg" runat="server"></asp:Label>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="SMSID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="Mobile" HeaderText="号码" />
                <asp:BoundField DataField="ClientName" HeaderText="发送人" />
                <asp:BoundField DataField="Msg" HeaderText="内容" />
                <asp:BoundField DataField="RepTime" HeaderText="时间" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
                <asp:BoundField DataField="TrueName" HeaderText="员工" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
