namespace VELLEREN
{
    /// <summary>
    /// 站点设置与公用帮助类（Tools、Data、Web、Cache、JScript……）的总入口。
    /// 各部分以 partial 写在 swq/ 与 Core/ 中。
    /// </summary>
    public static partial class swq
    {
    }
}
