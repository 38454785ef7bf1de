/*
 * Serves the change screens. Read methods join Change with StuClass, or StuClass with Class and
 * Student, to show the student, the class and what is left on an enrolment. Remaining money for
 * QType 2 enrolments comes from ChangeManager.accIntoAccountAndLessons, for others from remaining
 * lessons times UnitPrice. Creating, editing and deleting a change is passed straight to
 * ChangeManager, while UpdateChange writes NewStuClassID directly with no caller's command.
 */
using System;
using System.Data;
using System.Data.OleDb;
using VELLEREN.Kernel;

namespace VELLEREN
{
    public partial class db
    {
        #region 异动
        /// <summary>
        /// 异动（退费、转班、转出）表
        /// </summary>
        public class Change
        {
            /// <summary>
            /// 获取异动及其选班的学员、班级、计量方式与有效期
            /// </summary>
            public static DataTable GetChange(int ChangeID)
            {
                // The join is an inner join written in the where clause, so a change whose
                // StuClass row no longer exists returns no row at all, unlike GetChanges.
                return Query("Select Change.*, StuClass.StudentID, StuClass.StudentName, StuClass.ClassID, StuClass.ClassName, StuClass.QType, StuClass.ExpiryDate, StuClass.SchoolID from Change, StuClass where Change.StuClassID = StuClass.StuClassID and Change.ChangeID = @ChangeID",
                    Param("@ChangeID", OleDbType.Integer, ChangeID));
            }

            /// <summary>
            /// 学员（表 Student）与其在读的选班（表 StuClass，含开班日期）
            /// </summary>
            public static DataSet GetStuClass(int StudentID)
            {
                // Both tables are added as copies because a DataTable can belong to only one
                // DataSet; callers find them by the names Student and StuClass. ScStateID 1 keeps
                // only current enrolments, newest first.
                DataSet ds = new DataSet();
                DataTable stu = Query("Select StudentID, StudentName, SchoolID, SchoolName from Student where StudentID = @StudentID", Param("@StudentID", OleDbType.Integer, StudentID));
                stu.TableName = "Student";
                ds.Tables.Add(stu.Copy());
                DataTable sc = Query("Select StuClass.*, Class.StartDate, Class.ClassType from StuClass, Class where StuClass.ClassID = Class.ClassID and StuClass.StudentID = @StudentID and StuClass.ScStateID = 1 order by StuClass.DateAndTime desc",
                    Param("@StudentID", OleDbType.Integer, StudentID));
                sc.TableName = "StuClass";
                ds.Tables.Add(sc.Copy());
                return ds;
            }

            /// <summary>
            /// 选班的班级与选班信息
            /// </summary>
            public static DataTable GetClass(int StuClassID)
            {
                return Query("Select Class.*, StuClass.StuClassID, StuClass.StudentID, StuClass.StudentName, StuClass.QType, StuClass.Lessons as StuLessons, StuClass.CourseProgress as StuCourseProgress, StuClass.UnitPrice, StuClass.ExpiryDate from Class, StuClass where Class.ClassID = StuClass.ClassID and StuClass.StuClassID = @StuClassID",
                    Param("@StuClassID", OleDbType.Integer, StuClassID));
            }

            /// <summary>
            /// 可作为转入目标的同一学员的其它在读选班
            /// </summary>
            public static DataTable GetNewStuClass(int StuClassID)
            {
                // OleDb matches parameters by position, not by name, so the id used twice in the
                // text needs two parameters added in the same order; the subquery finds the
                // student, and the outer filter drops the enrolment itself.
                return Query("Select StuClassID, ClassID, ClassName from StuClass where StudentID = (Select StudentID from StuClass where StuClassID = @StuClassID) and StuClassID <> @StuClassID2 and ScStateID = 1 order by DateAndTime desc",
                    Param("@StuClassID", OleDbType.Integer, StuClassID), Param("@StuClassID2", OleDbType.Integer, StuClassID));
            }

            /// <summary>
            /// 选班的剩余课时（课时－已上课时）
            /// </summary>
            public static decimal GetStuClassLessons(int StuClassID)
            {
                // Remaining lessons are Lessons minus CourseProgress, e.g. 40 − 12.5 = 27.5; a
                // missing row or a null column yields 0 rather than an error.
                object o = getValue("Select Lessons - CourseProgress from StuClass where StuClassID = @StuClassID", true, Param("@StuClassID", OleDbType.Integer, StuClassID));
                return o == null || o == DBNull.Value ? 0 : Convert.ToDecimal(o);
            }

