/*
 * Writes the current local time into wx_Binds.LastEventTime for one WeChat OpenID, marking that
 * user's latest interaction.
 */
using System;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 客户端事件
        /// <summary>
        /// 微信客户端的最近事件（客服消息只能在用户最近一次互动后 48 小时内发出）
        /// </summary>
        public class AppClient
        {
            /// <summary>
            /// 记下微信用户最近一次互动的时间
            /// </summary>
            public static void accLastEventTime(string OpenID)
            {
                // An OpenID with no wx_Binds row matches nothing, so nothing is written; the time
                // comes from the server's clock, not the client's.
                exc("Update wx_Binds set LastEventTime = @LastEventTime where OpenID = @OpenID",
                    Param("@LastEventTime", OleDbType.DBTimeStamp, DateTime.Now), Param("@OpenID", OleDbType.VarWChar, OpenID));
            }
        }
        #endregion
    }
}
