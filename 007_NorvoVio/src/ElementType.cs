/*
 * Lists the kinds of element that a report can contain.
 */
namespace NorvoVio
{
    /// <summary>
    /// 元素类型
    /// </summary>
    public enum ElementType
    {
        Text,
        Table,
        Image,
        Line,
        Caky,
        Pole,
        Linechart,
        Rectangle
    }
}
