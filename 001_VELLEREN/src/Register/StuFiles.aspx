<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Register.StuFiles" %>
<%@ Register Src="~/UserCol/Progress.ascx" TagPrefix="uc" TagName="Progress" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>学员档案管理</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        校区：<asp:DropDownList ID="ddlSchool" runat="server" DataTextField="SchoolName" DataValueField="SchoolID"></asp:DropDownList>
        名称：<asp:TextBox ID="tbxFileName" runat="server"></asp:TextBox>
        <asp:FileUpload ID="FileUpload1" runat="server" />
        <asp:Button ID="btnPost" runat="server" Text="上 传" OnClick="btnPost_Click" />
        空间：<uc:Progress ID="Progress1" runat="server" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" DataKeyNames="StuFileID" OnRowEditing="GridView1_RowEditing" OnRowUpdating="GridView1_RowUpdating" OnRowCancelingEdit="GridView1_RowCancelingEdit" OnRowDeleting="GridView1_RowDeleting" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:BoundField DataField="FileName" HeaderText="名称" />
                <asp:BoundField DataField="Extension" HeaderText="类型" />
                <asp:BoundField DataField="FileSize" HeaderText="大小(K)" />
                <asp:BoundField DataField="PostSchoolName" HeaderText="校区" />
                <asp:BoundField DataField="TrueName" HeaderText="上传人" />
                <asp:BoundField DataField="DateAndTime" HeaderText="日期" />
                <asp:TemplateField HeaderText="查看"><ItemTemplate><asp:LinkButton ID="lbnShow" runat="server" CommandName="Select" OnClientClick='<%# "window.open(\"StuFileShow.aspx?module=" + (int)ModuleType + "&id=" + Eval("StuFileID") + "\");return false;" %>'>查看</asp:LinkButton></ItemTemplate></asp:TemplateField>
                <asp:CommandField ShowDeleteButton="True" HeaderText="删除" />
            </Columns>
        </asp:GridView>
        <asp:Literal ID="litPagerButton" runat="server"></asp:Literal>
        <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span>
    </form>
</body>
</html>
