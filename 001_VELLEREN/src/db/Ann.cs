/*
 * Reads, adds, edits and deletes announcements and counts their views. Insert and update go
 * through RunTran, naming the columns once and giving the values in the same order. The deletes
 * and the view counter run as single statements through exc.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 通告
        /// <summary>
        /// 通告表
        /// </summary>
        public class Ann
        {
            /// <summary>
            /// 获取通告
            /// </summary>
            public static DataTable GetAnn(int AnnID)
            {
                return Query("Select * from Ann where AnnID = @AnnID", Param("@AnnID", OleDbType.Integer, AnnID));
            }

            /// <summary>
            /// 发布通告
            /// </summary>
            public static void InsertAnnTran(string Subject, int Viewer, string Content, string DateAndTime, string TrueName, int UserID)
            {
                RunTran(Comm => InsertRow(Comm, "Ann", "Subject,Viewer,Content,DateAndTime,TrueName,UserID", Subject, Viewer, Content, DateAndTime, TrueName, UserID));
            }

            /// <summary>
            /// 修改通告
            /// </summary>
            public static void UpdateAnnTran(string Subject, int Viewer, string Content, string DateAndTime, string TrueName, int UserID, int AnnID)
            {
                // AnnID comes last among the values, matching the key column named after the
                // column list.
                RunTran(Comm => UpdateRow(Comm, "Ann", "Subject,Viewer,Content,DateAndTime,TrueName,UserID", "AnnID", Subject, Viewer, Content, DateAndTime, TrueName, UserID, AnnID));
            }

            /// <summary>
            /// 删除通告
            /// </summary>
            public static void DeleteAnnTran(int AnnID)
            {
                exc("Delete from Ann where AnnID = @AnnID", Param("@AnnID", OleDbType.Integer, AnnID));
            }

            /// <summary>
            /// 清空全部通告
            /// </summary>
            public static void DeleteAnnTran()
            {
                exc("Delete from Ann");
            }

            /// <summary>
            /// 通告的浏览次数加 1
            /// </summary>
            public static void accBrowseNum(int AnnID)
            {
                // Adding 1 inside the UPDATE, rather than reading and writing back, keeps views at
                // the same moment from overwriting each other's count.
                exc("Update Ann set BrowseNum = BrowseNum + 1 where AnnID = @AnnID", Param("@AnnID", OleDbType.Integer, AnnID));
            }
        }
        #endregion
    }
}
