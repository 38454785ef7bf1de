namespace VELLEREN.Mobile.User_Col
{
    /// <summary>
    /// 班级控制面板的按钮（序号即面板上的位置）
    /// </summary>
    public enum ClassControlPanelButtons
    {
        /// <summary>
        /// 基本信息
        /// </summary>
        jibeng = 0,

        /// <summary>
        /// 学员
        /// </summary>
        xueyuan = 1,
        学生 = 1,

        /// <summary>
        /// 考勤
        /// </summary>
        kaoqin = 2
    }
}
