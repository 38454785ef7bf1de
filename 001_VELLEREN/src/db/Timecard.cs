using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 员工刷卡考勤
        /// <summary>
        /// 员工刷卡考勤（Timecard）：每人每天一行，上午、下午、晚上各记第一次刷卡（Start）与最后一次刷卡（End）
        /// </summary>
        public class Timecard
        {
            /// <summary>
            /// 刷卡结果：ReturnNum -1 卡号不存在，1 刷卡成功，5 刷卡无效（不在任何时段）
            /// </summary>
            public class SingnInReturn
            {
                /// <summary>
                /// 结果码
                /// </summary>
                public int ReturnNum = -1;
                /// <summary>
                /// 刷卡的员工，卡号不存在时为 0
                /// </summary>
                public int UserID = 0;
            }

            /// <summary>
            /// 员工某天的考勤
            /// </summary>
            public static DataTable GetTimecard(string DateAndTime, int UserID)
            {
                DateTime d = Convert.ToDateTime(DateAndTime).Date;
                return Query("Select * from Timecard where UserID = @UserID and DateAndTime >= @StartDate and DateAndTime < @EndDate",
                    Param("@UserID", OleDbType.Integer, UserID), Param("@StartDate", OleDbType.DBTimeStamp, d), Param("@EndDate", OleDbType.DBTimeStamp, d.AddDays(1)));
            }

            /// <summary>
            /// 一段日期内的考勤（含员工姓名），按员工、日期排序；SchoolID 为 0 时取所有校区
            /// </summary>
            public static DataTable GetTimecards(string StartDate, string EndDate, int SchoolID)
            {
                List<OleDbParameter> ps = new List<OleDbParameter>();
                ps.Add(Param("@StartDate", OleDbType.DBTimeStamp, Convert.ToDateTime(StartDate).Date));
                ps.Add(Param("@EndDate", OleDbType.DBTimeStamp, Convert.ToDateTime(EndDate).Date.AddDays(1)));
                string sql = "Select Timecard.TimecardID, Timecard.UserID, Timecard.SchoolID, Timecard.DateAndTime, Timecard.AMStart, Timecard.AMEnd, Timecard.PMStart, Timecard.PMEnd, Timecard.NightStart, Timecard.NightEnd, Users.TrueName from Timecard inner join Users on Timecard.UserID = Users.UserID " +
                             "where Timecard.DateAndTime >= @StartDate and Timecard.DateAndTime < @EndDate";
                if (SchoolID > 0)
                {
                    sql += " and Timecard.SchoolID = @SchoolID";
                    ps.Add(Param("@SchoolID", OleDbType.Integer, SchoolID));
                }
                return Query(sql + " order by Timecard.UserID, Timecard.DateAndTime", ps.ToArray());
            }

            /// <summary>
            /// 刷卡：按卡号找员工，当天没有考勤行时新建；该时段没有开始时间时记为开始，否则记为结束
            /// </summary>
            public static SingnInReturn InsertSignInTran(int SchoolID, string DateAndTime, VELLEREN.Timecard TimeLabel, string SignInID)
            {
                SingnInReturn r = new SingnInReturn();
                DateTime now = Convert.ToDateTime(DateAndTime);
                return RunTran(Comm =>
                {
                    List<object> user = getValues(Comm, "Select UserID from Users where SignInID = @SignInID and LockState = 1", true, Param("@SignInID", OleDbType.VarWChar, SignInID));
                    if (string.IsNullOrEmpty(SignInID) || user.Count == 0) return r;
                    r.UserID = Convert.ToInt32(user[0]);
                    if (TimeLabel == VELLEREN.Timecard.None)
                    {
                        r.ReturnNum = 5;
                        return r;
                    }
                    string col = TimeLabel == VELLEREN.Timecard.AM ? "AM" : TimeLabel == VELLEREN.Timecard.PM ? "PM" : "Night";
                    List<object> row = getValues(Comm, "Select TimecardID, " + col + "Start from Timecard where UserID = @UserID and DateAndTime >= @StartDate and DateAndTime < @EndDate", true,
                        Param("@UserID", OleDbType.Integer, r.UserID), Param("@StartDate", OleDbType.DBTimeStamp, now.Date), Param("@EndDate", OleDbType.DBTimeStamp, now.Date.AddDays(1)));
                    if (row.Count == 0)
                    {
                        InsertRow(Comm, "Timecard", "UserID,SchoolID,DateAndTime," + col + "Start", r.UserID, SchoolID, now.Date, now);
                    }
                    else
                    {
                        exc(Comm, "Update Timecard set " + col + (row[1] == DBNull.Value ? "Start" : "End") + " = @Time where TimecardID = @TimecardID", true,
                            Param("@Time", OleDbType.DBTimeStamp, now), Param("@TimecardID", OleDbType.Integer, row[0]));
                    }
                    r.ReturnNum = 1;
                    return r;
                });
            }

            /// <summary>
            /// 修改考勤的校区与各时段时间（DBNull 为未刷卡）
            /// </summary>
            public static void UpdateTimecardTran(int SchoolID, object AMStart, object AMEnd, object PMStart, object PMEnd, object NightStart, object NightEnd, int TimecardID)
            {
                RunTran(Comm => UpdateRow(Comm, "Timecard", "SchoolID,AMStart,AMEnd,PMStart,PMEnd,NightStart,NightEnd", "TimecardID",
                    SchoolID, ToTime(AMStart), ToTime(AMEnd), ToTime(PMStart), ToTime(PMEnd), ToTime(NightStart), ToTime(NightEnd), TimecardID));
            }

            /// <summary>
            /// 页面传来的时间文字转为日期时间，空与无法识别的为 DBNull
            /// </summary>
            private static object ToTime(object value)
            {
                DateTime d;
                if (value is DateTime) return value;
                return value != null && DateTime.TryParse(value.ToString(), out d) ? (object)d : DBNull.Value;
            }

            /// <summary>
            /// 删除考勤
            /// </summary>
            public static void DeleteTimecardTran(int TimecardID)
            {
                RunTran(Comm => exc(Comm, "Delete from Timecard where TimecardID = @TimecardID", true, Param("@TimecardID", OleDbType.Integer, TimecardID)));
            }
        }
        #endregion
    }
}
