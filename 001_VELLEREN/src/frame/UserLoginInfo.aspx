<%@ Page Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Frame.UserLoginInfo" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title></title>
    <link id="linkStyle" runat="server" rel="stylesheet" type="text/css" href="~/App_Themes/Default/frame.css" />
    <style type="text/css">
        body { margin: 0; font-size: 13px; }
        #mt-top { height: 40px; line-height: 40px; padding: 0 10px; background: #2a6fb0; color: #fff; }
        #mt-top a { color: #fff; margin-left: 10px; }
        #mt-left { position: absolute; top: 40px; left: 0; bottom: 0; width: 190px; overflow: auto; background: #f3f3f3; }
        #mt-left ul { list-style: none; margin: 0; padding: 0 0 0 10px; }
        #mt-left a { display: block; padding: 4px; text-decoration: none; color: #333; }
        #mt-main { position: absolute; top: 40px; left: 190px; right: 0; bottom: 0; }
        #mt-main iframe { width: 100%; height: 100%; border: 0; }
    </style>
    <script type="text/javascript">
        function openmenu(a, url) {
            if (url) { document.getElementById('main').src = url; return; }
            var ul = a.nextSibling;
            while (ul && ul.nodeName != 'UL') ul = ul.nextSibling;
            if (ul) ul.style.display = ul.style.display == 'none' ? '' : 'none';
        }
        function setMsgCount(count, popup) {
            var s = document.getElementById('msgCount');
            if (s) s.innerHTML = count > 0 ? '(' + count + ')' : '';
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <div id="mt-top">
            <%= VELLEREN.swq.SystemName %>　<%= Server.HtmlEncode(UserInfo.TrueName) %>
            <asp:DropDownList ID="ddlSchool" runat="server" AutoPostBack="true" DataTextField="SchoolName" DataValueField="SchoolID" OnSelectedIndexChanged="ddlSchool_SelectedIndexChanged"></asp:DropDownList>
            <a href="javascript:openmenu(null,'ReadMe.aspx')">首页</a>
            <a href="javascript:openmenu(null,'../User/Password.aspx')">修改密码</a>
            <a href="javascript:openmenu(null,'../User/Purview.aspx')">我的权限</a>
            消息<span id="msgCount"></span>
            <a href="Exit.aspx" target="_top">退出</a>
            <asp:Literal ID="litSY" runat="server"></asp:Literal>
        </div>
        <div id="mt-left">
            <ul class="mt-menu"><asp:Literal ID="litcontent" runat="server"></asp:Literal></ul>
        </div>
        <div id="mt-main"><iframe id="main" name="main" src="ReadMe.aspx"></iframe></div>
    </form>
</body>
</html>
