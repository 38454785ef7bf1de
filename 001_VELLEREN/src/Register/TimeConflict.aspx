<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.TimeConflict" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>时间冲突</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div id="noc" runat="server">没有上课时间冲突。</div>
        <div id="yesc" runat="server">
            以下上课时间冲突：
            <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="LessonTimeID" OnRowDataBound="GridView1_RowDataBound">
                <Columns>
                    <asp:BoundField DataField="ClassID" HeaderText="班号" />
                    <asp:BoundField DataField="ClassName" HeaderText="班级" />
                    <asp:TemplateField HeaderText="上课时间"><ItemTemplate><span id="spanDate" runat="server"><%# Eval("StartDate", "{0:yyyy-MM-dd HH:mm}") %> - <%# Eval("EndDate", "{0:HH:mm}") %></span></ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="ConflictClassName" HeaderText="冲突班级" />
                    <asp:BoundField DataField="ConflictStartDate" HeaderText="冲突时间" DataFormatString="{0:yyyy-MM-dd HH:mm}" />
                </Columns>
            </asp:GridView>
            <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        </div>
    </form>
</body>
</html>