            /// <summary>
            /// 选班的剩余课时（在调用者的事务中）
            /// </summary>
            public static decimal GetStuClassLessons(OleDbCommand Comm, int StuClassID)
            {
                // Runs on the caller's command, so the read happens within that caller's
                // transaction and can be used between writes in the same RunTran.
                return getDecimal(Comm, "Select Lessons - CourseProgress from StuClass where StuClassID = @StuClassID", true, Param("@StuClassID", OleDbType.Integer, StuClassID));
            }

            /// <summary>
            /// 选班剩余课时的金额（剩余课时×单价）；按期的选班为实收未退的金额（同退费计算）
            /// </summary>
            public static decimal GetStuClassMoney(int StuClassID)
            {
                // QType 2 takes orAllAccount from the refund calculation with 0 as its first
                // argument; any other QType is priced as remaining lessons times UnitPrice, e.g.
                // 27.5 × 80 = 2200, with 0 when the row or value is missing.
                if (getInt("Select QType from StuClass where StuClassID = @StuClassID", true, Param("@StuClassID", OleDbType.Integer, StuClassID)) == 2)
                    return ChangeManager.accIntoAccountAndLessons(0, StuClassID).orAllAccount;
                object o = getValue("Select (Lessons - CourseProgress) * UnitPrice from StuClass where StuClassID = @StuClassID", true, Param("@StuClassID", OleDbType.Integer, StuClassID));
                return o == null || o == DBNull.Value ? 0 : Convert.ToDecimal(o);
            }

            /// <summary>
            /// 新建异动（ChangeManager.InsertChangeTran，退回的课时明细由它按消费明细算出），返回异动编号
            /// </summary>
            public static int InsertChangeTran(int StuClassID, int ChangeType, string DateAndTime, decimal Lessons, decimal IntoAccount, object GetDateTime, object NewStuClassID, int UserID, string TrueName, string Remark, bool OverLessons, int UnitID, object ExpiryDate, DataTable BackInfo)
            {
                return ChangeManager.InsertChangeTran(StuClassID, ChangeType, DateAndTime, Lessons, IntoAccount, GetDateTime, NewStuClassID, UserID, TrueName, Remark, OverLessons, ExpiryDate);
            }

            /// <summary>
            /// 修改异动（ChangeManager.UpdateChangeTran）
            /// </summary>
            public static bool UpdateChangeTran(int ChangeType, string DateAndTime, int Lessons, decimal IntoAccount, object GetDateTime, object NewStuClassID, int UserID, string TrueName, string Remark, int LastUnitID, object ExpiryDate, int ChangeID)
            {
                return ChangeManager.UpdateChangeTran(ChangeType, DateAndTime, Lessons, IntoAccount, GetDateTime, NewStuClassID, UserID, TrueName, Remark, LastUnitID, ExpiryDate, ChangeID);
            }

            /// <summary>
            /// 异动列表（新的在前），含选班的学员与班级：异动处理保存后转到的 Affairs/Change.aspx 用
            /// </summary>
            public static DataTable GetChanges()
            {
                // The left join keeps changes whose StuClass row is gone, with StudentName and
                // ClassName null; the query binds no parameters.
                return getDT("select c.ChangeID, c.StuClassID, c.ChangeType, c.DateAndTime, c.Lessons, c.IntoAccount, c.TrueName, c.Remark, s.StudentName, s.ClassName from Change c left join StuClass s on s.StuClassID = c.StuClassID order by c.ChangeID desc");
            }

            /// <summary>
            /// 删除异动（ChangeManager.DeleteChangeTran）
            /// </summary>
            public static bool DeleteChangeTran(int ChangeID)
            {
                return ChangeManager.DeleteChangeTran(ChangeID);
            }

            /// <summary>
            /// 设置异动转入的选班
            /// </summary>
            public static void UpdateChange(int NewStuClassID, int ChangeID)
            {
                // Takes no command, so it cannot join a caller's RunTran, and nothing tells the
                // caller whether a row with this ChangeID matched.
                exc("Update Change set NewStuClassID = @NewStuClassID where ChangeID = @ChangeID",
                    Param("@NewStuClassID", OleDbType.Integer, NewStuClassID), Param("@ChangeID", OleDbType.Integer, ChangeID));
            }
        }
        #endregion
    }
}
