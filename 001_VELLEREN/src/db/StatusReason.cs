/*
 * Maintains the status reasons (StatusReason) that belong to a status through StatusID, inside
 * RunTran transactions. Renames and deletes first go through Constraint on the same command, and a
 * delete stops when Constraint.DelStatusReason returns false. New reasons are placed last and
 * enabled.
 */
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 状态原因
        /// <summary>
        /// 状态原因表（StatusReason）
        /// </summary>
        public class StatusReason
        {
            /// <summary>
            /// 添加状态原因，排在最后，默认启用
            /// </summary>
            public static bool InsertStatusReasonTran(string StatusReasonName, int StatusID)
            {
                return RunTran(Comm =>
                {
                    // The position is the largest StatusReasonID plus one, counted over all
                    // reasons rather than within the parent status.
                    int Orders = GetMaxID(Comm, "StatusReason", "StatusReasonID") + 1;
                    // LockState 1 stores the new reason as enabled under the given StatusID.
                    InsertRow(Comm, "StatusReason", "StatusReasonName,StatusID,Orders,LockState", StatusReasonName, StatusID, Orders, 1);
                    return true;
                });
            }

            /// <summary>
            /// 修改状态原因
            /// </summary>
            public static bool UpdateStatusReasonTran(string StatusReasonName, int StatusID, int LockState, int StatusReasonID)
            {
                return RunTran(Comm =>
                {
                    // Constraint.UpdateStatusReason gets the new name before the row changes, on
                    // the same command and transaction.
                    Constraint.UpdateStatusReason(Comm, StatusReasonID, StatusReasonName);
                    // StatusID is rewritten too, so an edit can move a reason to another status.
                    UpdateRow(Comm, "StatusReason", "StatusReasonName,StatusID,LockState", "StatusReasonID", StatusReasonName, StatusID, LockState, StatusReasonID);
                    return true;
                });
            }

            /// <summary>
            /// 删除状态原因
            /// </summary>
            public static bool DeleteStatusReasonTran(int StatusReasonID)
            {
                return RunTran(Comm =>
                {
                    // When Constraint.DelStatusReason returns false, the delete is skipped and
                    // false is returned.
                    if (!Constraint.DelStatusReason(Comm, StatusReasonID)) return false;
                    exc(Comm, "Delete from StatusReason where StatusReasonID = @StatusReasonID", true, Param("@StatusReasonID", OleDbType.Integer, StatusReasonID));
                    return true;
                });
            }
        }
        #endregion
    }
}
