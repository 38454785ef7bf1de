/*
 * Reads, adds, edits and deletes wx_Keyword rows, and each write is made through RunTran.
 * UpdateRow takes the column list, then the key column name, with the KeywordID value passed last.
 */
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 微信关键字回复
        /// <summary>
        /// 微信关键字自动回复（wx_Keyword）：Action 0 回复文字 Content，1 回复图文 ArticleID；
        /// SysID 不大于 100 的为内置关键字，不可删除
        /// </summary>
        public class wx_Keyword
        {
            /// <summary>
            /// 取一个关键字
            /// </summary>
            public static DataTable GetKeyword(int KeywordID)
            {
                return Query("Select * from wx_Keyword where KeywordID = @KeywordID", Param("@KeywordID", OleDbType.Integer, KeywordID));
            }

            /// <summary>
            /// 添加关键字
            /// </summary>
            public static void InsertKeywordTran(string KeywordName, int Action, int ArticleID, string Content, string DateAndTime, int UserID)
            {
                RunTran(Comm => InsertRow(Comm, "wx_Keyword", "KeywordName,Action,ArticleID,Content,DateAndTime,UserID",
                    KeywordName, Action, ArticleID, Content, DateAndTime, UserID));
            }

            /// <summary>
            /// 修改关键字
            /// </summary>
            public static void UpdateKeywordTran(string KeywordName, int Action, int ArticleID, string Content, string DateAndTime, int UserID, int KeywordID)
            {
                // The update has no SysID condition, so built-in keywords can be edited even
                // though they cannot be deleted.
                RunTran(Comm => UpdateRow(Comm, "wx_Keyword", "KeywordName,Action,ArticleID,Content,DateAndTime,UserID", "KeywordID",
                    KeywordName, Action, ArticleID, Content, DateAndTime, UserID, KeywordID));
            }

            /// <summary>
            /// 删除关键字（内置的不删）
            /// </summary>
            public static void DeleteKeywordTran(int KeywordID)
            {
                // A built-in keyword, with SysID 100 or less, matches no row and is left in place;
                // a keyword with SysID 101 or more is deleted.
                RunTran(Comm => exc(Comm, "Delete from wx_Keyword where KeywordID = @KeywordID and SysID > 100", true, Param("@KeywordID", OleDbType.Integer, KeywordID)));
            }
        }
        #endregion
    }
}
