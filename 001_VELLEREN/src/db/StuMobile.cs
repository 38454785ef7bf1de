/*
 * Read-only queries for the student's own mobile pages: one enrolment with its class details, and
 * the lesson schedule with attendance. Both queries filter on StudentID as well as on the
 * requested key, so a StuClassID that belongs to another student yields no rows.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 学员手机端
        /// <summary>
        /// 学员手机端（自助续费、课表）所用的选班查询
        /// </summary>
        public class StuMobile
        {
            /// <summary>
            /// 学员自己的一条选班（含班级信息）；不是该学员的选班时无行
            /// </summary>
            public static DataTable GetStuClass(int StuClassID, int StudentID)
            {
                // The left join keeps the enrolment even when its Class row is missing, with the
                // class columns null. The class's SchoolID is returned as ClassSchoolID.
                return Query("Select StuClass.*, Class.CourseID, Class.CourseName, Class.ClassType, Class.TeacherName, Class.TimeRule, Class.StartDate, Class.EndDate, Class.SchoolID as ClassSchoolID from StuClass left join Class on StuClass.ClassID = Class.ClassID where StuClass.StuClassID = @StuClassID and StuClass.StudentID = @StudentID",
                    Param("@StuClassID", OleDbType.Integer, StuClassID), Param("@StudentID", OleDbType.Integer, StudentID));
            }

            /// <summary>
            /// 学员某选班（为 0 时全部在读选班）的全部上课时间及其考勤，新的在前
            /// </summary>
            public static DataTable GetStuLessonTimes(int StudentID, int StuClassID)
            {
                // The inner join limits lessons to classes this student is enrolled in. Attend is
                // joined on both the lesson and the enrolment, so only this enrolment's attendance
                // shows, and AttendID is null where none was recorded. A StuClassID of 0 or less
                // switches the filter to enrolments with ScStateID 1, and the parameter array is
                // built to match because OleDb binds by position.
                return Query("Select LessonTime.*, Class.ClassName, Classroom.ClassroomName, StuClass.StuClassID, Attend.AttendID, Attend.AtStateID, Attend.SignOn, Attend.SignOut from (((LessonTime inner join StuClass on LessonTime.ClassID = StuClass.ClassID) left join Class on LessonTime.ClassID = Class.ClassID) left join Classroom on LessonTime.ClassroomID = Classroom.ClassroomID) left join Attend on Attend.LessonTimeID = LessonTime.LessonTimeID and Attend.StuClassID = StuClass.StuClassID where StuClass.StudentID = @StudentID"
                    + (StuClassID > 0 ? " and StuClass.StuClassID = @StuClassID" : " and StuClass.ScStateID = 1") + " order by LessonTime.StartDate desc",
                    StuClassID > 0 ? new OleDbParameter[] { Param("@StudentID", OleDbType.Integer, StudentID), Param("@StuClassID", OleDbType.Integer, StuClassID) } : new OleDbParameter[] { Param("@StudentID", OleDbType.Integer, StudentID) });
            }
        }
        #endregion
    }
}
