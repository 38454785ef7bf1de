using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 短信待发队列
        /// <summary>
        /// 短信待发队列（DateAndTime 为发送时间）：SMSSend 定时取出发送，结果记入发送日志 SendLog
        /// </summary>
        public partial class Sending
        {
            /// <summary>
            /// 取已到发送时间的待发短信，按编号先后，最多 Amount 条
            /// </summary>
            public static DataTable GetSendings(int Amount)
            {
                return Query("Select top " + Math.Max(1, Amount) + " * from Sending where DateAndTime <= @Now order by smsID", Param("@Now", OleDbType.DBTimeStamp, cDateTime.Now));
            }

            /// <summary>
            /// 队列的列
            /// </summary>
            internal const string Columns = "ClientID,ClientName,TargetNo,Content,DateAndTime,DataLevel,UserLevel,BatchAmount,UserID,TrueName,SchoolID,EventID";

            /// <summary>
            /// 加入待发队列
            /// </summary>
            public static void InsertSendingTran(int ClientID, string ClientName, string TargetNo, string Content, string DateAndTime, int DataLevel, int UserLevel, int BatchAmount, int UserID, string TrueName, int SchoolID)
            {
                InsertSendingTran(ClientID, ClientName, TargetNo, Content, DateAndTime, DataLevel, UserLevel, BatchAmount, UserID, TrueName, SchoolID, 0, 0);
            }

            /// <summary>
            /// 加入待发队列；EventID 为触发它的事件（0 为人工发送）；App（发往手机应用）队列中不记
            /// </summary>
            public static void InsertSendingTran(int ClientID, string ClientName, string TargetNo, string Content, string DateAndTime, int DataLevel, int UserLevel, int BatchAmount, int UserID, string TrueName, int SchoolID, int App, int EventID)
            {
                RunTran(Comm => InsertRow(Comm, "Sending", Columns, ClientID, ClientName, TargetNo, Content, DateAndTime, DataLevel, UserLevel, BatchAmount, UserID, TrueName, SchoolID, EventID));
            }

            /// <summary>
            /// 给学员的手机发事件短信，延迟 DelaySeconds 秒发送；学员没有手机号时不发
            /// </summary>
            public static void Send(int StudentID, string Content, int DelaySeconds, int EventID)
            {
                List<object> s = GetValues("Student", "StudentName, Phone, SchoolID", "StudentID", StudentID);
                if (s == null || s.Count < 3 || string.IsNullOrEmpty(s[1] as string)) return;
                InsertSendingTran(StudentID, s[0].ToString(), s[1].ToString(), Content, DateTime.Now.AddSeconds(DelaySeconds).ToString("yyyy-MM-dd HH:mm:ss"), 1, 1, 1, 0, "系统", s[2] is int ? (int)s[2] : 0, 0, EventID);
            }

            /// <summary>
            /// 给学员发事件短信，延迟若干分钟
            /// </summary>
            public static void SendMsg(int StudentID, string Content, int DelayMinute)
            {
                Send(StudentID, Content, DelayMinute * 60, 1);
            }

            /// <summary>
            /// 给学员发事件短信，延迟若干秒
            /// </summary>
            public static void SendMsgSeconds(int StudentID, string Content, int DelaySeconds)
            {
                Send(StudentID, Content, DelaySeconds, 1);
            }

            /// <summary>
            /// 删除学员尚未到发送时间的事件短信（如签到后很快签退），返回删除的条数
            /// </summary>
            public static int delDelayEventSMS(int StudentID)
            {
                return exc("Delete from Sending where ClientID = @ClientID and EventID > 0 and DateAndTime > @Now",
                    Param("@ClientID", OleDbType.Integer, StudentID), Param("@Now", OleDbType.DBTimeStamp, DateTime.Now));
            }

            /// <summary>
            /// 清空待发队列
            /// </summary>
            public static void DeleteSendingTran()
            {
                exc("Delete from Sending");
            }
        }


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
                RunTran(Comm =>
                {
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
                if (dt.Rows.Count == 0) return;
                DataRow r = dt.Rows[0];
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
