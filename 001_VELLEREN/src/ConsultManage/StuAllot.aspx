<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.ConsultManage.StuAllot" %>
<%@ Register Src="~/UserCol/SimpleCode.ascx" TagPrefix="uc" TagName="SimpleCode" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>潜在资源分配</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="Form1" runat="server">
        <h3>转移潜在学员</h3>
        从：<asp:DropDownList ID="ddlUser1" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode1" runat="server" UsersControlID="ddlUser1" />
        转给：<asp:DropDownList ID="ddlUser2" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode2" runat="server" UsersControlID="ddlUser2" />
        <asp:DropDownList ID="ddlSchoolChange1" runat="server">
            <asp:ListItem Value="0">校区不变</asp:ListItem>
            <asp:ListItem Value="1">转到接收人的校区</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnPost1" runat="server" Text="转 移" OnClick="btnPost1_Click" />
        <h3>转移正式学员</h3>
        从：<asp:DropDownList ID="ddlUser3" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode3" runat="server" UsersControlID="ddlUser3" />
        转给：<asp:DropDownList ID="ddlUser4" runat="server" DataTextField="TrueName" DataValueField="UserID"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode4" runat="server" UsersControlID="ddlUser4" />
        <asp:Button ID="btnPost2" runat="server" Text="转 移" OnClick="btnPost2_Click" />
        <asp:Label ID="labMsg" runat="server" ForeColor="Red"></asp:Label>
        <h3>分配潜在学员</h3>
        起始日期：<asp:TextBox ID="tbxStartDate" runat="server" Width="90px"></asp:TextBox>
        <asp:Button ID="btnUpMonth" runat="server" Text="前30天" OnClick="btnUpMonth_Click" />
        <asp:Button ID="btnDownMonth" runat="server" Text="后30天" OnClick="btnDownMonth_Click" />
        顾问：<asp:DropDownList ID="ddlUser5" runat="server" DataTextField="TrueName" DataValueField="UserID" AutoPostBack="true" OnSelectedIndexChanged="ddlUser5_SelectedIndexChanged"></asp:DropDownList> <uc:SimpleCode ID="SimpleCode5" runat="server" UsersControlID="ddlUser5" />
        <asp:Label ID="labCount" runat="server"></asp:Label><br />
        分给校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID" AutoPostBack="true" OnSelectedIndexChanged="ddlSchool_SelectedIndexChanged"></asp:DropDownList>
        的顾问，学员的校区：<asp:DropDownList ID="ddlToSchool" runat="server">
            <asp:ListItem Value="0">不变</asp:ListItem>
            <asp:ListItem Value="1">改为所选校区</asp:ListItem>
            <asp:ListItem Value="2">改为顾问的校区</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnFp" runat="server" Text="分 配" OnClick="btnFp_Click" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="UserID" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="分配">
                    <ItemTemplate><asp:CheckBox ID="cbxState" runat="server" Checked='<%# Eval("State") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="TrueName" HeaderText="顾问" />
                <asp:BoundField DataField="ServiceNum" HeaderText="跟进中" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
