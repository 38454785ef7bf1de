/*
 * Reports row counts for the app message queue, the WeChat unsent queue and sent log, and the SMS
 * or e-mail send history, and deletes old rows from each of them. Every delete gets its cutoff
 * from Before, so the Days rule is the same for all tables, and each delete runs inside RunTran.
 */
using System;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 系统清理
        /// <summary>
        /// 系统清理：消息发送队列、微信推送记录与短信（邮件）发送历史的条数，及按天数删除旧记录
        /// （Days 天以前的；0 为全部）
        /// </summary>
        public class Clear
        {
            /// <summary>
            /// Gives the cutoff timestamp for a delete. With Days 30, run at any time on day D, the
            /// cutoff is midnight of D minus 30, and rows at or before that instant are deleted.
            /// With Days 0 or a negative value the cutoff is the current moment, so every row
            /// stamped up to now is deleted.
            /// </summary>
            private static OleDbParameter Before(string name, int Days)
            {
                return Param(name, OleDbType.DBTimeStamp, Days > 0 ? DateTime.Now.Date.AddDays(-Days) : DateTime.Now);
            }

            /// <summary>
            /// 消息发送队列（AppSending）的条数
            /// </summary>
            public static int GetAppMsgs()
            {
                return GetCount("AppSending");
            }

            /// <summary>
            /// 删除消息发送队列中的旧记录
            /// </summary>
            public static void DeleteAppMsgsTran(int Days)
            {
                RunTran(Comm => exc(Comm, "Delete from AppSending where SendTime <= @SendTime", true, Before("@SendTime", Days)));
            }

            /// <summary>
            /// 微信消息条数：Unsent 为 true 时是未推送的（wx_Sending），否则是已推送的（wx_SendLog）
            /// </summary>
            public static int wx_GetSendLogs(bool Unsent)
            {
                return GetCount(Unsent ? "wx_Sending" : "wx_SendLog");
            }

            /// <summary>
            /// 删除未推送或已推送的旧微信消息
            /// </summary>
            public static void wx_DeleteSendLogsTran(int Days, bool Unsent)
            {
                // The unsent queue is matched on DateAndTime and also drops rows whose DateAndTime
                // is null, which a <= comparison alone never matches. The sent log is matched on
                // SendTime.
                RunTran(Comm => Unsent
                    ? exc(Comm, "Delete from wx_Sending where DateAndTime <= @DateAndTime or DateAndTime is null", true, Before("@DateAndTime", Days))
                    : exc(Comm, "Delete from wx_SendLog where SendTime <= @SendTime", true, Before("@SendTime", Days)));
            }

            /// <summary>
            /// 发送历史（SendLog）的条数：SendTo 1 为短信，0 为邮件
            /// </summary>
            public static int GetSendLogs(int SendTo)
            {
                return GetCount("SendLog", "SendTo", SendTo);
            }

            /// <summary>
            /// 删除短信或邮件的旧发送历史
            /// </summary>
            public static void DeleteSendLogsTran(int Days, int SendTo)
            {
                // SendTo limits the delete to one channel, so clearing SMS history leaves e-mail
                // history untouched.
                RunTran(Comm => exc(Comm, "Delete from SendLog where SendTo = @SendTo and SendTime <= @SendTime", true,
                    Param("@SendTo", OleDbType.Integer, SendTo), Before("@SendTime", Days)));
            }
        }
        #endregion
    }
}
