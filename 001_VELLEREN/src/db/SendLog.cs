/*
 * Re-queues logged messages and deletes log rows. The public retry methods build a condition
 * fragment and its parameters for the private RetrysTran. That method copies the matching rows
 * back into Sending with a fresh timestamp, then deletes them from SendLog, so each message sits
 * in only one of the two tables.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 短信发送日志
        /// <summary>
        /// 短信发送日志（Result 为 0 的是发送失败的）
        /// </summary>
        public class SendLog
        {
            /// <summary>
            /// 重发一条失败的短信
            /// </summary>
            public static void RetryTran(int SendLogID)
            {
                // No @Result parameter is passed, so the condition becomes 1 = 1 and SendLogID =
                // @SendLogID, and the message is retried whatever its result.
                RetrysTran(" and SendLogID = @SendLogID", Param("@SendLogID", OleDbType.Integer, SendLogID));
            }

            /// <summary>
            /// 重发某发送结果的全部短信（Result 通常为 0：失败的）
            /// </summary>
            public static void RetrysTran(int Result)
            {
                RetrysTran("", Param("@Result", OleDbType.Integer, Result));
            }

            /// <summary>
            /// 重发某用户发出的、某发送结果的全部短信
            /// </summary>
            public static void RetrysTran(int Result, int UserID)
            {
                RetrysTran(" and UserID = @UserID", Param("@Result", OleDbType.Integer, Result), Param("@UserID", OleDbType.Integer, UserID));
            }

            /// <summary>
            /// 把满足条件的日志中的短信重新放回待发队列（立即发送），并删除这些日志
            /// </summary>
            static void RetrysTran(string Where, params OleDbParameter[] parameters)
            {
                string cols = "ClientID,ClientName,TargetNo,Content,DataLevel,UserLevel,BatchAmount,UserID,TrueName,SchoolID,EventID";
                // The result filter is used only when the first parameter is named @Result; for
                // example, RetrysTran(0, 5) gives Result = @Result and UserID = @UserID.
                string where = parameters.Length > 0 && parameters[0].ParameterName == "@Result" ? "Result = @Result" + Where : "1 = 1" + Where;
                RunTran(Comm =>
                {
                    OleDbParameter[] ps = new OleDbParameter[parameters.Length + 1];
                    // @DateAndTime goes first because it is the first placeholder in the insert
                    // and OleDb binds by position.
                    ps[0] = Param("@DateAndTime", OleDbType.DBTimeStamp, DateTime.Now);
                    // An OleDbParameter can belong to only one parameter collection. The insert
                    // therefore gets fresh copies from ParamOf, leaving the originals for the
                    // delete.
                    for (int i = 0; i < parameters.Length; i++) ps[i + 1] = ParamOf(parameters[i].ParameterName, parameters[i].Value);
                    exc(Comm, "Insert into Sending(DateAndTime," + cols + ") Select @DateAndTime," + cols + " from SendLog where " + where, true, ps);
                    // The delete uses the same condition after the copy, and its row count is what
                    // RunTran returns.
                    return exc(Comm, "Delete from SendLog where " + where, true, parameters);
                });
            }

            /// <summary>
            /// 删除一条日志
            /// </summary>
            public static void DeleteSendLogTran(int SendLogID)
            {
                exc("Delete from SendLog where SendLogID = @SendLogID", Param("@SendLogID", OleDbType.Integer, SendLogID));
            }

            /// <summary>
            /// 删除某发送结果的全部日志
            /// </summary>
            public static void DeleteSendLogsTran(int Result)
            {
                exc("Delete from SendLog where Result = @Result", Param("@Result", OleDbType.Integer, Result));
            }

            /// <summary>
            /// 删除某用户发出的、某发送结果的全部日志
            /// </summary>
            public static void DeleteSendLogsTran(int Result, int UserID)
            {
                exc("Delete from SendLog where Result = @Result and UserID = @UserID", Param("@Result", OleDbType.Integer, Result), Param("@UserID", OleDbType.Integer, UserID));
            }
        }
        #endregion
    }
}
