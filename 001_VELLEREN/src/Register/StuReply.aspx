<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.StuReply" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员跟进</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:FormView ID="fvSubject" runat="server" DataKeyNames="StudentID">
            <ItemTemplate><p>学员：<%# Eval("StudentName") %>（<%# Eval("StudentID") %>） 手机：<%# Eval("Phone") %> 下次回访：<%# Eval("NextReplyDate", "{0:yyyy-MM-dd}") %></p></ItemTemplate>
        </asp:FormView>
        <asp:DataList ID="DataList1" runat="server" DataKeyField="StuReplyID" OnEditCommand="DataList1_EditCommand" OnItemCommand="DataList1_ItemCommand" OnItemDataBound="DataList1_ItemDataBound" OnCancelCommand="DataList1_CancelCommand" OnUpdateCommand="DataList1_UpdateCommand">
            <ItemTemplate>
                <div class="block">
                    <b><%# Eval("TrueName") %></b> <%# Eval("DateAndTime", "{0:yyyy-MM-dd HH:mm}") %> <%# Eval("PostSchoolName") %><br />
                    <%# Eval("Content") %>
                    <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" Text="编辑"></asp:LinkButton>
                    <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                </div>
            </ItemTemplate>
            <EditItemTemplate>
                <div class="block">
                    <asp:TextBox ID="dtime" runat="server" Text='<%# Eval("DateAndTime") %>'></asp:TextBox>
                    <asp:DropDownList ID="ddlStatus" runat="server" Visible="false"></asp:DropDownList><br />
                    <asp:TextBox ID="tBody" runat="server" TextMode="MultiLine" Rows="3" Columns="60" Text='<%# Eval("Content") %>'></asp:TextBox>
                    <asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" Text="保存"></asp:LinkButton>
                    <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton>
                </div>
            </EditItemTemplate>
        </asp:DataList>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <table class="form">
            <tr><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><th>内容</th><td><asp:TextBox ID="tbxContent" runat="server" TextMode="MultiLine" Rows="4" Columns="60"></asp:TextBox></td></tr>
            <tr><th>下次回访</th><td><asp:TextBox ID="tbxNextReplyDate" runat="server"></asp:TextBox></td></tr>
        </table>
        <asp:Button ID="btnSubmit" runat="server" Text="保 存" OnClick="btnSubmit_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
