<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.Student.Video" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>回放</title>
</head>
<body>
    <form id="form1" runat="server">
        <video src="<%= VideoUrl %>" controls="controls" width="100%"></video>
    </form>
</body>
</html>
