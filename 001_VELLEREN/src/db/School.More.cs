/*
 * Reads and edits single School rows and builds a checklist of a campus's active staff in one
 * role. GetSchoolUsers copies the query result into a fixed four-column table. Callers therefore
 * always get the same column types, plus a State column to tick.
 */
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
                // An unknown SchoolID yields an empty table rather than null.
                return getDT("Select * from School where SchoolID = @SchoolID", false, true,
                    Param("@SchoolID", OleDbType.Integer, SchoolID));
            }

            /// <summary>
            /// 修改校区开设的课程（以逗号分隔的课程编号）
            /// </summary>
            public static void UpdateSchoolCourses(string Courses, int SchoolID)
            {
                // A null list is stored as empty text, and the parameter is sized to 1000
                // characters.
                exc("Update School set Courses = @Courses where SchoolID = @SchoolID",
                    Param("@Courses", OleDbType.VarWChar, 1000, Courses ?? ""),
                    Param("@SchoolID", OleDbType.Integer, SchoolID));
            }

            /// <summary>
            /// 校区（SchoolID 为 0 时全部校区）某类员工（1 管理员、2 坐席/顾问、3 教师、4 教学管理，见 Users.RoleWhere）：
            /// UserID、TrueName、跟进中的潜在学员数 ServiceNum，与供勾选的 State（初为 false）
            /// </summary>
            public static DataTable GetSchoolUsers(int SchoolID, int UserType)
            {
                DataTable dt = new DataTable("Users");
                dt.Columns.Add("UserID", typeof(int));
                dt.Columns.Add("TrueName", typeof(string));
                dt.Columns.Add("ServiceNum", typeof(int));
                dt.Columns.Add("State", typeof(bool));
                // ServiceNum counts the Potential rows whose UserID is this staff member's. Only
                // users with LockState 1 are listed.
                string sql = "Select UserID, TrueName, (Select count(*) from Potential where Potential.UserID = Users.UserID) as ServiceNum from Users where LockState = 1" + Users.RoleWhere;
                // OleDb binds parameters by position, so they follow the placeholder order in the
                // SQL: the role parameters for RoleWhere first, then @SchoolID at the end.
                // SchoolID 0 drops the campus filter and lists staff of every campus.
                DataTable src = SchoolID > 0
                    ? getDT(sql + " and SchoolID = @SchoolID order by Orders, UserID", false, true, Param("@UserType", OleDbType.Integer, UserType), Users.RoleParam(UserType), Param("@SchoolID", OleDbType.Integer, SchoolID))
                    : getDT(sql + " order by Orders, UserID", false, true, Param("@UserType", OleDbType.Integer, UserType), Users.RoleParam(UserType));
                foreach (DataRow dr in src.Rows)
                {
                    dt.Rows.Add(Convert.ToInt32(dr["UserID"]), Convert.ToString(dr["TrueName"]), Convert.ToInt32(dr["ServiceNum"]), false);
                }
                return dt;
            }
        }
    }
}
