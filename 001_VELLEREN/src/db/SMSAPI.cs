/*
 * Moves a message from the Sending queue into SendLog once the gateway has answered, or counts a
 * failed attempt while the message stays queued. The full InsertSendLogTran writes the log row and
 * deletes the queued row on one command inside one RunTran. The short overload rebuilds every
 * column from the queued row and hands them to it. accErrors only touches the queued row.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 短信接口
        /// <summary>
        /// 短信接口：发送结果写入发送记录
        /// </summary>
        public class SMSAPI
        {
            /// <summary>
            /// 写入发送记录并从队列中删去这条短信；Result 1 成功，0 失败；ErrorNum 失败时为网关的错误码，成功时为 1；ReturnValue1～3 为网关回答的第二至四项
            /// </summary>
            public static void InsertSendLogTran(int smsID, int ClientID, string ClientName, string TargetNo, string Content, int Result, int ErrorNum, int DataLevel, int UserLevel, int BatchAmount, int UserID, string TrueName, int SchoolID, int ReturnValue1, int ReturnValue2, int ReturnValue3, int EventID)
            {
                // The insert comes before the delete so the message is recorded before it leaves
                // the queue. The lambda's result is the number of queued rows deleted.
                RunTran(Comm =>
                {
                    // Null strings are stored as empty text. SendTime is stamped here rather than
                    // passed in.
                    InsertRow(Comm, "SendLog", "smsID,ClientID,ClientName,TargetNo,Content,Result,ErrorNum,DataLevel,UserLevel,BatchAmount,UserID,TrueName,SchoolID,ReturnValue1,ReturnValue2,ReturnValue3,EventID,SendTime",
                        smsID, ClientID, ClientName ?? "", TargetNo ?? "", Content ?? "", Result, ErrorNum, DataLevel, UserLevel, BatchAmount, UserID, TrueName ?? "", SchoolID, ReturnValue1, ReturnValue2, ReturnValue3, EventID, cDateTime.Now);
                    return exc(Comm, "Delete from Sending where smsID = @smsID", true, Param("@smsID", OleDbType.Integer, smsID));
                });
            }

            /// <summary>
            /// 由发送端报告结果：按队列中的这条短信写入发送记录并删去它
            /// </summary>
            public static void InsertSendLogTran(int smsID, bool Success, int ErrorNum)
            {
                DataTable dt = Query("Select * from Sending where smsID = @smsID", Param("@smsID", OleDbType.Integer, smsID));
                // When nothing is queued under this smsID there is nothing to log, so the call
                // returns without writing.
                if (dt.Rows.Count == 0) return;
                DataRow r = dt.Rows[0];
                // Example: Success false with ErrorNum 7 gives Result 0 and ErrorNum 7, while
                // Success true gives Result 1 and ErrorNum 1. Null numeric columns become 0
                // through GetInt32's default, and the three return values are always 0 on this
                // path.
                InsertSendLogTran(smsID, swq.Data.GetInt32(r["ClientID"], 0), Convert.ToString(r["ClientName"]), Convert.ToString(r["TargetNo"]), Convert.ToString(r["Content"]),
                    Success ? 1 : 0, Success ? 1 : ErrorNum, swq.Data.GetInt32(r["DataLevel"], 0), swq.Data.GetInt32(r["UserLevel"], 0), swq.Data.GetInt32(r["BatchAmount"], 0),
                    swq.Data.GetInt32(r["UserID"], 0), Convert.ToString(r["TrueName"]), swq.Data.GetInt32(r["SchoolID"], 0), 0, 0, 0, swq.Data.GetInt32(r["EventID"], 0));
            }

            /// <summary>
            /// 发送失败：错误次数加 1 并记下错误码（满 3 次由 SMSSend 记为失败）
            /// </summary>
            public static void accErrors(int smsID, int ErrorNum)
            {
                exc("Update Sending set Errors = Errors + 1, ErrorNum = @ErrorNum where smsID = @smsID",
                    Param("@ErrorNum", OleDbType.Integer, ErrorNum), Param("@smsID", OleDbType.Integer, smsID));
            }
        }
        #endregion
    }
}
