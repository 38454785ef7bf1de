<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Register.AddStudent" %>
<%@ Register Src="~/Mobile/User_Col/col_Header.ascx" TagPrefix="uc" TagName="col_Header" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>报名</title>
    <link id="mobileCss" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:col_Header ID="col_Header1" runat="server" />
        学员：<asp:TextBox ID="tbxStudentID" runat="server"></asp:TextBox>
        <asp:Button ID="btnSearch" runat="server" Text="查 找" OnClick="btnSearch_Click" />
        <asp:Label ID="labMsg" runat="server"></asp:Label>
        <div id="divStu" runat="server" visible="false">
            <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false">
                <Columns>
                    <asp:TemplateField HeaderText="姓名"><ItemTemplate><asp:HyperLink ID="hlkSelect" runat="server" Text='<%# Eval("StudentName") %>' NavigateUrl='<%# "AddStudent.aspx?StudentID=" + Eval("StudentID") + "&selects=" + Server.UrlEncode(Request.QueryString["selects"] ?? "") + "&ClassID=" + Server.UrlEncode(Request.QueryString["ClassID"] ?? "") %>'></asp:HyperLink></ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="StudentID" HeaderText="学号" />
                    <asp:BoundField DataField="SchoolName" HeaderText="校区" />
                </Columns>
            </asp:GridView>
        </div>
        <div class="block"><asp:Label ID="labStudentName" runat="server"></asp:Label></div>
        <div id="divStuClass" runat="server" visible="false">
            已报班级：
            <asp:GridView ID="gdvStuClass" runat="server" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="ClassName" HeaderText="班级" />
                    <asp:BoundField DataField="Lessons" HeaderText="课时" />
                </Columns>
            </asp:GridView>
        </div>
        <asp:Repeater ID="repBlock" runat="server" Visible="false" OnItemDataBound="repBlock_ItemDataBound">
            <ItemTemplate>
                <div class="block">
                    <b><%# Eval("ClassID") %> <%# Eval("ClassName") %></b> <%# Eval("CourseName") %> <%# Eval("UnitName") %>
                    <span id="divDel" runat="server" class="lab_button">移除</span>
                </div>
            </ItemTemplate>
        </asp:Repeater>
        <asp:Button ID="btnAddClass" runat="server" Text="继续增加班级" OnClick="btnAddClass_Click" />
        <asp:Button ID="btnPost" runat="server" Text="下一步" OnClick="btnPost_Click" />
        <input type="button" id="btnBack" runat="server" value="返 回" onclick="location.href='../frame/index.aspx'" />
    </form>
</body>
</html>
