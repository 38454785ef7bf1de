<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.PostOpinion" %>
<%@ Register Src="~/UserCol/Progress.ascx" TagPrefix="uc" TagName="Progress" %>
<%@ Register Src="~/UserCol/Dictionary.ascx" TagPrefix="uc" TagName="Dictionary" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员评分</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <table class="form">
            <tr><th>学员</th><td><asp:TextBox ID="tbxStudentID" runat="server" Enabled="false"></asp:TextBox> <asp:Literal ID="litStudentName" runat="server"></asp:Literal></td></tr>
            <tr><th>进度</th><td><uc:Progress ID="Progress1" runat="server" /></td></tr>
            <tr><th>旷课/请假</th><td><asp:TextBox ID="tbxKLessons" runat="server" Enabled="false"></asp:TextBox> 补课：<asp:TextBox ID="tbxBLessons" runat="server" Enabled="false"></asp:TextBox> 出勤率：<asp:TextBox ID="tbxAttendance" runat="server" Enabled="false"></asp:TextBox>%</td></tr>
            <tr><th>评价日期</th><td><asp:TextBox ID="tbxOpinionDate" runat="server"></asp:TextBox></td></tr>
            <tr><th>总评分</th><td><asp:TextBox ID="tbxScore" runat="server"></asp:TextBox></td></tr>
            <tr><th><asp:Literal ID="Literal1" runat="server">评分1</asp:Literal></th><td><asp:TextBox ID="tbxScore1" runat="server"></asp:TextBox></td></tr>
            <tr><th><asp:Literal ID="Literal2" runat="server">评分2</asp:Literal></th><td><asp:TextBox ID="tbxScore2" runat="server"></asp:TextBox></td></tr>
            <tr><th><asp:Literal ID="Literal3" runat="server">评分3</asp:Literal></th><td><asp:TextBox ID="tbxScore3" runat="server"></asp:TextBox></td></tr>
            <tr><th><asp:Literal ID="Literal4" runat="server">评分4</asp:Literal></th><td><asp:TextBox ID="tbxScore4" runat="server"></asp:TextBox></td></tr>
            <tr><th><asp:Literal ID="Literal5" runat="server">评分5</asp:Literal></th><td><asp:TextBox ID="tbxScore5" runat="server"></asp:TextBox></td></tr>
        </table>
        <asp:UpdatePanel ID="up" runat="server">
            <ContentTemplate>
                成绩项：<asp:TextBox ID="tbxScoreName" runat="server"></asp:TextBox>
                分数：<asp:TextBox ID="tbxSubScore" runat="server" Width="60px"></asp:TextBox>
                备注：<asp:TextBox ID="tbxRemark" runat="server"></asp:TextBox>
                <asp:Button ID="btnAddItem" runat="server" Text="增 加" OnClick="btnAddItem_Click" />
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
                            <EditItemTemplate><asp:TextBox ID="tbxScore" runat="server" Width="60px" Text='<%# Eval("Score", "{0:0.##}") %>'></asp:TextBox></EditItemTemplate>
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
            <tr><th>评价</th><td><asp:TextBox ID="tbxOpinion" runat="server" TextMode="MultiLine" Rows="5" Columns="60"></asp:TextBox></td></tr>
        </table>
        <asp:Button ID="btnSubmit" runat="server" Text="保 存" OnClick="btnSubmit_Click" />
    </form>
</body>
</html>
