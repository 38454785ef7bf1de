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
                exc("Delete from AppMsg where PostTime < @PostTime",
                    Param("@PostTime", OleDbType.DBTimeStamp, cDateTime.Now.AddHours(-Hours)));
            }

            /// <summary>
            /// 删除若干小时内没有新消息的会话
            /// </summary>
            public static void delAppTopic(int Hours)
            {
                exc("Delete from AppTopic where LastPostTime is null or LastPostTime < @LastPostTime",
                    Param("@LastPostTime", OleDbType.DBTimeStamp, cDateTime.Now.AddHours(-Hours)));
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
        }
    }
}
