/*
 * Reads per-class figures for reports and charts from the LessonTime, Class, StuClass, Change and
 * Attend tables, with each method sending one parameterized statement through Query and returning
 * its table, except GetClassFee, which hands straight to Class.GetClassFee. No state is kept
 * between calls, so they can be made in any order. OLE DB binds parameters by position, so a class
 * ID used in several places of one statement is passed again as @ClassID2 and @ClassID3, in the
 * order the placeholders appear.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 班级图表
        /// <summary>
        /// 班级报告与图表用的统计
        /// </summary>
        public class MSChartReport
        {
            /// <summary>
            /// 班级的出勤：sAllCount 应到人次（实到、请假、旷课之和），sFactCount 实到人次；
            /// StartDate、EndDate 不为 null 时只算该段日期内的课
            /// </summary>
            public static DataTable GetAttendance(int ClassID, object StartDate, object EndDate)
            {
                // Parameters go into the list in the same order their placeholders are appended to
                // the SQL, which positional binding requires.
                List<OleDbParameter> ps = new List<OleDbParameter>();
                ps.Add(Param("@ClassID", OleDbType.Integer, ClassID));
                string sql = "Select sum(FactCount + LeaveCount + TruancyCount) as sAllCount, sum(FactCount) as sFactCount from LessonTime where ClassID = @ClassID";
                // A null, DBNull or empty-text StartDate leaves the lower bound off; any other
                // value must convert to a date or Convert.ToDateTime throws.
                if (StartDate != null && StartDate != DBNull.Value && StartDate.ToString() != "")
                {
                    sql += " and StartDate >= @StartDate";
                    ps.Add(Param("@StartDate", OleDbType.DBTimeStamp, Convert.ToDateTime(StartDate)));
                }
                if (EndDate != null && EndDate != DBNull.Value && EndDate.ToString() != "")
                {
                    sql += " and StartDate < @EndDate";
                    // The end date is cut to midnight and moved one day on, and the comparison is
                    // strict, so lessons starting at any time on the end day itself are counted.
                    ps.Add(Param("@EndDate", OleDbType.DBTimeStamp, Convert.ToDateTime(EndDate).Date.AddDays(1)));
                }
                DataTable dt = Query(sql, ps.ToArray());
                // 没有课时 sum 为空，视为没有出勤数据
                if (dt.Rows.Count > 0 && dt.Rows[0]["sAllCount"] == DBNull.Value) dt.Rows.Clear();
                return dt;
            }

            /// <summary>
            /// 班级的学费收入（同 Class.GetClassFee）
            /// </summary>
            public static decimal GetClassFee(int ClassID)
            {
                return Class.GetClassFee(ClassID);
            }

            /// <summary>
            /// 课时量：Class_Lessons 班级的总课时，StuClass_Lessons 学员平均购买的课时
            /// </summary>
            public static DataTable GetFullLesson(int ClassID)
            {
                // If the class has no StuClass rows the average is null and StuClass_Lessons comes
                // back as DBNull; an unknown ClassID gives no row at all.
                return Query("Select Class.Lessons as Class_Lessons, (select avg(StuClass.Lessons) from StuClass where StuClass.ClassID = @ClassID) as StuClass_Lessons " +
                             "from Class where Class.ClassID = @ClassID2",
                    Param("@ClassID", OleDbType.Integer, ClassID), Param("@ClassID2", OleDbType.Integer, ClassID));
            }

            /// <summary>
            /// 异动：第 0 列为班级的选班数，第 1 列为其中办理过异动的选班数
            /// </summary>
            public static DataTable GetChange(int ClassID)
            {
                // The distinct count means a StuClass with several Change rows is counted only
                // once in ChangeCount.
                return Query("Select (select count(*) from StuClass where ClassID = @ClassID) as AllCount, " +
                             "(select count(distinct Change.StuClassID) from Change, StuClass where Change.StuClassID = StuClass.StuClassID and StuClass.ClassID = @ClassID2) as ChangeCount",
                    Param("@ClassID", OleDbType.Integer, ClassID), Param("@ClassID2", OleDbType.Integer, ClassID));
            }

            /// <summary>
            /// 教师成本：LessonFee 班级设定的每课时课酬，ClassFee 按它乘已上课时，UserFee 各节课记的教师与助教提成之和
            /// </summary>
            public static DataTable GetTeacherFee(int ClassID)
            {
                // Only lessons with LeStateID above zero feed ClassFee, while UserFee sums every
                // lesson of the class, and isnull turns an empty sum into 0. For example, a
                // LessonFee of 50 and qualifying lessons summing to 12 give a ClassFee of 600.
                return Query("Select Class.LessonFee, " +
                             "Class.LessonFee * (select isnull(sum(Lessons), 0) from LessonTime where LessonTime.ClassID = @ClassID and LessonTime.LeStateID > 0) as ClassFee, " +
                             "(select isnull(sum(LessonFee + TALessonFee), 0) from LessonTime where LessonTime.ClassID = @ClassID2) as UserFee " +
                             "from Class where Class.ClassID = @ClassID3",
                    Param("@ClassID", OleDbType.Integer, ClassID), Param("@ClassID2", OleDbType.Integer, ClassID), Param("@ClassID3", OleDbType.Integer, ClassID));
            }

            /// <summary>
            /// 班级每节课的考勤消费（attendPrice）
            /// </summary>
            public static DataTable GetAttendPrice(int ClassID)
            {
                // The join is inner, so lessons with no Attend rows do not appear in the result at
                // all.
                return Query("Select LessonTime.LessonTimeID, sum(Attend.Price) as attendPrice from Attend, LessonTime " +
                             "where Attend.LessonTimeID = LessonTime.LessonTimeID and LessonTime.ClassID = @ClassID group by LessonTime.LessonTimeID",
                    Param("@ClassID", OleDbType.Integer, ClassID));
            }
        }
        #endregion
    }
}
