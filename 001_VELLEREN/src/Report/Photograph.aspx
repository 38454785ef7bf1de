<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Report.Photograph" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>打印</title>
</head>
<body onload="loadPrintUrl();">
    <form id="form1" runat="server">
        正在打开本地打印程序……
    </form>
</body>
</html>
