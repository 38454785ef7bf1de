<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.LessonTimeDetails" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>课时明细</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        <asp:DropDownList ID="ddlYear" runat="server"></asp:DropDownList>年
        <asp:DropDownList ID="ddlMonth" runat="server">
            <asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>4</asp:ListItem><asp:ListItem>5</asp:ListItem><asp:ListItem>6</asp:ListItem>
            <asp:ListItem>7</asp:ListItem><asp:ListItem>8</asp:ListItem><asp:ListItem>9</asp:ListItem><asp:ListItem>10</asp:ListItem><asp:ListItem>11</asp:ListItem><asp:ListItem>12</asp:ListItem>
        </asp:DropDownList>月
        类型：<asp:DropDownList ID="ddlLessonType" runat="server">
            <asp:ListItem Value="-1">全部</asp:ListItem><asp:ListItem Value="1">正常</asp:ListItem><asp:ListItem Value="0">补课</asp:ListItem>
        </asp:DropDownList>
        状态：<asp:DropDownList ID="ddlLeState" runat="server">
            <asp:ListItem Value="-1">全部</asp:ListItem><asp:ListItem Value="0">未上课</asp:ListItem><asp:ListItem Value="1">已上课</asp:ListItem>
        </asp:DropDownList>
        老师：<asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList><uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlTeacher" />
        助教：<asp:DropDownList ID="ddlAssistant" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList><uc:SimpleCode ID="SimpleCode2" runat="server" UsersControlID="ddlAssistant" />
        <asp:Button ID="btnSearch" runat="server" Text="查 询" OnClick="btnSearch_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="LessonTimeID" OnRowDataBound="GridView1_RowDataBound" OnRowDeleting="GridView1_RowDeleting" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowCommand="GridView1_RowCommand">
            <Columns>
                <asp:CommandField ShowEditButton="True" HeaderText="编辑" />
                <asp:BoundField DataField="LessonTimeID" HeaderText="课次" ReadOnly="true" />
                <asp:HyperLinkField DataTextField="ClassName" DataNavigateUrlFields="ClassID" DataNavigateUrlFormatString="Class.aspx?ClassID={0}" HeaderText="班级" />
                <asp:TemplateField HeaderText="上课时间"><ItemTemplate><%# Eval("StartDate", "{0:yyyy-MM-dd HH:mm}") %>-<%# EndDate(Eval("EndDate")) %> 周<%# GetWeek(Eval("StartDate")) %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="Lessons" HeaderText="课时" DataFormatString="{0:0.##}" ReadOnly="true" />
                <asp:TemplateField HeaderText="类型"><ItemTemplate><%# Eval("LessonType").ToString() == "0" ? "补课" : "正常" %></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="状态"><ItemTemplate><%# Eval("LeStateID").ToString() == "0" ? "未上课" : "已上课" %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="TeacherName" HeaderText="老师" ReadOnly="true" />
                <asp:BoundField DataField="AssistantName" HeaderText="助教" ReadOnly="true" />
                <asp:BoundField DataField="ClassroomName" HeaderText="教室" ReadOnly="true" />
                <asp:HyperLinkField Text="考勤" DataNavigateUrlFields="LessonTimeID" DataNavigateUrlFormatString="Attend.aspx?LessonTimeID={0}" HeaderText="学费消耗" />
                <asp:BoundField DataField="LessonFee" HeaderText="老师提成" DataFormatString="{0:0.00}" />
                <asp:BoundField DataField="TALessonFee" HeaderText="助教提成" DataFormatString="{0:0.00}" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="btn btn-default">返回</span>
    </form>
</body>
</html>
