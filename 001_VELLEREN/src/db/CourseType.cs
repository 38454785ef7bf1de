/*
 * Adds, edits and deletes course types. Each method runs its statements in one RunTran call on a
 * shared Comm and returns true once the lambda finishes.
 */
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 课程类别
        /// <summary>
        /// 课程类别表（CourseType）
        /// </summary>
        public class CourseType
        {
            /// <summary>
            /// 添加课程类别，排在最后，默认启用
            /// </summary>
            public static bool InsertCourseTypeTran(string CourseTypeName)
            {
                return RunTran(Comm =>
                {
                    // Orders is one more than the largest CourseTypeID read on this Comm; with IDs
                    // up to 3 the new type gets Orders 4.
                    int Orders = GetMaxID(Comm, "CourseType", "CourseTypeID") + 1;
                    InsertRow(Comm, "CourseType", "CourseTypeName,Orders,LockState", CourseTypeName, Orders, 1);
                    return true;
                });
            }

            /// <summary>
            /// 修改课程类别
            /// </summary>
            public static bool UpdateCourseTypeTran(string CourseTypeName, int LockState, int CourseTypeID)
            {
                return RunTran(Comm =>
                {
                    // Called with the new name before the type row update, so both changes go
                    // through the same Comm.
                    Constraint.UpdateCourseType(Comm, CourseTypeID, CourseTypeName);
                    UpdateRow(Comm, "CourseType", "CourseTypeName,LockState", "CourseTypeID", CourseTypeName, LockState, CourseTypeID);
                    return true;
                });
            }

            /// <summary>
            /// 删除课程类别
            /// </summary>
            public static bool DeleteCourseTypeTran(int CourseTypeID)
            {
                return RunTran(Comm =>
                {
                    // The method returns true once the statement has run, whether or not a row
                    // with this ID existed.
                    exc(Comm, "Delete from CourseType where CourseTypeID = @CourseTypeID", true, Param("@CourseTypeID", OleDbType.Integer, CourseTypeID));
                    return true;
                });
            }
        }
        #endregion
    }
}
