/*
 * Keeps one row of reading and feedback per message and reader, where a reader is the pair CID
 * plus UserType. A first read goes through InsertReadTran, which writes the row with IsRe set to 0
 * and returns the new ReadID. Later reads pass that ReadID to the one-argument Updatewx_ReadTran,
 * which raises Reads and LastTime. Ratings and replies go through the seven-argument overload.
 * GetRead finds the row for one reader, which tells whether a row already exists.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 微信消息阅读
        /// <summary>
        /// 微信消息的阅读与反馈（wx_Read）：每个身份（CID、UserType）读一条消息记一行，Reads 为阅读次数；
        /// 读者可打分（Level）并回复（Content，IsRe 为 1），Answer、AnswerName 为老师的答复
        /// </summary>
        public class wx_Read
        {
            /// <summary>
            /// 某身份读某消息的记录
            /// </summary>
            public static DataTable GetRead(int msgID, int CID, int UserType)
            {
                // All three keys must match, so the same CID under another UserType counts as a
                // different reader.
                return Query("Select * from wx_Read where msgID = @msgID and CID = @CID and UserType = @UserType",
                    Param("@msgID", OleDbType.Integer, msgID), Param("@CID", OleDbType.Integer, CID), Param("@UserType", OleDbType.Integer, UserType));
            }

            /// <summary>
            /// 某消息的全部阅读记录
            /// </summary>
            public static DataTable GetReads(int msgID)
            {
                // Rows come back in ReadID order, and InsertReadTran takes each new ReadID as the
                // column's maximum, so earlier readers are listed first.
                return Query("Select * from wx_Read where msgID = @msgID order by ReadID", Param("@msgID", OleDbType.Integer, msgID));
            }

            /// <summary>
            /// 记下第一次阅读，返回阅读编号
            /// </summary>
            public static int InsertReadTran(int Level, int msgID, int ArticleID, string DateAndTime, int CID, int UserType, string OpenID, string LastTime, int Reads)
            {
                return RunTran(Comm =>
                {
                    // IsRe always starts at 0 here; it becomes 1 only through the reply overload
                    // of Updatewx_ReadTran.
                    InsertRow(Comm, "wx_Read", "Level,msgID,ArticleID,DateAndTime,CID,UserType,OpenID,LastTime,Reads,IsRe",
                        Level, msgID, ArticleID, DateAndTime, CID, UserType, OpenID, LastTime, Reads, 0);
                    // The maximum ReadID is read on the same command and transaction as the
                    // insert, and it is returned as the new row's number.
                    return GetMaxID(Comm, "wx_Read", "ReadID");
                });
            }

            /// <summary>
            /// 再次阅读：次数加一，记下时间
            /// </summary>
            public static void Updatewx_ReadTran(int ReadID)
            {
                // Reads is raised inside SQL instead of from a value the caller read earlier, so
                // two overlapping reads both count; LastTime comes from the server clock, not from
                // the caller.
                RunTran(Comm => exc(Comm, "Update wx_Read set Reads = Reads + 1, LastTime = @LastTime where ReadID = @ReadID", true,
                    Param("@LastTime", OleDbType.DBTimeStamp, DateTime.Now), Param("@ReadID", OleDbType.Integer, ReadID)));
            }

            /// <summary>
            /// 读者的评分与回复
            /// </summary>
            public static void Updatewx_ReadTran(int Level, string Content, string Answer, string AnswerName, string ReTime, int IsRe, int ReadID)
            {
                // All six feedback columns are overwritten together, so a caller that only sets
                // Answer must pass the existing Level and Content back in, or they are replaced.
                RunTran(Comm => UpdateRow(Comm, "wx_Read", "Level,Content,Answer,AnswerName,ReTime,IsRe", "ReadID",
                    Level, Content, Answer, AnswerName, ReTime, IsRe, ReadID));
            }
        }
        #endregion
    }
}
