<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Finance.EditLesson" %>
<%@ Register Src="~/UserCol/Ann.ascx" TagPrefix="uc" TagName="Ann" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>课酬结算</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <uc:Ann ID="Ann1" runat="server" />
        <table class="tb">
            <tr><th>校区</th><td><asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList></td></tr>
            <tr><th>月份</th><td><asp:DropDownList ID="ddlYear" runat="server"></asp:DropDownList>年
                <asp:DropDownList ID="ddlMonth" runat="server">
                    <asp:ListItem>1</asp:ListItem><asp:ListItem>2</asp:ListItem><asp:ListItem>3</asp:ListItem><asp:ListItem>4</asp:ListItem>
                    <asp:ListItem>5</asp:ListItem><asp:ListItem>6</asp:ListItem><asp:ListItem>7</asp:ListItem><asp:ListItem>8</asp:ListItem>
                    <asp:ListItem>9</asp:ListItem><asp:ListItem>10</asp:ListItem><asp:ListItem>11</asp:ListItem><asp:ListItem>12</asp:ListItem>
                </asp:DropDownList>月</td></tr>
            <tr><th>上课类型</th><td><asp:DropDownList ID="ddlLessonType" runat="server">
                <asp:ListItem Value="-1">全部</asp:ListItem><asp:ListItem Value="1">正常上课</asp:ListItem><asp:ListItem Value="0">补课</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><th>老师</th><td><asp:DropDownList ID="ddlTeacher" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlTeacher" /></td></tr>
            <tr><th>助教</th><td><asp:DropDownList ID="ddlAssistant" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode2" runat="server" UsersControlID="ddlAssistant" /></td></tr>
            <tr><th></th><td><asp:Button ID="btnSearch" runat="server" Text="查 找" OnClick="btnSearch_Click" /></td></tr>
            <tr><th>班级</th><td>
                <asp:ListBox ID="lbxAllClass" runat="server" SelectionMode="Multiple" Rows="10" DataTextField="ClassName" DataValueField="ClassID"></asp:ListBox>
                <asp:Button ID="btnAdd" runat="server" Text="&gt;&gt;" OnClick="btnAdd_Click" />
                <asp:Button ID="btnDel" runat="server" Text="&lt;&lt;" OnClick="btnDel_Click" />
                <asp:ListBox ID="lbxSelectClass" runat="server" SelectionMode="Multiple" Rows="10"></asp:ListBox>
            </td></tr>
            <tr><th>记入</th><td><asp:DropDownList ID="ddlTo" runat="server">
                <asp:ListItem Value="1">老师课酬</asp:ListItem><asp:ListItem Value="2">助教课酬</asp:ListItem><asp:ListItem Value="0">老师与助教</asp:ListItem>
            </asp:DropDownList></td></tr>
            <tr><th>公式</th><td><asp:DropDownList ID="ddlFormula" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlFormula_SelectedIndexChanged">
                <asp:ListItem Value="0">固定课时的课酬</asp:ListItem>
                <asp:ListItem Value="1">按班级的每课时提成</asp:ListItem>
                <asp:ListItem Value="2">每次课的课酬</asp:ListItem>
                <asp:ListItem Value="3">梯度1（按人数）</asp:ListItem>
                <asp:ListItem Value="4">梯度2（按人数，封顶）</asp:ListItem>
                <asp:ListItem Value="5">按消耗学费提成</asp:ListItem>
            </asp:DropDownList></td></tr>
        </table>
        <table id="tbF" runat="server" class="tb">
            <tr><td>老师每课时 <asp:TextBox ID="tbxLessonFee" runat="server" Width="60"></asp:TextBox> 元，助教每课时 <asp:TextBox ID="tbxTALessonFee" runat="server" Width="60"></asp:TextBox> 元</td></tr>
            <tr><td>课时 × 班级设定的每课时提成</td></tr>
            <tr><td>每次课 <asp:TextBox ID="tbxOneC" runat="server" Width="60"></asp:TextBox> 元</td></tr>
            <tr><td>不超过 <asp:TextBox ID="tbxA" runat="server" Width="40"></asp:TextBox> 人每次课 <asp:TextBox ID="tbxB" runat="server" Width="60"></asp:TextBox> 元，超过的每人加 <asp:TextBox ID="tbxC" runat="server" Width="60"></asp:TextBox> 元</td></tr>
            <tr><td>不超过 <asp:TextBox ID="tbxC0" runat="server" Width="40"></asp:TextBox> 人每次课 <asp:TextBox ID="tbxC1" runat="server" Width="60"></asp:TextBox> 元，超过的每人加 <asp:TextBox ID="tbxC2" runat="server" Width="60"></asp:TextBox> 元，最高 <asp:TextBox ID="tbxC3" runat="server" Width="60"></asp:TextBox> 元</td></tr>
            <tr><td>这次课消耗学费 × <asp:TextBox ID="tbxP" runat="server" Width="60"></asp:TextBox>（比例，如 0.1）</td></tr>
        </table>
        <asp:Button ID="btnSave" runat="server" Text="结 算" OnClick="btnSave_Click" />
    </form>
</body>
</html>
