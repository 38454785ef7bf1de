<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.Topic" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>消息</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body id="body" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="upMsgs" runat="server"><ContentTemplate>
            <div id="divNullMsg" runat="server">没有消息。</div>
            <asp:Repeater ID="repBlock" runat="server">
                <ItemTemplate>
                    <div class="block"><img src='<%# ShowUserFace(Eval("FriendFace").ToString()) %>' alt="" width="32" />
                        <%# Eval("FriendName") %> <%# Eval("LastPostTime", "{0:M月d日 HH:mm}") %>（<%# Eval("NewCount") %>）<br /><%# Eval("LastContent") %></div>
                </ItemTemplate>
            </asp:Repeater>
            <asp:Button ID="btnUpdate" runat="server" Text="刷 新" OnClick="btnUpdate_Click" />
        </ContentTemplate></asp:UpdatePanel>
    </form>
</body>
</html>
