namespace VELLEREN.HtmlBox
{
    /// <summary>
    /// 编辑器模式
    /// </summary>
    public enum EditMode
    {
        /// <summary>
        /// 所见即所得
        /// </summary>
        Design = 0,

        /// <summary>
        /// 源代码
        /// </summary>
        Source = 1
    }
}
