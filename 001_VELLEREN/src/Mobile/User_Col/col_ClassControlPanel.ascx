<%@ Control Language="C#" AutoEventWireup="true" Inherits="VELLEREN.Mobile.User_Col.col_ClassControlPanel" %>
<div class="controlpanel">
    <a href="#" onclick="return __mt_ClassPanel(0)">基本</a> <a href="#" onclick="return __mt_ClassPanel(1)">学员</a> <a href="#" onclick="return __mt_ClassPanel(2)">考勤</a>
</div>
<script type="text/javascript">
    function __mt_ClassPanel(i) {
        var pages = ['Class.aspx', 'ClassStudents.aspx', 'LessonTime.aspx'];
        window.location.href = pages[i] + '?ClassID=' + __ControlPanel_ClassID;
        return false;
    }
</script>
