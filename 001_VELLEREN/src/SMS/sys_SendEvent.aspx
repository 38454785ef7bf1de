<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.SMS.sys_SendEvent" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>短信事件</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        模板方式：<asp:DropDownList ID="ddlMBType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlMBType_SelectedIndexChanged"><asp:ListItem Value="0">按事件内容</asp:ListItem><asp:ListItem Value="1">按短信模板</asp:ListItem></asp:DropDownList>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="SendEventID" OnRowDataBound="GridView1_RowDataBound" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit">
            <Columns>
                <asp:BoundField DataField="SendEventID" HeaderText="编号" ReadOnly="True" />
                <asp:BoundField DataField="SendEventName" HeaderText="事件" />
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><%# Eval("LockState").ToString() == "1" ? "发送" : "不发送" %></ItemTemplate>
                    <EditItemTemplate><asp:DropDownList ID="ddlLockState" runat="server" SelectedValue='<%# Bind("LockState") %>'><asp:ListItem Value="1">发送</asp:ListItem><asp:ListItem Value="0">不发送</asp:ListItem></asp:DropDownList></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="内容">
                    <ItemTemplate><%# Eval("Content") %></ItemTemplate>
                    <EditItemTemplate>
                        <asp:TextBox ID="tbxContent" runat="server" TextMode="MultiLine" Rows="3" Width="300px" Text='<%# Bind("Content") %>'></asp:TextBox><span id="msg2"></span>
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="MinAmount" HeaderText="最小数量" />
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
