/*
 * Maintains the template-message reminders in wx_Remind. Rows with RemindID up to 100 are built
 * in, and rows from 101 up are custom: inserts number new rows from 101 at least, and the delete
 * only removes IDs above 100. The three UpdateRemindTran overloads each edit a different group of
 * columns: the full definition, only the display fields of a built-in reminder, or the sending
 * schedule. UpdateRemind writes only template_id and runs outside a transaction. The shared Fields
 * list must stay in step with the argument order of every insert and update that uses it.
 */
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 微信模板提醒
        /// <summary>
        /// 微信模板消息提醒（wx_Remind）：template_id 为公众号的模板编号，firstDATA、remarkDATA、Keyword1～5
        /// 为各栏，以“文字$颜色$名称…”存放；RemindID 不大于 100 的为内置提醒
        /// </summary>
        public class wx_Remind
        {
            /// <summary>
            /// The column order here must match the order of the firstDATA…Url arguments in every
            /// InsertRow and UpdateRow call that joins this string in; reordering one without the
            /// other puts values into the wrong columns.
            /// </summary>
            private const string Fields = "firstDATA,remarkDATA,Keyword1,Keyword2,Keyword3,Keyword4,Keyword5,Url";

            /// <summary>
            /// 全部提醒
            /// </summary>
            public static DataTable GetRemind()
            {
                // Ordering by RemindID lists the built-in reminders (up to 100) before the custom
                // ones.
                return Query("Select * from wx_Remind order by RemindID");
            }

            /// <summary>
            /// 取一个提醒
            /// </summary>
            public static DataTable GetRemind(int RemindID)
            {
                return Query("Select * from wx_Remind where RemindID = @RemindID", Param("@RemindID", OleDbType.Integer, RemindID));
            }

            /// <summary>
            /// 添加自定义提醒（编号从 101 起）
            /// </summary>
            public static void Insertwx_RemindTran(string RemindName, string RemindType, string template_id, string firstDATA, string remarkDATA, string Keyword1, string Keyword2, string Keyword3, string Keyword4, string Keyword5, string Url, int Details, string Content, int ArticleID, int LockState)
            {
                RunTran(Comm =>
                {
                    // The new ID is one past the current maximum but never less than 101, which
                    // keeps custom IDs out of the built-in range: a maximum of 12 gives 101, and a
                    // maximum of 105 gives 106.
                    int RemindID = System.Math.Max(GetMaxID(Comm, "wx_Remind", "RemindID") + 1, 101);
                    // RemindID is written explicitly rather than generated, so the number computed
                    // above becomes the row's key.
                    return InsertRow(Comm, "wx_Remind", "RemindID,RemindName,RemindType,template_id," + Fields + ",Details,Content,ArticleID,LockState",
                        RemindID, RemindName, RemindType, template_id, firstDATA, remarkDATA, Keyword1, Keyword2, Keyword3, Keyword4, Keyword5, Url, Details, Content, ArticleID, LockState);
                });
            }

            /// <summary>
            /// 修改提醒的名称、类型、模板编号、各栏与内容
            /// </summary>
            public static void UpdateRemindTran(string RemindName, string RemindType, string template_id, string firstDATA, string remarkDATA, string Keyword1, string Keyword2, string Keyword3, string Keyword4, string Keyword5, string Url, int Details, string Content, int ArticleID, int RemindID)
            {
                // Unlike the insert, this leaves LockState out, so editing a reminder's definition
                // keeps its enabled state.
                RunTran(Comm => UpdateRow(Comm, "wx_Remind", "RemindName,RemindType,template_id," + Fields + ",Details,Content,ArticleID", "RemindID",
                    RemindName, RemindType, template_id, firstDATA, remarkDATA, Keyword1, Keyword2, Keyword3, Keyword4, Keyword5, Url, Details, Content, ArticleID, RemindID));
            }

            /// <summary>
            /// 修改内置提醒的各栏与图文
            /// </summary>
            public static void UpdateRemindTran(string firstDATA, string remarkDATA, string Keyword1, string Keyword2, string Keyword3, string Keyword4, string Keyword5, string Url, int ArticleID, int RemindID)
            {
                // Only the display fields and ArticleID change; the name, type and template_id of
                // a built-in reminder stay as they are.
                RunTran(Comm => UpdateRow(Comm, "wx_Remind", Fields + ",ArticleID", "RemindID",
                    firstDATA, remarkDATA, Keyword1, Keyword2, Keyword3, Keyword4, Keyword5, Url, ArticleID, RemindID));
            }

            /// <summary>
            /// 修改提醒的发送安排：周期、时间（提醒 12 为“开始时-结束时”，其余为“时:分”）、提前天数、最多次数、是否同发短信与启用状态
            /// </summary>
            public static bool UpdateRemindTran(int RemindCycle, string RemindTime, int RemindDays, string template_id, int StartDays, int EndDays, string RemindWeeks, int MaxRemindCount, int SMS, int LockState, int RemindID)
            {
                // The result is true whenever the transaction body finishes, whatever number of
                // rows matched RemindID.
                return RunTran(Comm =>
                {
                    // RemindTime 是“时:分”或“时-时”的文字，按文字保存
                    exc(Comm, "Update wx_Remind set RemindCycle = @RemindCycle, RemindTime = @RemindTime, RemindDays = @RemindDays, template_id = @template_id, StartDays = @StartDays, " +
                        "EndDays = @EndDays, RemindWeeks = @RemindWeeks, MaxRemindCount = @MaxRemindCount, SMS = @SMS, LockState = @LockState where RemindID = @RemindID", true,
                        Param("@RemindCycle", OleDbType.Integer, RemindCycle), Param("@RemindTime", OleDbType.VarWChar, RemindTime), Param("@RemindDays", OleDbType.Integer, RemindDays),
                        Param("@template_id", OleDbType.VarWChar, template_id), Param("@StartDays", OleDbType.Integer, StartDays), Param("@EndDays", OleDbType.Integer, EndDays),
                        Param("@RemindWeeks", OleDbType.VarWChar, RemindWeeks), Param("@MaxRemindCount", OleDbType.Integer, MaxRemindCount), Param("@SMS", OleDbType.Integer, SMS),
                        Param("@LockState", OleDbType.Integer, LockState), Param("@RemindID", OleDbType.Integer, RemindID));
                    return true;
                });
            }

            /// <summary>
            /// 设置提醒的模板编号（从公众号取回的模板）
            /// </summary>
            public static void UpdateRemind(string template_id, int RemindID)
            {
                // This is a single statement with no RunTran around it; an unknown RemindID
                // updates nothing.
                exc("Update wx_Remind set template_id = @template_id where RemindID = @RemindID",
                    Param("@template_id", OleDbType.VarWChar, template_id), Param("@RemindID", OleDbType.Integer, RemindID));
            }

            /// <summary>
            /// 删除自定义提醒（内置的不删）
            /// </summary>
            public static bool DeleteRemindTran(int RemindID)
            {
                // The extra RemindID > 100 condition keeps built-in reminders even when their ID
                // is passed: deleting 12 affects no rows and returns false, while deleting 101
                // returns true if that row existed.
                return RunTran(Comm => exc(Comm, "Delete from wx_Remind where RemindID = @RemindID and RemindID > 100", true, Param("@RemindID", OleDbType.Integer, RemindID)) > 0);
            }
        }
        #endregion
    }
}
