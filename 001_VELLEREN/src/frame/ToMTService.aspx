<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.frame.ToMTService" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>服务</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
    <script type="text/javascript">
        if (typeof to_mt_url != "undefined") location.href = to_mt_url;
    </script>
</body>
</html>
