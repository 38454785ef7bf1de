/*
 * Reads the daily income and expense rows for a range of account dates, optionally for one school
 * only, ordered by AccountDate.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 收支
        /// <summary>
        /// 日常收支表（Income）：Income 为 1 是收入，0 是支出
        /// </summary>
        public class Income
        {
            /// <summary>
            /// 一段时间内（按记账日期）的收支，SchoolID 为 0 时取所有校区
            /// </summary>
            public static DataTable GetIncome(string StartDate, string EndDate, int SchoolID)
            {
                // Convert.ToDateTime parses both bounds and throws on text that is not a date.
                // Both bounds are inclusive and are compared as full timestamps.
                OleDbParameter pStart = Param("@StartDate", OleDbType.DBTimeStamp, Convert.ToDateTime(StartDate));
                OleDbParameter pEnd = Param("@EndDate", OleDbType.DBTimeStamp, Convert.ToDateTime(EndDate));
                string sql = "Select * from Income where AccountDate >= @StartDate and AccountDate <= @EndDate";
                // A SchoolID of 0 or below skips the school filter, so every school is included.
                if (SchoolID > 0)
                {
                    return Query(sql + " and SchoolID = @SchoolID order by AccountDate", pStart, pEnd, Param("@SchoolID", OleDbType.Integer, SchoolID));
                }
                return Query(sql + " order by AccountDate", pStart, pEnd);
            }
        }
        #endregion
    }
}
