/*
 * Turns the unit drop-down value into the major unit number and name used for pricing, and picks
 * which unit name to show for a course. The drop-down and the major unit number use swapped codes,
 * so every name lookup goes through getMajorUnitID.
 */
namespace VELLEREN
{
    /// <summary>
    /// 课程的计价单位：主单位 1 为“课时”（按课时收费）、2 为“学期”（按学期收费），与 SysUnit、导入课程相同；
    /// 单位下拉项（Mobile/Admin/Course）的值 "1" 为学期、"2" 为课时；副单位（Course.TermUnit）为显示用的单位名
    /// </summary>
    public static class CourseUnit
    {
        /// <summary>
        /// 单位下拉项的值（"1"、"2"）对应的主单位编号
        /// </summary>
        public static int getMajorUnitID(string value)
        {
            // The codes are swapped: "1" gives 2 and "2" gives 1. Anything GetInt returns other
            // than 1 or 2 gives 0.
            switch (swq.Tools.GetInt(value, 0))
            {
                case 1: return 2;
                case 2: return 1;
                default: return 0;
            }
        }

        /// <summary>
        /// 单位下拉项的值对应的主单位名称
        /// </summary>
        public static string getMajorUnitName(string value)
        {
            switch (getMajorUnitID(value))
            {
                case 1: return "课时";
                case 2: return "学期";
                default: return "";
            }
        }

        /// <summary>
        /// 单位下拉项的值对应的副单位名称：下拉项只列主单位，没有副单位时为空
        /// </summary>
        public static string getMinorUnitName(string value)
        {
            return "";
        }

        /// <summary>
        /// 显示用的单位：有副单位时用副单位，否则用主单位
        /// </summary>
        public static string getUnitName(string UnitName, string TermUnit)
        {
            // A null or empty TermUnit falls back to UnitName.
            return string.IsNullOrEmpty(TermUnit) ? UnitName : TermUnit;
        }
    }
}
