<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.ConsultManage.Reply" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>回访</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:FormView ID="fvSubject" runat="server" DataKeyNames="PotentialID">
            <ItemTemplate>
                <h3><%# Eval("PotentialName") %> <asp:HyperLink ID="hlkEdit" runat="server" NavigateUrl='<%# "PostPotential.aspx?PotentialID=" + Eval("PotentialID") %>'>编辑</asp:HyperLink></h3>
                <p>手机：<%# Eval("Phone") %> 电话：<%# Eval("Tel") %> 课程：<%# Eval("CourseName") %> 状态：<%# Eval("StatusName") %> 顾问：<%# Eval("TrueName") %> 回访次数：<%# Eval("ReCount") %> 下次回访：<%# Eval("NextReplyDate", "{0:yyyy-MM-dd}") %></p>
            </ItemTemplate>
        </asp:FormView>
        <asp:DataList ID="DataList1" runat="server" DataKeyField="ReplyID" OnEditCommand="DataList1_EditCommand" OnItemCommand="DataList1_ItemCommand" OnItemDataBound="DataList1_ItemDataBound" OnCancelCommand="DataList1_CancelCommand" OnUpdateCommand="DataList1_UpdateCommand">
            <ItemTemplate>
                <div class="reply"><%# Eval("DateAndTime") %> <%# Eval("TrueName") %> 【<%# Eval("StatusName") %>】 <%# Eval("Content") %>
                    <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit">编辑</asp:LinkButton>
                    <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" OnClientClick="return confirm('确定删除？');">删除</asp:LinkButton></div>
            </ItemTemplate>
            <EditItemTemplate>
                <asp:TextBox ID="dtime" runat="server" Text='<%# Eval("DateAndTime") %>'></asp:TextBox>
                <asp:DropDownList ID="ddlStatus" runat="server" DataTextField="StatusName" DataValueField="StatusID" AutoPostBack="true" OnSelectedIndexChanged="ddlStatus2_SelectedIndexChanged" DataSource='<%# VELLEREN.swq.Cache.GetStatus() %>' SelectedValue='<%# Eval("StatusID") %>'></asp:DropDownList>
                <asp:DropDownList ID="ddlStatusReason" runat="server" DataTextField="StatusReasonName" DataValueField="StatusReasonID"></asp:DropDownList>
                <asp:TextBox ID="tBody" runat="server" TextMode="MultiLine" Text='<%# Eval("Content") %>'></asp:TextBox>
                <asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update">保存</asp:LinkButton>
                <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel">取消</asp:LinkButton>
            </EditItemTemplate>
        </asp:DataList>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <table class="form">
            <tr><th>回访日期</th><td><asp:TextBox ID="tbxDateAndTime" runat="server"></asp:TextBox></td></tr>
            <tr><th>回访结果</th><td><asp:DropDownList ID="ddlStatus" runat="server" DataTextField="StatusName" DataValueField="StatusID" AutoPostBack="true" OnSelectedIndexChanged="ddlStatus_SelectedIndexChanged"></asp:DropDownList>
                原因：<asp:DropDownList ID="ddlStatusReason" runat="server" DataTextField="StatusReasonName" DataValueField="StatusReasonID"></asp:DropDownList></td></tr>
            <tr><th>回访内容</th><td><asp:TextBox ID="tbxContent" runat="server" TextMode="MultiLine" Rows="4"></asp:TextBox></td></tr>
            <tr><th>下次回访</th><td><asp:TextBox ID="tbxNextReplyDate" runat="server"></asp:TextBox></td></tr>
        </table>
        <asp:Button ID="btnSubmit" runat="server" Text="确 定" OnClick="btnSubmit_Click" />
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
