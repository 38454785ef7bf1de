/*
 * Reads and writes UserChat rows. One query ranks the people a staff member has exchanged messages
 * with, and one insert adds a new message with State 0.
 */
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 员工即时消息
        /// <summary>
        /// 员工之间的即时消息（UserChat）；FromUserID 为 0 是系统发出的提醒
        /// </summary>
        public class UserChat
        {
            /// <summary>
            /// 最近联系人：与该员工互发过消息的员工（Online 为 1 表示在线），按最近一条消息排序
            /// </summary>
            public static DataTable GetRecentUsers(int UserID)
            {
                // The inner select maps each message to the other party: the recipient when UserID
                // sent it, the sender otherwise. It keeps the latest DateAndTime per party. The
                // inner join then drops parties with no Users row, and top 20 keeps the most
                // recent.
                string sql = "Select top 20 Users.UserID, Users.TrueName, Users.UserFace as Userface, " +
                             "(case when exists(select 1 from Online where Online.UserID = Users.UserID) then 1 else 0 end) as Online, Chat.LastTime " +
                             "from Users inner join (select case when FromUserID = @UserID then ToUserID else FromUserID end as ChatUserID, max(DateAndTime) as LastTime " +
                             "from UserChat where FromUserID = @UserID2 or ToUserID = @UserID3 group by case when FromUserID = @UserID4 then ToUserID else FromUserID end) Chat " +
                             "on Users.UserID = Chat.ChatUserID order by Chat.LastTime desc";
                // The same UserID is bound four times because each placeholder is matched by
                // position, not by name.
                return Query(sql,
                    Param("@UserID", OleDbType.Integer, UserID),
                    Param("@UserID2", OleDbType.Integer, UserID),
                    Param("@UserID3", OleDbType.Integer, UserID),
                    Param("@UserID4", OleDbType.Integer, UserID));
            }

            /// <summary>
            /// 发一条消息给员工
            /// </summary>
            public static void InsertChatMsgTran(string Content, int ToUserID, int FromUserID, string FromName, string FromFace, int MsgType)
            {
                // State starts at 0, and the time is taken from the server clock at insert.
                RunTran(Comm => InsertRow(Comm, "UserChat", "Content,ToUserID,FromUserID,FromName,FromFace,MsgType,State,DateAndTime",
                    Content, ToUserID, FromUserID, FromName, FromFace, MsgType, 0, System.DateTime.Now));
            }
        }
        #endregion
    }
}
