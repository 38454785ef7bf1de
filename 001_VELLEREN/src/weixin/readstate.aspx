<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.weixin.readstate" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>阅读情况</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <span id="__mt_labBack" runat="server" class="back"><a href="msglist.aspx">返回</a></span>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False">
            <Columns>
                <asp:BoundField DataField="CID" HeaderText="编号" />
                <asp:BoundField DataField="OpenID" HeaderText="微信" />
                <asp:BoundField DataField="DateAndTime" HeaderText="首次阅读" />
                <asp:BoundField DataField="LastTime" HeaderText="最后阅读" />
                <asp:BoundField DataField="Reads" HeaderText="次数" />
                <asp:BoundField DataField="Level" HeaderText="评分" />
                <asp:BoundField DataField="Content" HeaderText="回复" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
