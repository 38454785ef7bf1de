<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.User_Col.col_StuControlPanel" %>
<div class="controlpanel">
    <a href="#" onclick="return __mt_StuPanel(0)">基本</a> <a href="#" onclick="return __mt_StuPanel(1)">选班</a> <a href="#" onclick="return __mt_StuPanel(2)">消费</a> <a href="#" onclick="return __mt_StuPanel(3)">钱包</a>
</div>
<script type="text/javascript">
    function __mt_StuPanel(i) {
        var pages = ['../Affairs/PostStudent.aspx', '../Register/FoundClass.aspx', '../Register/PostSellBill.aspx', '../Register/StuPayment.aspx'];
        window.location.href = pages[i] + '?StudentID=' + __ControlPanel_StudentID;
        return false;
    }
</script>
