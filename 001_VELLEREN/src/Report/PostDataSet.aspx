<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" Inherits="VELLEREN.Report.PostDataSet" %>
<%@ Register Src="~/UserCol/CodeBox.ascx" TagPrefix="uc" TagName="CodeBox" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>数据集</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="labTitle" runat="server" Text="新增数据集"></asp:Label></h3>
        <table>
            <tr><th>名称：</th><td><asp:TextBox ID="tbxDataSetName" runat="server" MaxLength="100"></asp:TextBox></td></tr>
            <tr><th>参数：</th><td><asp:DropDownList ID="ddlParamName" runat="server">
                    <asp:ListItem Value="">无</asp:ListItem>
                    <asp:ListItem Value="@KeyID">@KeyID</asp:ListItem>
                </asp:DropDownList>
                <asp:DropDownList ID="ddlParamType" runat="server">
                    <asp:ListItem Value="1">数字</asp:ListItem>
                    <asp:ListItem Value="0">文字</asp:ListItem>
                </asp:DropDownList>
                <asp:Button ID="btnDefaultSet" runat="server" Text="恢复默认" OnClick="btnRestoreDef_Click" /></td></tr>
            <tr><th>查询语句：</th><td><uc:CodeBox ID="tbxContent" runat="server" /></td></tr>
            <tr><th>说明：</th><td><asp:TextBox ID="tbxRemark" runat="server" MaxLength="500"></asp:TextBox></td></tr>
            <tr><th></th><td><asp:Button ID="btnPost" runat="server" Text="保 存" OnClick="btnPost_Click" />
                <span id="__mt_labBack" runat="server" class="back"><a href="javascript:history.back();">返回</a></span></td></tr>
        </table>
    </form>
</body>
</html>
