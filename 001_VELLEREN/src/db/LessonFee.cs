/*
 * Works with the per-lesson teacher and assistant commissions stored on LessonTime rows. One
 * method overwrites both values for a single lesson. Two report methods share SumFee, which groups
 * the lessons in a date range by teacher or by assistant and totals the matching fee column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 课时提成
        /// <summary>
        /// 课时的教师、助教提成（LessonTime 表的 LessonFee、TALessonFee）
        /// </summary>
        public class LessonFee
        {
            /// <summary>
            /// 修改一节课的教师提成与助教提成
            /// </summary>
            public static bool UpdateLessonTimeTran(decimal LessonFee, decimal TALessonFee, int LessonTimeID)
            {
                return RunTran(Comm =>
                {
                    // Both fees are written together, so a caller that changes only one must pass
                    // the other's current value.
                    exc(Comm, "Update LessonTime set LessonFee = @LessonFee, TALessonFee = @TALessonFee where LessonTimeID = @LessonTimeID", true,
                        Param("@LessonFee", OleDbType.Currency, LessonFee),
                        Param("@TALessonFee", OleDbType.Currency, TALessonFee),
                        Param("@LessonTimeID", OleDbType.Integer, LessonTimeID));
                    return true;
                });
            }

            /// <summary>
            /// 一段日期内各主讲老师的课时提成之和（TeacherID、TeacherName、LessonFee）；SchoolID 为 0 时取所有校区
            /// </summary>
            public static DataTable GetLessonFee(int SchoolID, string StartDate, string EndDate)
            {
                return SumFee("TeacherID", "TeacherName", "LessonFee", SchoolID, StartDate, EndDate);
            }

            /// <summary>
            /// 一段日期内各助教的课时提成之和（AssistantID、AssistantName、TALessonFee）；SchoolID 为 0 时取所有校区
            /// </summary>
            public static DataTable GetTALessonFee(int SchoolID, string StartDate, string EndDate)
            {
                return SumFee("AssistantID", "AssistantName", "TALessonFee", SchoolID, StartDate, EndDate);
            }

            /// <summary>
            /// IDField, NameField and FeeField are pasted into the SQL as text; the only values
            /// passed in come from the two methods above.
            /// </summary>
            private static DataTable SumFee(string IDField, string NameField, string FeeField, int SchoolID, string StartDate, string EndDate)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                ps.Add(Param("@StartDate", OleDbType.DBTimeStamp, Convert.ToDateTime(StartDate).Date));
                // The end bound is the midnight after EndDate, compared with <, so the whole end
                // day counts. An EndDate on day D, with any time part, covers lessons up to
                // 23:59:59 of D.
                ps.Add(Param("@EndDate", OleDbType.DBTimeStamp, Convert.ToDateTime(EndDate).Date.AddDays(1)));
                string sql = "Select LessonTime." + IDField + ", max(LessonTime." + NameField + ") as " + NameField + ", sum(LessonTime." + FeeField + ") as " + FeeField +
                             " from LessonTime inner join Class on LessonTime.ClassID = Class.ClassID where LessonTime.StartDate >= @StartDate and LessonTime.StartDate < @EndDate" +
                             " and LessonTime." + IDField + " is not null and LessonTime." + IDField + " > 0";
                if (SchoolID > 0)
                {
                    sql += " and Class.SchoolID = @SchoolID";
                    ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID));
                }
                // Grouping is by ID alone, and max() picks one name per ID when the stored names
                // differ.
                return Query(sql + " group by LessonTime." + IDField, ps.ToArray());
            }
        }
        #endregion
    }
}
