<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Admin_Tools.AttendPrice" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>考勤单价</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        学号：<asp:TextBox ID="tbxStudentID" runat="server"></asp:TextBox>
        <asp:Button ID="btnShow" runat="server" Text="查 看" OnClick="btnShow_Click" />
        <asp:Button ID="btnRe" runat="server" Text="重 算" OnClick="btnRe_Click" />
        <asp:Button ID="btnAdjust" runat="server" Text="批量重建" OnClick="btnAdjust_Click" />
        <asp:GridView ID="gdvStuClass" runat="server" OnRowDataBound="gdv_RowDataBound">
            <Columns>
                <asp:HyperLinkField Text="查看" DataNavigateUrlFields="StudentID,StuClassID" DataNavigateUrlFormatString="AttendPrice.aspx?StudentID={0}&amp;StuClassID={1}" />
            </Columns>
        </asp:GridView>
        <p><asp:Label ID="labLessonPriceArray" runat="server"></asp:Label></p>
        <asp:ListBox ID="lbxLessonPriceArray" runat="server" Rows="10"></asp:ListBox>
        <asp:GridView ID="GridView1" runat="server" OnRowDataBound="gdv_RowDataBound"></asp:GridView>
    </form>
</body>
</html>
