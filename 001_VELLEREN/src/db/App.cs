/*
 * Handles in-app messaging: counting unread messages, purging old messages and idle conversations,
 * saving a message into a conversation, and queuing, fetching and deleting push messages. A
 * conversation in AppTopic is found by friend id and type together with own id and type. A message
 * is saved only after its conversation id is known. A push in AppSending appears to GetAppSendings
 * only once its SendTime has passed, and queuing one drops that recipient's cache entry.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        /// <summary>
        /// 站内消息（AppTopic 会话、AppMsg 消息）
        /// </summary>
        public partial class App
        {
            /// <summary>
            /// 某人（FriendID/FriendType：1 学员、3 用户）未读的消息数
            /// </summary>
            public static int GetNewMsgCount(int FriendID, int FriendType)
            {
                return getInt("Select count(*) from AppMsg where FriendID = @FriendID and FriendType = @FriendType and ReadState = 0", true,
                    Param("@FriendID", OleDbType.Integer, FriendID),
                    Param("@FriendType", OleDbType.Integer, FriendType));
            }

            /// <summary>
            /// 删除若干小时以前的消息
            /// </summary>
            public static void delAppMsg(int Hours)
            {
                // The cutoff is Hours before cDateTime.Now; Hours 24 at noon deletes messages
                // posted before noon the previous day.
                exc("Delete from AppMsg where PostTime < @PostTime",
                    Param("@PostTime", OleDbType.DBTimeStamp, cDateTime.Now.AddHours(-Hours)));
            }

            /// <summary>
            /// 删除若干小时内没有新消息的会话
            /// </summary>
            public static void delAppTopic(int Hours)
            {
                // A conversation with no post has a null LastPostTime and is deleted whatever
                // Hours is.
                exc("Delete from AppTopic where LastPostTime is null or LastPostTime < @LastPostTime",
                    Param("@LastPostTime", OleDbType.DBTimeStamp, cDateTime.Now.AddHours(-Hours)));
            }

            /// <summary>
            /// 在 My 与 Friend 的会话中保存一条消息；两人尚无会话时先建一个
            /// </summary>
            public static bool InsertLocalMsgTran(int FriendID, string FriendName, int FriendType, int MyID, string MyName, int MyType, string PostTime, string PostContent)
            {
                // A parameter object belongs to one command's collection, so each getInt call gets
                // a new set from this function.
                OleDbParameter[] ps()
                {
                    return new OleDbParameter[] { Param("@FriendID", OleDbType.Integer, FriendID), Param("@FriendType", OleDbType.Integer, FriendType),
                        Param("@MyID", OleDbType.Integer, MyID), Param("@MyType", OleDbType.Integer, MyType) };
                }
                string where = " from AppTopic where FriendID = @FriendID and FriendType = @FriendType and MyID = @MyID and MyType = @MyType";
                // An AppTopicID of 0 is taken to mean the two have no conversation yet.
                int AppTopicID = getInt("Select max(AppTopicID)" + where, true, ps());
                if (AppTopicID == 0)
                {
                    // Names are declared with size 50, and null names are stored as empty strings.
                    // NewCount starts at 0.
                    exc("Insert into AppTopic(FriendID, FriendName, FriendType, MyID, MyName, MyType, NewCount)values(@FriendID, @FriendName, @FriendType, @MyID, @MyName, @MyType, 0)",
                        Param("@FriendID", OleDbType.Integer, FriendID), Param("@FriendName", OleDbType.VarWChar, 50, FriendName ?? ""), Param("@FriendType", OleDbType.Integer, FriendType),
                        Param("@MyID", OleDbType.Integer, MyID), Param("@MyName", OleDbType.VarWChar, 50, MyName ?? ""), Param("@MyType", OleDbType.Integer, MyType));
                    // The id is read back by the same key after the insert; if several
                    // conversations match, the largest is taken.
                    AppTopicID = getInt("Select max(AppTopicID)" + where, true, ps());
                }
                return InsertLocalMsgTran(AppTopicID, FriendID, FriendName, FriendType, MyID, MyName, MyType, PostTime, PostContent);
            }
        }

        /// <summary>
        /// 推送给手机端的本地消息（AppSending）
        /// </summary>
        public partial class LocalMsg
        {
            /// <summary>
            /// 删除若干小时以前的推送消息
            /// </summary>
            public static void delAppMsg(int Hours)
            {
                exc("Delete from AppSending where SendTime < @SendTime",
                    Param("@SendTime", OleDbType.DBTimeStamp, cDateTime.Now.AddHours(-Hours)));
            }

            /// <summary>
            /// 排队一条推送消息给 ToID（ToType：1 学员、3 用户）；From 为发送者的称呼（如“系统消息”），SendTime 为发送时间。
            /// Phone、Priority、IsUrgent、IsReply、IsReceiveSms、ClientNotReply、IsFrame、IsDo 是手机端的显示选项，推送队列不保存。
            /// </summary>
            public static void InsertAppSendingTran(int ToID, string ToName, int ToType, string Phone, string Content, string SendTime,
                int Priority, int IsUrgent, int IsReply, int IsReceiveSms, string From, int ClientNotReply, int IsFrame, int IsDo)
            {
                // Only ToID, ToName, ToType, From (stored as Title), Content and SendTime are
                // saved. SendTime must parse as a date, or DateTime.Parse throws before anything
                // is written.
                exc("Insert into AppSending(ToID, ToName, ToType, Title, Content, SendTime, ReadState)values(@ToID, @ToName, @ToType, @Title, @Content, @SendTime, 0)",
                    Param("@ToID", OleDbType.Integer, ToID), Param("@ToName", OleDbType.VarWChar, 50, ToName ?? ""), Param("@ToType", OleDbType.Integer, ToType),
                    Param("@Title", OleDbType.VarWChar, 200, From ?? ""), Param("@Content", OleDbType.VarWChar, 2000, Content ?? ""),
                    Param("@SendTime", OleDbType.DBTimeStamp, DateTime.Parse(SendTime)));
                // Done after the insert, so anything that rebuilds this recipient's entry sees the
                // new row.
                System.Web.HttpRuntime.Cache.Remove(swq.Cache.AppUserKey(ToID, ToType));
            }

            /// <summary>
            /// 排队一条“系统消息”推送给员工 UserID
            /// </summary>
            public static void SendSystemMsgToUser(string Content, string SendTime, int UserID)
            {
                // The recipient type is OfUserType.用户, From is fixed to 系统消息, and the display
                // options are zeros with an empty phone.
                InsertAppSendingTran(UserID, db.Users.GetUserName(UserID), (int)OfUserType.用户, "", Content, SendTime, 0, 0, 0, 0, "系统消息", 0, 0, 0);
            }

            /// <summary>
            /// 某人已到发送时间的推送消息（至多 Top 条）：AppMsgID、FriendName（发送者）、Content、DateAndTime
            /// </summary>
            public static DataTable GetAppSendings(int Top, int ToID, int ToType)
            {
                // Top is written into the SQL text as a number; the ids and the time go as
                // parameters. Rows come out oldest first.
                return getDT("Select top " + Top + " AppSendingID as AppMsgID, Title as FriendName, Content, SendTime as DateAndTime from AppSending where ToID = @ToID and ToType = @ToType and SendTime <= @Now order by SendTime", false, true,
                    Param("@ToID", OleDbType.Integer, ToID), Param("@ToType", OleDbType.Integer, ToType), Param("@Now", OleDbType.DBTimeStamp, cDateTime.Now));
            }

            /// <summary>
            /// 删除一条已取走的推送消息
            /// </summary>
            public static void DeleteAppSending(int AppMsgID)
            {
                // AppMsgID here holds an AppSendingID, as aliased in GetAppSendings.
                exc("Delete from AppSending where AppSendingID = @AppSendingID", Param("@AppSendingID", OleDbType.Integer, AppMsgID));
            }
        }
    }
}
