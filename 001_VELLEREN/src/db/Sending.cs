/*
 * Manages the outgoing SMS queue table Sending. Callers add rows with a send time. GetSendings
 * hands the sender the rows already due, and delDelayEventSMS withdraws event messages that are
 * not yet due. SendMsg and SendMsgSeconds turn their delay into seconds and go through Send. Send
 * looks up the student's name, phone and school, adds the row through the full InsertSendingTran
 * overload, then clears the caExistSMS cache entry. GetPhoneDataLevel classifies a phone number by
 * checking staff, then students, then potential students.
 */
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
                // Amount of 0 or below still asks for one row, because Math.Max(1, Amount) feeds
                // the top clause. Rows whose DateAndTime is later than now stay queued until a
                // later call. Ordering by smsID hands out due rows in insertion-ID order.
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
                // This overload passes App 0 and EventID 0, which is how manual sends are stored.
                InsertSendingTran(ClientID, ClientName, TargetNo, Content, DateAndTime, DataLevel, UserLevel, BatchAmount, UserID, TrueName, SchoolID, 0, 0);
            }

            /// <summary>
            /// 加入待发队列；EventID 为触发它的事件（0 为人工发送）；App（发往手机应用）队列中不记
            /// </summary>
            public static void InsertSendingTran(int ClientID, string ClientName, string TargetNo, string Content, string DateAndTime, int DataLevel, int UserLevel, int BatchAmount, int UserID, string TrueName, int SchoolID, int App, int EventID)
            {
                // The values follow the order of Columns, ending with EventID; App is not among
                // the inserted values.
                RunTran(Comm => InsertRow(Comm, "Sending", Columns, ClientID, ClientName, TargetNo, Content, DateAndTime, DataLevel, UserLevel, BatchAmount, UserID, TrueName, SchoolID, EventID));
            }

            /// <summary>
            /// 给学员的手机发事件短信，延迟 DelaySeconds 秒发送；学员没有手机号时不发
            /// </summary>
            public static void Send(int StudentID, string Content, int DelaySeconds, int EventID)
            {
                // s[0], s[1] and s[2] are StudentName, Phone and SchoolID, in the order of the
                // column list.
                List<object> s = GetValues("Student", "StudentName, Phone, SchoolID", "StudentID", StudentID);
                // A missing student, a short result, or a phone that is null, empty or not a
                // string ends the call without queuing anything.
                if (s == null || s.Count < 3 || string.IsNullOrEmpty(s[1] as string)) return;
                // The send time is now plus DelaySeconds, formatted to the second. With
                // DelaySeconds 90 at 10:00:00 it becomes 10:01:30, so GetSendings skips the row
                // until then. The row is queued with DataLevel, UserLevel and BatchAmount 1,
                // UserID 0 and operator name 系统. SchoolID becomes 0 when the stored value is not
                // an int.
                InsertSendingTran(StudentID, s[0].ToString(), s[1].ToString(), Content, DateTime.Now.AddSeconds(DelaySeconds).ToString("yyyy-MM-dd HH:mm:ss"), 1, 1, 1, 0, "系统", s[2] is int ? (int)s[2] : 0, 0, EventID);
                // 同各发送页：排队后清除“是否有待发短信”的缓存，发送时钟随即取到
                swq.Cache.RemoveCache("caExistSMS");
            }

            /// <summary>
            /// 给学员发事件短信，延迟若干分钟
            /// </summary>
            public static void SendMsg(int StudentID, string Content, int DelayMinute)
            {
                // Minutes are turned into seconds (5 becomes 300), and EventID 1 marks the row as
                // an event message.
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
                // Only rows with EventID > 0 that are not yet due are removed. Manual sends
                // (EventID 0) and rows already due are kept.
                return exc("Delete from Sending where ClientID = @ClientID and EventID > 0 and DateAndTime > @Now",
                    Param("@ClientID", OleDbType.Integer, StudentID), Param("@Now", OleDbType.DBTimeStamp, DateTime.Now));
            }

            /// <summary>
            /// 手机号属于谁（DataLevel）：员工 2，正式学员 3，潜在学员 4，都不是时 0
            /// </summary>
            public static int GetPhoneDataLevel(string Phone)
            {
                // The checks run in priority order: a number found among staff returns 2 even if a
                // student or potential student also has it.
                if (getInt("Select count(*) from Users where Phone = @Phone", true, Param("@Phone", OleDbType.VarWChar, 50, Phone)) > 0)
                    return (int)DataLevel.发送员工;
                // Each placeholder gets its own parameter with the same value, since OleDb binds
                // parameters by position rather than by name.
                if (getInt("Select count(*) from Student where Phone = @Phone or Tel = @Tel or Tel1 = @Tel1 or Tel2 = @Tel2 or Tel3 = @Tel3 or FatherPhone = @FatherPhone or MotherPhone = @MotherPhone", true,
                    Param("@Phone", OleDbType.VarWChar, 50, Phone), Param("@Tel", OleDbType.VarWChar, 50, Phone), Param("@Tel1", OleDbType.VarWChar, 50, Phone), Param("@Tel2", OleDbType.VarWChar, 50, Phone),
                    Param("@Tel3", OleDbType.VarWChar, 50, Phone), Param("@FatherPhone", OleDbType.VarWChar, 50, Phone), Param("@MotherPhone", OleDbType.VarWChar, 50, Phone)) > 0)
                    return (int)DataLevel.正式学员;
                if (getInt("Select count(*) from Potential where Phone = @Phone or Tel = @Tel or Tel1 = @Tel1 or Tel2 = @Tel2 or Tel3 = @Tel3", true,
                    Param("@Phone", OleDbType.VarWChar, 50, Phone), Param("@Tel", OleDbType.VarWChar, 50, Phone), Param("@Tel1", OleDbType.VarWChar, 50, Phone), Param("@Tel2", OleDbType.VarWChar, 50, Phone),
                    Param("@Tel3", OleDbType.VarWChar, 50, Phone)) > 0)
                    return (int)DataLevel.潜在学员;
                // Reached only when none of the three counts is above zero.
                return (int)DataLevel.未知;
            }

            /// <summary>
            /// 清空待发队列
            /// </summary>
            public static void DeleteSendingTran()
            {
                // Deletes every queued row with no condition, including rows not yet due and event
                // rows.
                exc("Delete from Sending");
            }
        }
        #endregion
    }
}
