/*
 * Adds, edits and deletes rows of the Media table, each inside its own RunTran call so that every
 * statement of one operation runs on the same transaction command. The update calls
 * Constraint.UpdateMedia with the new name before the Media row itself is rewritten.
 */
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 获知渠道
        /// <summary>
        /// 获知渠道表（Media）
        /// </summary>
        public class Media
        {
            /// <summary>
            /// 添加获知渠道，排在最后，默认启用
            /// </summary>
            public static bool InsertMediaTran(string MediaName)
            {
                return RunTran(Comm =>
                {
                    // Orders is one more than what GetMaxID returns for MediaID. It is read on the
                    // same command as the insert, so both happen in one transaction.
                    int Orders = GetMaxID(Comm, "Media", "MediaID") + 1;
                    InsertRow(Comm, "Media", "MediaName,Orders,LockState", MediaName, Orders, 1);
                    return true;
                });
            }

            /// <summary>
            /// 修改获知渠道
            /// </summary>
            public static bool UpdateMediaTran(string MediaName, int LockState, int MediaID)
            {
                return RunTran(Comm =>
                {
                    Constraint.UpdateMedia(Comm, MediaID, MediaName);
                    // LockState is written exactly as passed, so the same call that renames the
                    // row also sets its lock state.
                    UpdateRow(Comm, "Media", "MediaName,LockState", "MediaID", MediaName, LockState, MediaID);
                    return true;
                });
            }

            /// <summary>
            /// 删除获知渠道
            /// </summary>
            public static bool DeleteMediaTran(int MediaID)
            {
                return RunTran(Comm =>
                {
                    exc(Comm, "Delete from Media where MediaID = @MediaID", true, Param("@MediaID", OleDbType.Integer, MediaID));
                    return true;
                });
            }
        }
        #endregion
    }
}
