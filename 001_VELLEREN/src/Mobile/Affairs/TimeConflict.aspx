<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Affairs.TimeConflict" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>时间冲突</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div id="noc" runat="server" class="block">没有时间冲突。</div>
        <div id="yesc" runat="server">
            <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
                <ItemTemplate>
                    <div class="block">
                        <b><%# Eval("ClassName") %></b> 周<%# GetWeek(Eval("StartDate")) %> <%# Eval("StartDate", "{0:yyyy-MM-dd HH:mm}") %>-<%# EndDate(Eval("EndDate")) %>
                        与 <b><%# Eval("ConflictClassName") %></b> 周<%# GetWeek(Eval("ConflictStartDate")) %> <%# Eval("ConflictStartDate", "{0:yyyy-MM-dd HH:mm}") %>-<%# EndDate(Eval("ConflictEndDate")) %> 时间冲突
                    </div>
                </ItemTemplate>
            </asp:Repeater>
        </div>
        <span id="__mt_labBack" runat="server" class="back"></span>
    </form>
</body>
</html>
