using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        public partial class School
        {
            /// <summary>
            /// 按校区编号获取校区（含开设课程 Courses、硬件授权码 HardwarePwd）；没有时为空表
            /// </summary>
            public static DataTable GetSchool(int SchoolID)
            {
                return getDT("Select * from School where SchoolID = @SchoolID", false, true,
                    Param("@SchoolID", OleDbType.Integer, SchoolID));
            }

            /// <summary>
            /// 修改校区开设的课程（以逗号分隔的课程编号）
            /// </summary>
            public static void UpdateSchoolCourses(string Courses, int SchoolID)
            {
                exc("Update School set Courses = @Courses where SchoolID = @SchoolID",
                    Param("@Courses", OleDbType.VarWChar, 1000, Courses ?? ""),
                    Param("@SchoolID", OleDbType.Integer, SchoolID));
            }
        }
    }
}
