/*
 * Expired online records are pruned first, and then the current session's activity is written, so
 * the fresh record is never caught by that cleanup.
 */
using System;

namespace VELLEREN.frame
{
    public partial class ReadMe
    {
        /// <summary>
        /// 清除过期的在线记录，并记下当前用户的活动时间（在线用户表 Online），使首页的在线名单只列出仍在使用的用户
        /// </summary>
        private void ClearAndTrack()
        {
            swq.Web.ClearOverdueOnline();
            db.Online.UpdateOnlineTran(Session.SessionID, UserInfo.UserID, UserInfo.UserName, UserInfo.UserFace, Title, Request.UserHostAddress);
        }
    }
}
