/*
 * Reads courses and their unit, checks for duplicates by name and unit, and creates, edits and
 * deletes course rows. The Tran methods wrap their work in RunTran. The two InsertCourse overloads
 * instead take the caller's Comm, so an import can add many courses within one outer RunTran call
 * and set Orders itself. A delete is refused with an exception while a class or a course bill item
 * still refers to the course.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 科目
        /// <summary>
        /// 科目（课程）表
        /// </summary>
        public class Course
        {
            /// <summary>
            /// 获取科目
            /// </summary>
            public static DataTable GetCourse(int CourseID)
            {
                return Query("Select * from Course where CourseID = @CourseID", Param("@CourseID", OleDbType.Integer, CourseID));
            }

            /// <summary>
            /// 获取科目的一行；科目不存在时抛出异常
            /// </summary>
            public static DataRow GetCourse_ProductID(int CourseID)
            {
                DataTable dt = GetCourse(CourseID);
                // Turns a missing course into an exception that carries the ID, so callers can
                // index the returned row without checking for an empty table.
                if (dt.Rows.Count == 0) throw new Exception(string.Format("编号为{0}的科目不存在。", CourseID));
                return dt.Rows[0];
            }

            /// <summary>
            /// 科目的计量单位编号 UnitID；科目不存在时为 0
            /// </summary>
            public static int GetCourseUnit(int CourseID)
            {
                return getInt("Select UnitID from Course where CourseID = @CourseID", true, Param("@CourseID", OleDbType.Integer, CourseID));
            }

            /// <summary>
            /// 同名、同计量单位的科目数
            /// </summary>
            public static int GetCourseExist(string CourseName, int UnitID)
            {
                // Counts exact matches on both name and unit, so the same name under a different
                // UnitID gives 0.
                return getInt("Select count(*) from Course where CourseName = @CourseName and UnitID = @UnitID", true,
                    Param("@CourseName", OleDbType.VarWChar, 50, CourseName), Param("@UnitID", OleDbType.Integer, UnitID));
            }

            /// <summary>
            /// 新建科目
            /// </summary>
            public static bool InsertCourseTran(string CourseName, int CourseTypeID, string CourseTypeName, decimal UnitPrice, int UnitID, string UnitName, string TermUnit, int LessonMinute, string Remark)
            {
                return RunTran(Comm =>
                {
                    // Orders is the current largest CourseID plus one, read on the same Comm.
                    // TermUnit is written here but Lessons is not, while the import overloads
                    // write Lessons and not TermUnit.
                    InsertRow(Comm, "Course", "CourseName,CourseTypeID,CourseTypeName,UnitPrice,UnitID,UnitName,TermUnit,LessonMinute,Remark,Orders",
                        CourseName, CourseTypeID, CourseTypeName, UnitPrice, UnitID, UnitName, TermUnit, LessonMinute, Remark, GetMaxID(Comm, "Course", "CourseID") + 1);
                    return true;
                });
            }

            /// <summary>
            /// 导入科目（在调用者的事务中）
            /// </summary>
            public static void InsertCourse(OleDbCommand Comm, string CourseName, int CourseTypeID, string CourseTypeName, decimal UnitPrice, int UnitID, string UnitName, int LessonMinute, decimal Lessons, string Remark, int Orders)
            {
                // Orders comes from the caller rather than from GetMaxID. CourseID is not in the
                // column list, so the row gets its ID on insert.
                InsertRow(Comm, "Course", "CourseName,CourseTypeID,CourseTypeName,UnitPrice,UnitID,UnitName,LessonMinute,Lessons,Remark,Orders",
                    CourseName, CourseTypeID, CourseTypeName, UnitPrice, UnitID, UnitName, LessonMinute, Lessons, Remark, Orders);
            }

            /// <summary>
            /// 按指定编号导入科目（在调用者的事务中）
            /// </summary>
            public static void InsertCourse(OleDbCommand Comm, int CourseID, string CourseName, int CourseTypeID, string CourseTypeName, decimal UnitPrice, int UnitID, string UnitName, int LessonMinute, decimal Lessons, string Remark, int Orders)
            {
                // Unlike the overload above, CourseID is in the column list, so the row keeps the
                // caller's ID rather than getting one on insert.
                InsertRow(Comm, "Course", "CourseID,CourseName,CourseTypeID,CourseTypeName,UnitPrice,UnitID,UnitName,LessonMinute,Lessons,Remark,Orders",
                    CourseID, CourseName, CourseTypeID, CourseTypeName, UnitPrice, UnitID, UnitName, LessonMinute, Lessons, Remark, Orders);
            }

            /// <summary>
            /// 修改科目；名称改了时一并改各处的科目名（Constraint.UpdateCourse）
            /// </summary>
            public static bool UpdateCourseTran(string CourseName, int CourseTypeID, string CourseTypeName, decimal UnitPrice, int UnitID, string UnitName, string TermUnit, int LessonMinute, string Remark, int LockState, int CourseID)
            {
                return RunTran(Comm =>
                {
                    // Called with the new name before the course row update, on the same Comm.
                    Constraint.UpdateCourse(Comm, CourseID, CourseName);
                    UpdateRow(Comm, "Course", "CourseName,CourseTypeID,CourseTypeName,UnitPrice,UnitID,UnitName,TermUnit,LessonMinute,Remark,LockState", "CourseID",
                        CourseName, CourseTypeID, CourseTypeName, UnitPrice, UnitID, UnitName, TermUnit, LessonMinute, Remark, LockState, CourseID);
                    return true;
                });
            }

            /// <summary>
            /// 删除科目；已有班级或消费时不能删除
            /// </summary>
            public static bool DeleteCourseTran(int CourseID)
            {
                return RunTran(Comm =>
                {
                    // The checks run in order: a class using the course is reported first, then
                    // bill items. Either exception stops the lambda before the delete.
                    if (GetCount(Comm, "Class", "CourseID", CourseID) > 0)
                        throw new Exception("该科目已开班，不能删除。");
                    // Bill items are matched on ProductType 1 together with ProductID, so only
                    // course lines count. A row whose ProductID equals CourseID but has another
                    // ProductType does not block the delete.
                    if (getInt(Comm, "Select count(*) from BillItem where ProductType = 1 and ProductID = @CourseID", true, Param("@CourseID", OleDbType.Integer, CourseID)) > 0)
                        throw new Exception("该科目已有消费记录，不能删除。");
                    exc(Comm, "Delete from Course where CourseID = @CourseID", true, Param("@CourseID", OleDbType.Integer, CourseID));
                    return true;
                });
            }
        }
        #endregion
    }
}
