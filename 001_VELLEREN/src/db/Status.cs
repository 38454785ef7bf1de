/*
 * Maintains consultation statuses (Status) inside RunTran transactions. Renames and deletes first
 * go through Constraint on the same command; a delete stops there when Constraint.DelStatus
 * returns false. New statuses are placed last and enabled.
 */
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 咨询状态
        /// <summary>
        /// 咨询状态表（Status）
        /// </summary>
        public class Status
        {
            /// <summary>
            /// 添加咨询状态，排在最后，默认启用
            /// </summary>
            public static bool InsertStatusTran(string StatusName)
            {
                return RunTran(Comm =>
                {
                    // The position is the largest StatusID plus one; with 12 as the largest the
                    // new status gets Orders 12.
                    int Orders = GetMaxID(Comm, "Status", "StatusID") + 1;
                    // LockState 1 stores the new status as enabled.
                    InsertRow(Comm, "Status", "StatusName,Orders,LockState", StatusName, Orders, 1);
                    return true;
                });
            }

            /// <summary>
            /// 修改咨询状态
            /// </summary>
            public static bool UpdateStatusTran(string StatusName, string Remark, int Days, int LockState, int StatusID)
            {
                return RunTran(Comm =>
                {
                    // Constraint.UpdateStatus gets the new name before the Status row changes, on
                    // the same command and transaction.
                    Constraint.UpdateStatus(Comm, StatusID, StatusName);
                    // The argument Days is written to the column NextReplyDays; Orders is not
                    // touched.
                    UpdateRow(Comm, "Status", "StatusName,Remark,NextReplyDays,LockState", "StatusID", StatusName, Remark, Days, LockState, StatusID);
                    return true;
                });
            }

            /// <summary>
            /// 删除咨询状态
            /// </summary>
            public static bool DeleteStatusTran(int StatusID)
            {
                return RunTran(Comm =>
                {
                    // When Constraint.DelStatus returns false, the delete is skipped and false is
                    // returned.
                    if (!Constraint.DelStatus(Comm, StatusID)) return false;
                    exc(Comm, "Delete from Status where StatusID = @StatusID", true, Param("@StatusID", OleDbType.Integer, StatusID));
                    return true;
                });
            }
        }
        #endregion
    }
}
