using System.Data;

namespace VELLEREN
{
    /// <summary>
    /// 以缓存的设置表把代码转成文字（与 Rs.Items 的固定文字相对）
    /// </summary>
    public static class CacheItems
    {
        /// <summary>
        /// 学员类型：Student.StudentType 即学员角色 StuRoleID，取其名称；没有此角色时为空
        /// </summary>
        public static string GetStudentType(object N)
        {
            int id = SafeConverter.GetInt32(N, 0);
            DataRow row = swq.Cache.GetStuRole().Rows.Find(id);
            return row == null ? null : row["StuRoleName"].ToString();
        }
    }
}
