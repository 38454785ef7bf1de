<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.User.Purview" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>我的权限</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <p><asp:Label ID="labTrueName" runat="server"></asp:Label>　用户组：<asp:Label ID="labUserGroupName" runat="server"></asp:Label>
            <span id="__mt_labBack" runat="server" class="btn btn-default" onclick="history.back()">返回</span></p>
        <asp:Repeater ID="repGroup" runat="server" OnItemDataBound="repGroup_ItemDataBound">
            <ItemTemplate>
                <div id="class1" runat="server" visible='<%# GetGroupVisible((int)Eval("PurviewGroupID")) %>'>
                    <h3><%# Eval("PurviewGroupName") %></h3>
                    <asp:Repeater ID="repRole" runat="server" OnItemDataBound="repRole_ItemDataBound"
                        DataSource='<%# new System.Data.DataView(pd.GetRole(), "PurviewGroupID=" + Eval("PurviewGroupID"), "Orders", System.Data.DataViewRowState.CurrentRows) %>'>
                        <ItemTemplate>
                            <div id="class2" runat="server" visible='<%# GetRoleVisible((int)Eval("RoleID")) %>'>
                                <h4><%# Eval("RoleName") %></h4>
                                <asp:DataList ID="dlPurview" runat="server" RepeatColumns="4" RepeatDirection="Horizontal" OnItemDataBound="dlPurview_ItemDataBound"
                                    DataSource='<%# new System.Data.DataView(pd.GetPurview(), "RoleID=" + Eval("RoleID"), "Orders", System.Data.DataViewRowState.CurrentRows) %>'>
                                    <ItemTemplate>
                                        <asp:Label ID="labImg" runat="server"><%# GetBool((int)Eval("PurviewID"), (string)Eval("PurviewName")) %></asp:Label>
                                    </ItemTemplate>
                                </asp:DataList>
                            </div>
                        </ItemTemplate>
                    </asp:Repeater>
                </div>
            </ItemTemplate>
        </asp:Repeater>
    </form>
</body>
</html>
