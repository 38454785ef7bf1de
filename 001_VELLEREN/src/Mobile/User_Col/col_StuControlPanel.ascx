<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.User_Col.col_StuControlPanel" %>
<div class="controlpanel">
    <a href="#" onclick="return __mt_StuPanel(0)">基本</a> <a href="#" onclick="return __mt_StuPanel(1)">选班</a> <a href="#" onclick="return __mt_StuPanel(2)">消费</a> <a href="#" onclick="return __mt_StuPanel(3)">钱包</a>
</div>
<script type="text/javascript">
    function __mt_StuPanel(i) {
        var pages = ['../Affairs/PostStudent.aspx', '../Register/FoundClass.aspx', '../Register/PostSellBill.aspx', '../Register/StuPayment.aspx'];
        // 财务模块（Module.caiwu = 3）的面板以财务权限打开消费与钱包（module=2，ModuleType.Finance）
        window.location.href = pages[i] + '?StudentID=' + __ControlPanel_StudentID + (__ControlPanel_Module == 3 ? '&module=2' : '');
        return false;
    }
</script>
