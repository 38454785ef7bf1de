<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin.ImportCourse" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>课程导入</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        Excel 文件（.xls，第一个工作表，首行为列名：课程名称、单价、单位、每课时分钟数、分类编号，可有课程编号、总课时）：<br />
        <asp:FileUpload ID="fuExcel" runat="server" />
        <asp:CheckBox ID="cbxVColumn" runat="server" Text="检查多余的列" />
        <asp:CheckBox ID="cbxFilterRepeat" runat="server" Text="排除重名的课程" Checked="true" />
        <asp:Button ID="btnImport" runat="server" Text="导 入" OnClick="btnImport_Click" />
        <div><asp:Label ID="labMsg" runat="server" ForeColor="Red"></asp:Label></div>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="True" OnRowDataBound="GridView1_RowDataBound"></asp:GridView>
    </form>
</body>
</html>
