/*
 * Maintains period groups through insert, update and delete. Each operation runs as one
 * transaction through RunTran and returns true once its statement has run. A new group takes its
 * sort order from the highest PeriodTimeGroupID plus one and starts with LockState 1.
 */
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 时段分组
        /// <summary>
        /// 时段分组表（PeriodTimeGroup）
        /// </summary>
        public class PeriodTimeGroup
        {
            /// <summary>
            /// 添加时段分组，排在最后，默认启用
            /// </summary>
            public static bool InsertPeriodTimeGroupTran(string PeriodTimeGroupName)
            {
                return RunTran(Comm =>
                {
                    int Orders = GetMaxID(Comm, "PeriodTimeGroup", "PeriodTimeGroupID") + 1;
                    // InsertRow pairs the comma-separated column list with the values in order, so
                    // the two must stay aligned.
                    InsertRow(Comm, "PeriodTimeGroup", "PeriodTimeGroupName,Orders,LockState", PeriodTimeGroupName, Orders, 1);
                    return true;
                });
            }

            /// <summary>
            /// 修改时段分组
            /// </summary>
            public static bool UpdatePeriodTimeGroupTran(string PeriodTimeGroupName, int LockState, int PeriodTimeGroupID)
            {
                return RunTran(Comm =>
                {
                    // The key column's value comes last, after the values for the listed columns.
                    UpdateRow(Comm, "PeriodTimeGroup", "PeriodTimeGroupName,LockState", "PeriodTimeGroupID", PeriodTimeGroupName, LockState, PeriodTimeGroupID);
                    return true;
                });
            }

            /// <summary>
            /// 删除时段分组
            /// </summary>
            public static bool DeletePeriodTimeGroupTran(int PeriodTimeGroupID)
            {
                return RunTran(Comm =>
                {
                    // Only the group row is removed; periods that still refer to this group are
                    // not touched here.
                    exc(Comm, "Delete from PeriodTimeGroup where PeriodTimeGroupID = @PeriodTimeGroupID", true, Param("@PeriodTimeGroupID", OleDbType.Integer, PeriodTimeGroupID));
                    return true;
                });
            }
        }
        #endregion
    }
}
