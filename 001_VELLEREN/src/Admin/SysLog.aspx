<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.SysLog" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>系统日志</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        类型：<asp:DropDownList ID="ddlType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Type_SelectedIndexChanged">
            <asp:ListItem Value="0">全部</asp:ListItem>
            <asp:ListItem Value="5">添加</asp:ListItem>
            <asp:ListItem Value="2">修改</asp:ListItem>
            <asp:ListItem Value="3">删除</asp:ListItem>
            <asp:ListItem Value="1">登录</asp:ListItem>
            <asp:ListItem Value="6">查询</asp:ListItem>
            <asp:ListItem Value="4">备份</asp:ListItem>
        </asp:DropDownList>
        员工：<asp:DropDownList ID="ddlUser" runat="server" DataTextField="TrueName" DataValueField="UserID" AutoPostBack="true" OnSelectedIndexChanged="ddlUser_SelectedIndexChanged"></asp:DropDownList>
        日期：<asp:TextBox ID="tbxStartDate" runat="server" Width="90px"></asp:TextBox> 至 <asp:TextBox ID="tbxEndDate" runat="server" Width="90px"></asp:TextBox>
        网址含：<asp:TextBox ID="tbxKey" runat="server"></asp:TextBox>
        <asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" />
        <asp:Button ID="btnException" runat="server" Text="异常日志" OnClick="Button3_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="清空日志" OnClick="btnDelete_Click" OnClientClick="return confirm('确定清空全部系统日志？');" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="SysLogID" OnRowDeleting="GridView1_RowDeleting">
            <Columns>
                <asp:BoundField DataField="SysLogID" HeaderText="编号" />
                <asp:BoundField DataField="TrueName" HeaderText="员工" />
                <asp:BoundField DataField="Remark" HeaderText="内容" />
                <asp:BoundField DataField="IP" HeaderText="IP" />
                <asp:BoundField DataField="SourceURL" HeaderText="网址" />
                <asp:BoundField DataField="DateAndTime" HeaderText="时间" DataFormatString="{0:yyyy-MM-dd HH:mm:ss}" />
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" DeleteText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
    </form>
</body>
</html>
