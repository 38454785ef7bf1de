<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.Attend" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>课次学费消耗</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="labAll" runat="server"></asp:Label>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="AttendID">
            <Columns>
                <asp:BoundField DataField="StudentID" HeaderText="学号" />
                <asp:BoundField DataField="StudentName" HeaderText="学员" />
                <asp:TemplateField HeaderText="考勤"><ItemTemplate><%# VELLEREN.SafeConverter.Items.GetAtState(Eval("AtStateID")) %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="CurrentLessons" HeaderText="课时" DataFormatString="{0:0.##}" />
                <asp:BoundField DataField="Price" HeaderText="消耗学费" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="SignOn" HeaderText="签到" DataFormatString="{0:HH:mm}" />
                <asp:BoundField DataField="SignOut" HeaderText="签退" DataFormatString="{0:HH:mm}" />
                <asp:BoundField DataField="Remark" HeaderText="备注" />
            </Columns>
        </asp:GridView>
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
