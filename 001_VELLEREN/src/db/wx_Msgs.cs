/*
 * Stores and reads wx_Msgs rows for messages sent to students. InsertMsgsTran writes one row, then
 * on the same Comm reads back the largest msgID as the new message's number. GetClearMsgs picks
 * messages older than fifteen days.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 微信消息
        /// <summary>
        /// 发给学员的微信消息表（图文、图片、语音的媒体编号随消息保存）
        /// </summary>
        public class wx_Msgs
        {
            /// <summary>
            /// 获取消息
            /// </summary>
            public static DataTable GetMsg(int msgID)
            {
                return Query("Select * from wx_Msgs where msgID = @msgID", Param("@msgID", OleDbType.Integer, msgID));
            }

            /// <summary>
            /// 15 天前的消息，供清理已下载的媒体文件
            /// </summary>
            public static DataTable GetClearMsgs()
            {
                // The cutoff is now minus 15 days, so a message stored 16 days ago is returned and
                // one stored 14 days ago is not.
                return Query("Select * from wx_Msgs where DateAndTime < @Date", Param("@Date", OleDbType.DBTimeStamp, DateTime.Now.AddDays(-15)));
            }

            /// <summary>
            /// 保存一条发出的消息，返回消息编号
            /// </summary>
            public static int InsertMsgsTran(string Title, string Content, int ClassID, string ClassName, string DateAndTime, string StudentIDs, int State, int MsgType, int LessonTimeID, int ArticleType, string ArticleContent, string PicUrls, string VoiceID, int ArticleID, string Url, int DownLoad, int SchoolID, int UserID)
            {
                return RunTran(Comm =>
                {
                    InsertRow(Comm, "wx_Msgs", "Title,Content,ClassID,ClassName,DateAndTime,StudentIDs,State,MsgType,LessonTimeID,ArticleType,ArticleContent,PicUrls,VoiceID,ArticleID,Url,DownLoad,SchoolID,UserID",
                        Title, Content, ClassID, ClassName, DateAndTime, StudentIDs, State, MsgType, LessonTimeID, ArticleType, ArticleContent, PicUrls, VoiceID, ArticleID, Url, DownLoad, SchoolID, UserID);
                    // The returned number is the table's largest msgID read after the insert on
                    // the same Comm, so it is the new row's ID only if msgID grows with each
                    // insert.
                    return GetMaxID(Comm, "wx_Msgs", "msgID");
                });
            }
        }
        #endregion
    }
}
