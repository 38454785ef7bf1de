<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Teacher.IDSignIn" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>刷卡签到</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
            <div class="block">
                <asp:Image ID="imgFace" runat="server" ImageUrl='<%# accTheme("pic.gif") %>' />
                <asp:Literal ID="litStuInfo" runat="server"></asp:Literal>
            </div>
            卡号：<asp:TextBox ID="tbxSignInID" runat="server"></asp:TextBox>
            <input id="btnPost" runat="server" type="button" value="签 到" onserverclick="btnPost_Click" />
            <asp:Label ID="labMsg" runat="server"></asp:Label>
            <asp:Repeater ID="repStu" runat="server" OnItemCommand="repStu_ItemCommand" OnItemDataBound="repStu_ItemDataBound">
                <ItemTemplate>
                    <div class="block">
                        <asp:Panel ID="plItem" runat="server">
                            <b><%# Eval("StudentName") %></b> <%# Eval("ClassName") %> <%# Eval("StartDate", "{0:HH:mm}") %>-<%# EndDate(Eval("EndDate")) %> <%# VELLEREN.SafeConverter.Items.GetAtState(Eval("AtStateID")) %>
                            <asp:LinkButton ID="lbnEdit" runat="server" CommandName="Edit" CommandArgument='<%# Eval("LessonTimeID") + "$" + Eval("AttendID") + "$" + Eval("StuClassID") %>' Text="考勤"></asp:LinkButton>
                            <asp:LinkButton ID="lbnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("LessonTimeID") + "$" + Eval("AttendID") + "$" + Eval("StuClassID") %>' Text="删除" OnClientClick="return confirm('确定删除吗？');"></asp:LinkButton>
                        </asp:Panel>
                        <asp:Panel ID="plEdit" runat="server">
                            <table class="form">
                                <tr><th>考勤</th><td><asp:DropDownList ID="ddlAtStateID" runat="server">
                                    <asp:ListItem Value="0">未考勤</asp:ListItem><asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="2">迟到</asp:ListItem><asp:ListItem Value="3">早退</asp:ListItem><asp:ListItem Value="4">旷课</asp:ListItem>
                                    <asp:ListItem Value="5">请假</asp:ListItem><asp:ListItem Value="6">免课</asp:ListItem>
                                </asp:DropDownList></td></tr>
                                <tr><th>课时</th><td><asp:TextBox ID="tbxLessons" runat="server"></asp:TextBox></td></tr>
                                <tr id="trPrice" runat="server"><th>消耗金额</th><td><asp:TextBox ID="tbxPrice" runat="server"></asp:TextBox></td></tr>
                                <tr><th>补课</th><td><asp:CheckBox ID="cbxMakeUp" runat="server" /></td></tr>
                                <tr><th>备注</th><td><asp:TextBox ID="tbxRemark" runat="server" Text='<%# Eval("Remark") %>'></asp:TextBox></td></tr>
                            </table>
                            <asp:LinkButton ID="lbnUpdate" runat="server" CommandName="Update" CommandArgument='<%# Eval("LessonTimeID") + "$" + Eval("AttendID") + "$" + Eval("StuClassID") %>' Text="确定"></asp:LinkButton>
                            <asp:LinkButton ID="lbnCancel" runat="server" CommandName="Cancel" Text="取消"></asp:LinkButton>
                        </asp:Panel>
                    </div>
                </ItemTemplate>
            </asp:Repeater>
            <asp:GridView ID="gvStu2" runat="server" AutoGenerateColumns="false" OnRowCommand="gvStu2_RowCommand">
                <Columns>
                    <asp:BoundField DataField="ClassName" HeaderText="班级" />
                    <asp:BoundField DataField="TeacherName" HeaderText="老师" />
                    <asp:TemplateField><ItemTemplate><asp:LinkButton ID="lbnSelect" runat="server" CommandName="SignIn" CommandArgument='<%# Eval("StudentID") + "$" + Eval("StuClassID") + CrossLesson(Container.DataItem) %>' Text="签到"></asp:LinkButton></ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <bgsound id="bgsound" /><audio id="html5_bgsound"></audio>
    </form>
</body>
</html>
