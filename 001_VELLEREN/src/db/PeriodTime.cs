/*
 * Adds, edits and deletes class periods, each in its own transaction through RunTran, and each
 * returns true once its statement has run. The period name is always rebuilt from the start time,
 * a tilde and the end time, so 08:00 to 09:30 is stored as "08:00~09:30" and the name changes
 * whenever the times change. GroupType is written with the same value as PeriodTimeGroupID on both
 * insert and update.
 */
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 上课时段
        /// <summary>
        /// 上课时段表（PeriodTime），时段名为“开始~结束”
        /// </summary>
        public class PeriodTime
        {
            /// <summary>
            /// 添加时段，排在最后，默认启用
            /// </summary>
            public static bool InsertPeriodTime(string StartTime, string EndTime, int PeriodTimeGroupID)
            {
                return RunTran(Comm =>
                {
                    // The sort order is the highest PeriodTimeID plus one, not a value read from
                    // the Orders column. LockState is fixed at 1.
                    int Orders = GetMaxID(Comm, "PeriodTime", "PeriodTimeID") + 1;
                    // Parameters are passed in the same order as their placeholders, because OleDb
                    // matches them by position, not by name.
                    exc(Comm, "Insert into PeriodTime(PeriodTimeName, PeriodTimeGroupID, GroupType, StartTime, EndTime, Orders, LockState)values(@PeriodTimeName, @PeriodTimeGroupID, @GroupType, @StartTime, @EndTime, @Orders, 1)", true,
                        Param("@PeriodTimeName", OleDbType.VarWChar, StartTime + "~" + EndTime), Param("@PeriodTimeGroupID", OleDbType.Integer, PeriodTimeGroupID), Param("@GroupType", OleDbType.Integer, PeriodTimeGroupID),
                        Param("@StartTime", OleDbType.VarWChar, StartTime), Param("@EndTime", OleDbType.VarWChar, EndTime), Param("@Orders", OleDbType.Integer, Orders));
                    return true;
                });
            }

            /// <summary>
            /// 修改时段的开始、结束时间与分组
            /// </summary>
            public static bool UpdatePeriodTime(string StartTime, string EndTime, int PeriodTimeGroupID, int PeriodTimeID)
            {
                return RunTran(Comm =>
                {
                    // Orders and LockState are left unchanged; only the name, the group and the
                    // times are rewritten.
                    exc(Comm, "Update PeriodTime set PeriodTimeName = @PeriodTimeName, PeriodTimeGroupID = @PeriodTimeGroupID, GroupType = @GroupType, StartTime = @StartTime, EndTime = @EndTime where PeriodTimeID = @PeriodTimeID", true,
                        Param("@PeriodTimeName", OleDbType.VarWChar, StartTime + "~" + EndTime), Param("@PeriodTimeGroupID", OleDbType.Integer, PeriodTimeGroupID), Param("@GroupType", OleDbType.Integer, PeriodTimeGroupID),
                        Param("@StartTime", OleDbType.VarWChar, StartTime), Param("@EndTime", OleDbType.VarWChar, EndTime), Param("@PeriodTimeID", OleDbType.Integer, PeriodTimeID));
                    return true;
                });
            }

            /// <summary>
            /// 删除时段
            /// </summary>
            public static bool DelPeriodTime(int PeriodTimeID)
            {
                return RunTran(Comm =>
                {
                    // The lambda returns true whether or not a row matched, so the result does not
                    // show that the id existed.
                    exc(Comm, "Delete from PeriodTime where PeriodTimeID = @PeriodTimeID", true, Param("@PeriodTimeID", OleDbType.Integer, PeriodTimeID));
                    return true;
                });
            }
        }
        #endregion
    }
}
