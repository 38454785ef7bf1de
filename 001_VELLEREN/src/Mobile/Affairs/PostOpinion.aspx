<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Affairs.PostOpinion" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<%@ Register Src="~/UserCol/Progress.ascx" TagPrefix="uc" TagName="Progress" %>
<%@ Register Src="~/UserCol/Dictionary.ascx" TagPrefix="uc" TagName="Dictionary" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>学员评价</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <uc:col_Header ID="col_Header1" runat="server" />
        <div class="block">学员：<asp:Literal ID="litStudentID" runat="server"></asp:Literal> <asp:Literal ID="litStudentName" runat="server"></asp:Literal> <uc:Progress ID="Progress1" runat="server" /></div>
        <table class="form">
            <tr><th>出勤</th><td><asp:TextBox ID="tbxFactCount" runat="server" Enabled="false"></asp:TextBox></td></tr>
            <tr><th>迟到</th><td><asp:TextBox ID="tbxLateCount" runat="server" Enabled="false"></asp:TextBox></td></tr>
            <tr><th>早退</th><td><asp:TextBox ID="tbxAdvanceCount" runat="server" Enabled="false"></asp:TextBox></td></tr>
            <tr><th>缺勤</th><td><asp:TextBox ID="tbxTruancyCount" runat="server" Enabled="false"></asp:TextBox></td></tr>
            <tr><th>请假</th><td><asp:TextBox ID="tbxLeaveCount" runat="server" Enabled="false"></asp:TextBox></td></tr>
            <tr><th>补课</th><td><asp:TextBox ID="tbxFillCount" runat="server" Enabled="false"></asp:TextBox></td></tr>
            <tr><th>评价日期</th><td><asp:TextBox ID="tbxOpinionDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>总分</th><td><asp:TextBox ID="tbxScore" runat="server"></asp:TextBox></td></tr>
            <tr><th><asp:Literal ID="Literal1" runat="server" Text="分数1"></asp:Literal></th><td><asp:TextBox ID="tbxScore1" runat="server"></asp:TextBox></td></tr>
            <tr><th><asp:Literal ID="Literal2" runat="server" Text="分数2"></asp:Literal></th><td><asp:TextBox ID="tbxScore2" runat="server"></asp:TextBox></td></tr>
            <tr><th><asp:Literal ID="Literal3" runat="server" Text="分数3"></asp:Literal></th><td><asp:TextBox ID="tbxScore3" runat="server"></asp:TextBox></td></tr>
            <tr><th><asp:Literal ID="Literal4" runat="server" Text="分数4"></asp:Literal></th><td><asp:TextBox ID="tbxScore4" runat="server"></asp:TextBox></td></tr>
            <tr><th><asp:Literal ID="Literal5" runat="server" Text="分数5"></asp:Literal></th><td><asp:TextBox ID="tbxScore5" runat="server"></asp:TextBox></td></tr>
        </table>
        <div class="block">
            评分项目 <asp:TextBox ID="tbxScoreName" runat="server"></asp:TextBox> 分数 <asp:TextBox ID="tbxSubScore" runat="server"></asp:TextBox> 备注 <asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox>
            <asp:Button ID="btnAddItem" runat="server" Text="增 加" OnClick="btnAddItem_Click" />
        </div>
        <asp:Repeater ID="repBlock" runat="server" OnItemCommand="repBlock_ItemCommand" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block">
                    <asp:Panel ID="plItem" runat="server">
                        <b><%# Eval("ScoreName") %></b> <%# Eval("Score", "{0:0.##}") %> <%# Eval("DateAndTime", "{0:yyyy-MM-dd}") %> <%# Eval("Remark") %>
                        <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" CommandArgument='<%# Eval("ScoreID") %>' Text="编辑"></asp:LinkButton>
                        <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("ScoreID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                    </asp:Panel>
                    <asp:Panel ID="plEdit" runat="server">
                        <asp:TextBox ID="tbxScoreName" runat="server" Text='<%# Eval("ScoreName") %>'></asp:TextBox>
                        <asp:TextBox ID="tbxScore" runat="server" Text='<%# Eval("Score", "{0:0.##}") %>'></asp:TextBox>
                        <asp:TextBox ID="tbxDateAndTime" runat="server" Text='<%# Eval("DateAndTime") %>'></asp:TextBox>
                        <asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox>
                        <asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" CommandArgument='<%# Eval("ScoreID") %>' Text="确定"></asp:LinkButton>
                        <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton>
                    </asp:Panel>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <table class="form">
            <tr><th>等级</th><td><asp:DropDownList ID="ddlGrade" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem>优</asp:ListItem><asp:ListItem>良</asp:ListItem><asp:ListItem>中</asp:ListItem><asp:ListItem>差</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>证书名称</th><td><asp:TextBox ID="tbxCertName" runat="server"></asp:TextBox></td></tr>
            <tr><th>证书编号</th><td><asp:TextBox ID="tbxCertNumber" runat="server"></asp:TextBox></td></tr>
            <tr><th>评语</th><td><asp:TextBox ID="tbxOpinion" runat="server" TextMode="MultiLine"></asp:TextBox></td></tr>
        </table>
        <asp:Button ID="btnSubmit" runat="server" Text="保 存" OnClick="btnSubmit_Click" />
        <span id="__mt_labBack" runat="server" class="back"></span>
        <asp:UpdatePanel ID="up" runat="server"><ContentTemplate><uc:Dictionary ID="Dictionary1" runat="server" /></ContentTemplate></asp:UpdatePanel>
    </form>
</body>
</html>
