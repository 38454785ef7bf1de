/*
 * Maintains the list of prospective courses, running each change in one transaction through
 * RunTran. Renaming and deleting first call Constraint with the same command, so that work shares
 * the transaction with the row change. A new course sorts last and starts enabled.
 */
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 意向课程
        /// <summary>
        /// 意向课程表（PotCourse）
        /// </summary>
        public class PotCourse
        {
            /// <summary>
            /// 添加意向课程，排在最后，默认启用
            /// </summary>
            public static bool InsertCourseTran(string CourseName)
            {
                return RunTran(Comm =>
                {
                    // The sort order is the highest CourseID plus one; LockState starts at 1.
                    int Orders = GetMaxID(Comm, "PotCourse", "CourseID") + 1;
                    InsertRow(Comm, "PotCourse", "CourseName,Orders,LockState", CourseName, Orders, 1);
                    return true;
                });
            }

            /// <summary>
            /// 修改意向课程
            /// </summary>
            public static bool UpdateCourseTran(string CourseName, int LockState, int CourseID)
            {
                return RunTran(Comm =>
                {
                    // Constraint.UpdatePotCourse runs before the row update, and both use the same
                    // command and transaction.
                    Constraint.UpdatePotCourse(Comm, CourseID, CourseName);
                    UpdateRow(Comm, "PotCourse", "CourseName,LockState", "CourseID", CourseName, LockState, CourseID);
                    return true;
                });
            }

            /// <summary>
            /// 删除意向课程
            /// </summary>
            public static bool DeleteCourseTran(int CourseID)
            {
                return RunTran(Comm =>
                {
                    // When Constraint.DelPotCourse returns false, the course row is kept and false
                    // goes back to the caller.
                    if (!Constraint.DelPotCourse(Comm, CourseID)) return false;
                    exc(Comm, "Delete from PotCourse where CourseID = @CourseID", true, Param("@CourseID", OleDbType.Integer, CourseID));
                    return true;
                });
            }
        }
        #endregion
    }
}
