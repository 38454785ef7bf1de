/*
 * Handles one-to-one classes (ClassType 1) by delegating to StuClass and StuClassManager and
 * filtering or syncing their results. GetStuClass removes non-one-to-one rows from the general
 * query. InsertOneClassTran finds the course record created for a bill item, then passes on the
 * class data. UpdateStuClassTran rewrites a student's class record in one transaction and can copy
 * its lesson count and expiry to the class row.
 */
using System;
using System.Data;
using System.Data.OleDb;
using VELLEREN.Kernel;

namespace VELLEREN
{
    public partial class db
    {
        #region 一对一班级
        /// <summary>
        /// 一对一（ClassType 为 1）的班级与选班
        /// </summary>
        public class TimeClass
        {
            /// <summary>
            /// 选班所在的班级
            /// </summary>
            public static DataTable GetClass(int StuClassID)
            {
                return StuClass.GetClass(StuClassID);
            }

            /// <summary>
            /// 学员在某科目一对一班级中的选班；normalState 为 true 时只取在读的
            /// </summary>
            public static DataTable GetStuClass(int CourseID, int StudentID, bool normalState)
            {
                DataTable dt = StuClass.GetStuClass(CourseID, StudentID, normalState);
                // Select returns a snapshot, so rows can be deleted in the loop. AcceptChanges
                // then drops them, leaving only ClassType 1 rows.
                foreach (DataRow dr in dt.Select("ClassType <> 1")) dr.Delete();
                dt.AcceptChanges();
                return dt;
            }

            /// <summary>
            /// 为消费明细所购的课时包新建一对一班级并选班（StuClassManager.InsertOneClassTran），返回选班编号
            /// </summary>
            public static int InsertOneClassTran(int BillItemID, int StudentID, int ClassID, string ClassName, int CourseID, string CourseName, int ClassType, int TeacherID, string TeacherName, int HeadTeacherID, string HeadTeacherName, string TimeRule, int ClassroomID, string ClassroomName, string StartDate, object EndDate, int PlanCount, int Lessons, object ExpiryDate, int LessonMinute, decimal LessonFee, string Custom1, string Custom2, string Custom3, string Custom4, string Custom5, string SetParameters, int AutoAbsent, int AutoLT, string Remark, int SchoolID, string SchoolName, string DateAndTime, int ContinueReg, int PostSchoolID, string PostSchoolName, int UserID, string TrueName)
            {
                // If one bill item has several StuCourse rows, the highest StuCourseID is used.
                int StuCourseID = getInt("Select max(StuCourseID) from StuCourse where BillItemID = @BillItemID", true, Param("@BillItemID", OleDbType.Integer, BillItemID));
                // Passes the caller's values through, fixing two of the manager's arguments to 0
                // and DBNull.Value.
                return StuClassManager.InsertOneClassTran(StuCourseID, StudentID, ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, HeadTeacherID, HeadTeacherName, TimeRule, ClassroomID, ClassroomName, StartDate, EndDate, PlanCount, Lessons, ExpiryDate, LessonMinute, LessonFee, 0, Custom1, Custom2, Custom3, Custom4, Custom5, SetParameters, AutoAbsent, AutoLT, Remark, SchoolID, SchoolName, DateAndTime, DBNull.Value, ContinueReg, PostSchoolID, PostSchoolName, UserID, TrueName);
            }

            /// <summary>
            /// 续费或修改一对一选班：续报、计量方式、课时、有效期、最后消费明细；SyncLessons、SyncTime 为 1 时同步班级的课时与结课日期
            /// </summary>
            public static void UpdateStuClassTran(int ContinueReg, int QType, int Lessons, object ExpiryDate, int SyncLessons, int SyncTime, int ClassID, int StuClassID, int ClassType, int BillItemID)
            {
                RunTran(Comm =>
                {
                    // Lessons is stored as decimal, and a null ExpiryDate is written as DBNull.
                    // BillItemID is saved as LastBillItemID.
                    UpdateRow(Comm, "StuClass", "ContinueReg,QType,Lessons,ExpiryDate,LastBillItemID,SyncClassLessons,SyncClassTime", "StuClassID", ContinueReg, QType, (decimal)Lessons, ExpiryDate ?? DBNull.Value, BillItemID, SyncLessons, SyncTime, StuClassID);
                    // The Class row changes only when the class is one-to-one and the matching
                    // sync flag is 1. SyncTime copies the student's ExpiryDate to the class
                    // EndDate, and null clears it.
                    if (ClassType == 1 && SyncLessons == 1)
                        exc(Comm, "Update Class set Lessons = @Lessons where ClassID = @ClassID", true, Param("@Lessons", OleDbType.Currency, (decimal)Lessons), Param("@ClassID", OleDbType.Integer, ClassID));
                    if (ClassType == 1 && SyncTime == 1)
                        exc(Comm, "Update Class set EndDate = @EndDate where ClassID = @ClassID", true, Param("@EndDate", OleDbType.DBTimeStamp, ExpiryDate ?? DBNull.Value), Param("@ClassID", OleDbType.Integer, ClassID));
                    return true;
                });
            }
        }
        #endregion
    }
}
