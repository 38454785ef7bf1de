/*
 * Counts pending tasks for the mobile dashboard. GetServiceReminder and GetAffairsReminder build
 * count queries and pass them to the shared Count helper, which narrows them to one school when
 * SchoolID is positive. Results come back as lists of decimals in a fixed order, so callers read
 * them by position.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 手机版工作台
        /// <summary>
        /// 手机版工作台的待办计数（校区为 0 时不限）
        /// </summary>
        public class Mobile
        {
            /// <summary>
            /// 数出满足条件的行；校区大于 0 时再加 SchoolID 条件
            /// </summary>
            static decimal Count(string sql, int SchoolID, params OleDbParameter[] parameters)
            {
                // Count appends its condition with "and", so every SQL passed in must already end
                // in a where clause. @SchoolID is added last to match its placeholder's position.
                List<OleDbParameter> ps = new List<OleDbParameter>(parameters);
                if (SchoolID > 0)
                {
                    sql += " and SchoolID = @SchoolID";
                    ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID));
                }
                return getInt(sql, true, ps.ToArray());
            }

            /// <summary>
            /// 客服待办：{ 今天及以前应回访的潜在学员数（公共资源模式下不含公共的，同 Mobile/Consultant/ReplyDate）, 今天及以前应回访的学员数 }
            /// </summary>
            public static List<decimal> GetServiceReminder(int SchoolID, int UserID)
            {
                // Midnight of tomorrow with a strict less-than takes in every reply date up to the
                // end of today, earlier overdue ones included.
                DateTime end = DateTime.Today.AddDays(1);
                List<decimal> r = new List<decimal>();
                r.Add(Count("Select count(*) from Potential where NextReplyDate < @End and UserID = @UserID" + (swq.PotentialMode == 3 ? " and IsPublic = 0" : ""), SchoolID,
                    Param("@End", OleDbType.DBTimeStamp, end), Param("@UserID", OleDbType.Integer, UserID)));
                r.Add(Count("Select count(*) from Student where NextReplyDate < @End and UserID = @UserID", SchoolID,
                    Param("@End", OleDbType.DBTimeStamp, end), Param("@UserID", OleDbType.Integer, UserID)));
                return r;
            }

            /// <summary>
            /// 教务待办：{ 待排课的班级数（排课课时不足、排到三天后之前，同排课页 Class/ArrangeCourse）, 剩余课时不足 2 的在读按课时选班数（QType 1；按期、按月的选班没有课时可尽，同签到与续费的剩余课时） }
            /// </summary>
            public static List<decimal> GetAffairsReminder(int SchoolID)
            {
                List<decimal> r = new List<decimal>();
                // The cutoff is three days past today's midnight, and a null LastArrangeDate also
                // satisfies the date condition.
                r.Add(Count("Select count(*) from Class where ArrangeLessons < Lessons and (LastArrangeDate < @NowDate or LastArrangeDate is null)", SchoolID,
                    Param("@NowDate", OleDbType.DBTimeStamp, DateTime.Today.AddDays(3))));
                // For example, a selection with Lessons 20 and CourseProgress 19 has 1 left and is
                // counted; one with CourseProgress 18 has 2 left and is not.
                r.Add(Count("Select count(*) from StuClass where ScStateID = 1 and QType = 1 and Lessons - CourseProgress < 2", SchoolID));
                return r;
            }
        }
        #endregion
    }
}
