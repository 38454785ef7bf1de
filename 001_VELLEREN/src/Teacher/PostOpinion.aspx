<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Teacher.PostOpinion" %>
<%@ Register Src="~/UserCol/Dictionary.ascx" TagPrefix="uc" TagName="Dictionary" %>
<%@ Register Src="~/UserCol/Progress.ascx" TagPrefix="uc" TagName="Progress" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员评语</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <table class="form">
            <tr><th>学员</th><td><asp:TextBox ID="tbxStudentID" runat="server" Enabled="false" Width="60px"></asp:TextBox> <asp:Literal ID="litStudentName" runat="server"></asp:Literal></td></tr>
            <tr><th>上课进度</th><td><uc:Progress ID="Progress1" runat="server" /></td></tr>
            <tr><th>迟到</th><td><asp:TextBox ID="tbxLateCount" runat="server" Width="40px"></asp:TextBox> 早退 <asp:TextBox ID="tbxAdvanceCount" runat="server" Width="40px"></asp:TextBox>
                旷课 <asp:TextBox ID="tbxTruancyCount" runat="server" Width="40px"></asp:TextBox> 请假 <asp:TextBox ID="tbxLeaveCount" runat="server" Width="40px"></asp:TextBox>
                补课 <asp:TextBox ID="tbxFillCount" runat="server" Width="40px"></asp:TextBox> 出勤率 <asp:TextBox ID="tbxAttendance" runat="server" Width="50px"></asp:TextBox>%</td></tr>
            <tr><th>评语日期</th><td><asp:TextBox ID="tbxOpinionDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>总分</th><td><asp:TextBox ID="tbxScore" runat="server" Width="60px"></asp:TextBox></td></tr>
            <tr><th><asp:Literal ID="Literal1" runat="server" Text="分项一"></asp:Literal></th><td><asp:TextBox ID="tbxScore1" runat="server" Width="60px"></asp:TextBox></td></tr>
            <tr><th><asp:Literal ID="Literal2" runat="server" Text="分项二"></asp:Literal></th><td><asp:TextBox ID="tbxScore2" runat="server" Width="60px"></asp:TextBox></td></tr>
            <tr><th><asp:Literal ID="Literal3" runat="server" Text="分项三"></asp:Literal></th><td><asp:TextBox ID="tbxScore3" runat="server" Width="60px"></asp:TextBox></td></tr>
            <tr><th><asp:Literal ID="Literal4" runat="server" Text="分项四"></asp:Literal></th><td><asp:TextBox ID="tbxScore4" runat="server" Width="60px"></asp:TextBox></td></tr>
            <tr><th><asp:Literal ID="Literal5" runat="server" Text="分项五"></asp:Literal></th><td><asp:TextBox ID="tbxScore5" runat="server" Width="60px"></asp:TextBox></td></tr>
        </table>
        <asp:UpdatePanel ID="up" runat="server">
            <ContentTemplate>
                成绩项：<asp:TextBox ID="tbxScoreName" runat="server"></asp:TextBox>
                分数：<asp:TextBox ID="tbxSubScore" runat="server" Width="60px"></asp:TextBox>
                备注：<asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox>
                <asp:Button ID="btnAddItem" runat="server" Text="添 加" OnClick="btnAddItem_Click" />
                <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="ScoreID" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowDeleting="GridView1_RowDeleting">
                    <Columns>
                        <asp:TemplateField HeaderText="成绩项">
                            <ItemTemplate><%# Eval("ScoreName") %></ItemTemplate>
                            <EditItemTemplate><asp:TextBox ID="tbxScoreName" runat="server" Text='<%# Eval("ScoreName") %>'></asp:TextBox></EditItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="日期">
                            <ItemTemplate><%# Eval("DateAndTime", "{0:yyyy-MM-dd}") %></ItemTemplate>
                            <EditItemTemplate><asp:TextBox ID="tbxDateAndTime" runat="server" Text='<%# Eval("DateAndTime") %>'></asp:TextBox></EditItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="分数">
                            <ItemTemplate><%# Eval("Score", "{0:0.##}") %></ItemTemplate>
                            <EditItemTemplate><asp:TextBox ID="tbxScore" runat="server" Text='<%# Eval("Score", "{0:0.##}") %>' Width="60px"></asp:TextBox></EditItemTemplate>
                        </asp:TemplateField>
                        <asp:TemplateField HeaderText="备注">
                            <ItemTemplate><%# Eval("Remark") %></ItemTemplate>
                            <EditItemTemplate><asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox></EditItemTemplate>
                        </asp:TemplateField>
                        <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                        <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
                    </Columns>
                </asp:GridView>
                <uc:Dictionary ID="Dictionary1" runat="server" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <table class="form">
            <tr><th>等级</th><td><asp:DropDownList ID="ddlGrade" runat="server"><asp:ListItem Value=""></asp:ListItem><asp:ListItem>优</asp:ListItem><asp:ListItem>良</asp:ListItem><asp:ListItem>中</asp:ListItem><asp:ListItem>差</asp:ListItem></asp:DropDownList></td></tr>
            <tr><th>证书名称</th><td><asp:TextBox ID="tbxCertName" runat="server"></asp:TextBox></td></tr>
            <tr><th>证书编号</th><td><asp:TextBox ID="tbxCertNumber" runat="server"></asp:TextBox></td></tr>
            <tr><th>评语</th><td><asp:TextBox ID="tbxOpinion" runat="server" TextMode="MultiLine" Rows="6" Columns="60"></asp:TextBox></td></tr>
        </table>
        <asp:Button ID="btnSubmit" runat="server" Text="保 存" OnClick="btnSubmit_Click" />
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
