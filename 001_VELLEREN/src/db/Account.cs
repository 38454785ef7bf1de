/*
 * Adds, edits and deletes receiving accounts, each through RunTran, which passes one command to
 * every statement of the operation.
 */
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 收款账户
        /// <summary>
        /// 收款账户表（Account）
        /// </summary>
        public class Account
        {
            /// <summary>
            /// 添加收款账户，排在最后，默认启用
            /// </summary>
            public static bool InsertAccountTran(string AccountName, string Remark)
            {
                return RunTran(Comm =>
                {
                    // The order is one past the largest AccountID, e.g. 7 gives Orders 8. New
                    // accounts start enabled with LockState 1.
                    int Orders = GetMaxID(Comm, "Account", "AccountID") + 1;
                    InsertRow(Comm, "Account", "AccountName,Remark,Orders,LockState", AccountName, Remark, Orders, 1);
                    return true;
                });
            }

            /// <summary>
            /// 修改收款账户
            /// </summary>
            public static bool UpdateAccountTran(string AccountName, string Remark, int LockState, int AccountID)
            {
                return RunTran(Comm =>
                {
                    // Runs on the same command ahead of the row update, so both go through the one
                    // RunTran call.
                    Constraint.UpdateAccount(Comm, AccountID, AccountName);
                    UpdateRow(Comm, "Account", "AccountName,Remark,LockState", "AccountID", AccountName, Remark, LockState, AccountID);
                    return true;
                });
            }

            /// <summary>
            /// 删除收款账户
            /// </summary>
            public static bool DeleteAccountTran(int AccountID)
            {
                return RunTran(Comm =>
                {
                    exc(Comm, "Delete from Account where AccountID = @AccountID", true, Param("@AccountID", OleDbType.Integer, AccountID));
                    return true;
                });
            }
        }
        #endregion
    }
}
