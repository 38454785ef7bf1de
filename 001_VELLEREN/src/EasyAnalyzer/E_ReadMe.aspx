<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.EasyAnalyzer.ReadMe" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>超级分析器</title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/style.css" />
</head>
<body>
    <form id="form1" runat="server">
        <h3>超级分析器</h3>
        <p>按校区、班级类型与日期统计老师的课次、课时、小时数与人次，算出课时费与课上消耗的学费；并统计学员与校区的剩余课时和剩余学费。
        从左侧选择一项，设定条件后点“计算”，结果可排序并导出为 Excel。</p>
    </form>
</body>
</html>
