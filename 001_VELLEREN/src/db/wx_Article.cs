/*
 * Lists, adds, edits and deletes wx_Article rows, and each write goes through RunTran with a
 * single InsertRow, UpdateRow or delete. Values passed to InsertRow and UpdateRow follow their
 * column lists in order. UpdateRow also takes the key column name, with the key value passed last.
 */
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 微信图文
        /// <summary>
        /// 微信图文（wx_Article）：ClassID 为 0 的是公众号的公共图文，否则为老师给班级写的图文；
        /// Action 0 显示正文 Content，1 转到 GotoUrl
        /// </summary>
        public class wx_Article
        {
            /// <summary>
            /// 取一篇图文
            /// </summary>
            public static DataTable GetArticle(int ArticleID)
            {
                return Query("Select * from wx_Article where ArticleID = @ArticleID", Param("@ArticleID", OleDbType.Integer, ArticleID));
            }

            /// <summary>
            /// 可选的图文：某班级（0 为公共）的图文，UserID 大于 0 时再加该员工写的图文
            /// </summary>
            public static DataTable GetArticle(int ClassID, int UserID)
            {
                // With a UserID, the or adds every article that user wrote in any class to those
                // of ClassID; for example ClassID 0 and UserID 7 returns the public articles plus
                // all of user 7's.
                if (UserID > 0)
                {
                    return Query("Select * from wx_Article where ClassID = @ClassID or UserID = @UserID order by Orders, ArticleID",
                        Param("@ClassID", OleDbType.Integer, ClassID), Param("@UserID", OleDbType.Integer, UserID));
                }
                // A UserID of 0 or less returns only the given class's articles, ordered by Orders
                // then ArticleID.
                return Query("Select * from wx_Article where ClassID = @ClassID order by Orders, ArticleID", Param("@ClassID", OleDbType.Integer, ClassID));
            }

            /// <summary>
            /// 添加图文
            /// </summary>
            public static void InsertArticleTran(string ArticleName, int ClassID, string PicUrl, int Action, string GotoUrl, string Description, string Content, string DateAndTime, int UserID, int Orders)
            {
                RunTran(Comm => InsertRow(Comm, "wx_Article", "ArticleName,ClassID,PicUrl,Action,GotoUrl,Description,Content,DateAndTime,UserID,Orders",
                    ArticleName, ClassID, PicUrl, Action, GotoUrl, Description, Content, DateAndTime, UserID, Orders));
            }

            /// <summary>
            /// 修改图文
            /// </summary>
            public static void UpdateArticleTran(string ArticleName, string PicUrl, int Action, string GotoUrl, string Description, string Content, string DateAndTime, int UserID, int Orders, int ArticleID)
            {
                // ClassID is not among the updated columns, so an article keeps the class it was
                // created with; ArticleID, passed last, selects the row.
                RunTran(Comm => UpdateRow(Comm, "wx_Article", "ArticleName,PicUrl,Action,GotoUrl,Description,Content,DateAndTime,UserID,Orders", "ArticleID",
                    ArticleName, PicUrl, Action, GotoUrl, Description, Content, DateAndTime, UserID, Orders, ArticleID));
            }

            /// <summary>
            /// 删除图文
            /// </summary>
            public static void DeleteArticleTran(int ArticleID)
            {
                // An ArticleID that does not exist simply matches no row.
                RunTran(Comm => exc(Comm, "Delete from wx_Article where ArticleID = @ArticleID", true, Param("@ArticleID", OleDbType.Integer, ArticleID)));
            }
        }
        #endregion
    }
}
