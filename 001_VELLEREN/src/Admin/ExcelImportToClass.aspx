<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.ExcelImportToClass" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>正式学员导入到班</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>Excel文件：</td><td><asp:FileUpload ID="fuExcel" runat="server" /></td></tr>
            <tr><td></td><td><asp:CheckBox ID="cbxVColumn" runat="server" Text="验证列名" Checked="true" />
                <asp:CheckBox ID="cbxFilterRepeat" runat="server" Text="排除重复数据" Checked="true" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnImport" runat="server" Text="导 入" OnClick="btnImport_Click" />
                <asp:Button ID="btnExportExcel" runat="server" Text="导出错误数据" Visible="false" OnClick="btnExportExcel_Click" /></td></tr>
        </table>
        <asp:Label ID="labMsg" runat="server" ForeColor="Red"></asp:Label>
        <asp:GridView ID="GridView1" runat="server" OnRowDataBound="GridView1_RowDataBound"></asp:GridView>
    </form>
</body>
</html>
