/*
 * Empties the wx_Sending queue of messages waiting to be sent, either completely or only for the
 * rows submitted by one UserID, with each delete running in its own transaction.
 */
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 微信待发队列
        /// <summary>
        /// 待发的微信消息队列（wx_Sending）
        /// </summary>
        public class wx_Sending
        {
            /// <summary>
            /// 清空全部待发消息
            /// </summary>
            public static void DeleteSendingTran()
            {
                RunTran(Comm => exc(Comm, "Delete from wx_Sending", true));
            }

            /// <summary>
            /// 清空某员工提交的待发消息
            /// </summary>
            public static void DeleteSendingTran(int UserID)
            {
                // An unknown UserID deletes nothing, and messages queued by other users stay
                // untouched.
                RunTran(Comm => exc(Comm, "Delete from wx_Sending where UserID = @UserID", true, Param("@UserID", OleDbType.Integer, UserID)));
            }
        }
        #endregion
    }
}
