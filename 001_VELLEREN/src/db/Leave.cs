/*
 * Reads and writes student leave records in the Leave table. Reads go straight through Query.
 * Inserts and updates run InsertRow or UpdateRow inside RunTran and report whether any row was
 * affected. The shorter InsertLeave overload first looks up the student's school with GetValues,
 * then calls the full overload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 请假
        /// <summary>
        /// 学员请假表
        /// </summary>
        public class Leave
        {
            /// <summary>
            /// 获取请假
            /// </summary>
            public static DataTable GetLeave(int LeaveID)
            {
                return Query("Select * from Leave where LeaveID = @LeaveID", Param("@LeaveID", OleDbType.Integer, LeaveID));
            }

            /// <summary>
            /// 学员在某日的请假（该日在请假起止日期内）
            /// </summary>
            public static DataTable GetLeave(int StudentID, string Date)
            {
                DateTime d = DateTime.Parse(Date);
                // A leave covers the day when it starts before the next midnight and ends at or
                // after this midnight. For day D, a leave ending exactly at 00:00 of D is found,
                // but one starting at 00:00 of D+1 is not. The OLE DB provider binds parameters by
                // position, so @DayEnd must stay ahead of @DayStart, as in the SQL.
                return Query("Select * from Leave where StudentID = @StudentID and StartDate < @DayEnd and EndDate >= @DayStart order by DateAndTime desc",
                    Param("@StudentID", OleDbType.Integer, StudentID), Param("@DayEnd", OleDbType.DBTimeStamp, d.Date.AddDays(1)), Param("@DayStart", OleDbType.DBTimeStamp, d.Date));
            }

            /// <summary>
            /// 学员的全部请假（含学员所在校区），新的在前
            /// </summary>
            public static DataTable GetLeaves(int StudentID)
            {
                // The inner join with Student drops any leave whose student row no longer exists.
                return Query("Select Leave.*, Student.SchoolID from Leave, Student where Leave.StudentID = Student.StudentID and Leave.StudentID = @StudentID order by Leave.StartDate desc", Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 登记请假
            /// </summary>
            public static bool InsertLeave(int StudentID, string StudentName, string DateAndTime, string StartDate, string EndDate, int PostSchoolID, string PostSchoolName, int UserID, string TrueName, string Remark)
            {
                // InsertTime is stamped with the current local time, apart from the DateAndTime
                // the caller supplies. The lambda yields true only when InsertRow returns more
                // than zero.
                return RunTran(Comm => InsertRow(Comm, "Leave", "StudentID,StudentName,DateAndTime,StartDate,EndDate,PostSchoolID,PostSchoolName,UserID,TrueName,Remark,InsertTime",
                    StudentID, StudentName, DateAndTime, StartDate, EndDate, PostSchoolID, PostSchoolName, UserID, TrueName, Remark, DateTime.Now) > 0);
            }

            /// <summary>
            /// 登记请假，所在校区取学员的校区
            /// </summary>
            public static bool InsertLeave(int StudentID, string StudentName, string DateAndTime, string StartDate, string EndDate, int UserID, string TrueName, string Remark)
            {
                List<object> s = GetValues("Student", "SchoolID, SchoolName", "StudentID", StudentID);
                // When the lookup returns null or too few values, the school falls back to 0 and
                // an empty name. A DBNull name becomes an empty string through ToString.
                return InsertLeave(StudentID, StudentName, DateAndTime, StartDate, EndDate, s != null && s.Count > 0 ? Convert.ToInt32(s[0]) : 0, s != null && s.Count > 1 ? s[1].ToString() : "", UserID, TrueName, Remark);
            }

            /// <summary>
            /// 修改请假
            /// </summary>
            public static bool UpdateLeave(string DateAndTime, string StartDate, string EndDate, int UserID, string TrueName, string Remark, int LeaveID)
            {
                // Only the dates, handler and remark change; StudentID and the PostSchool fields
                // stay as they were registered.
                return RunTran(Comm => UpdateRow(Comm, "Leave", "DateAndTime,StartDate,EndDate,UserID,TrueName,Remark", "LeaveID",
                    DateAndTime, StartDate, EndDate, UserID, TrueName, Remark, LeaveID) > 0);
            }

            /// <summary>
            /// 删除请假
            /// </summary>
            public static bool DeleteLeave(int LeaveID)
            {
                // Runs without RunTran and returns true only when at least one row was deleted, so
                // an unknown LeaveID gives false.
                return exc("Delete from Leave where LeaveID = @LeaveID", Param("@LeaveID", OleDbType.Integer, LeaveID)) > 0;
            }
        }
        #endregion
    }
}
