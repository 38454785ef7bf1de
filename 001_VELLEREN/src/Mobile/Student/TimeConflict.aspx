<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.TimeConflict" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>时间冲突</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="" />
</head>
<body>
    <form id="form1" runat="server">
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
        <div id="noc" runat="server">没有时间冲突。</div>
        <div id="yesc" runat="server">
            <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
                <ItemTemplate>
                    <div class="block"><%# Eval("ClassName") %>：<%# Eval("StartDate", "{0:M月d日}") %>（周<%# GetWeek(Eval("StartDate")) %>）<%# Eval("StartDate", "{0:HH:mm}") %>-<%# EndDate(Eval("EndDate")) %>
                        与 <%# Eval("ConflictClassName") %>：<%# Eval("ConflictStartDate", "{0:M月d日 HH:mm}") %>-<%# EndDate(Eval("ConflictEndDate")) %> 冲突</div>
                </ItemTemplate>
            </asp:Repeater>
            <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" OnRowDataBound="GridView1_RowDataBound">
                <Columns>
                    <asp:TemplateField HeaderText="上课时间"><ItemTemplate><span id="spanDate" runat="server"><%# Eval("StartDate", "{0:M月d日 HH:mm}") %>-<%# EndDate(Eval("EndDate")) %></span></ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="ClassName" HeaderText="班级" />
                </Columns>
            </asp:GridView>
        </div>
    </form>
</body>
</html>
