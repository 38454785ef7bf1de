/*
 * Stores workbench reminders in the Reminder table and runs a reminder's count query. Insert and
 * update share the Columns list, so their value arguments must follow its order. Each write runs
 * in its own transaction through RunTran and reports whether a row was affected.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 提醒
        /// <summary>
        /// 工作台提醒表：每条提醒以 CountSql 数出条数，以 ContentSql 列出明细
        /// </summary>
        public class Reminder
        {
            /// <summary>
            /// 提醒的列（新建、修改共用）
            /// </summary>
            const string Columns = "Title,Message,CountSql,ContentSql,NavigateUrl,Target,LockState,Remark,Allow,GroupAndUsers";

            /// <summary>
            /// 获取提醒
            /// </summary>
            public static DataTable GetReminder(int ReminderID)
            {
                return Query("Select * from Reminder where ReminderID = @ReminderID", Param("@ReminderID", OleDbType.Integer, ReminderID));
            }

            /// <summary>
            /// 执行提醒的计数语句（已由 SqlFunction 代入校区、用户），返回条数
            /// </summary>
            public static int GetCount(string CountSql)
            {
                return getInt(CountSql);
            }

            /// <summary>
            /// 新建提醒
            /// </summary>
            public static bool InsertReminderTran(string Title, string Message, string CountSql, string ContentSql, string NavigateUrl, string Target, int LockState, string Remark, int Allow, string GroupAndUsers)
            {
                // Orders is one more than what GetMaxID returns for ReminderID. It is read on the
                // same command inside the transaction, before the row is inserted.
                return RunTran(Comm => InsertRow(Comm, "Reminder", Columns + ",Orders", Title, Message, CountSql, ContentSql, NavigateUrl, Target, LockState, Remark, Allow, GroupAndUsers, GetMaxID(Comm, "Reminder", "ReminderID") + 1) > 0);
            }

            /// <summary>
            /// 修改提醒
            /// </summary>
            public static bool UpdateReminderTran(string Title, string Message, string CountSql, string ContentSql, string NavigateUrl, string Target, int LockState, string Remark, int Allow, string GroupAndUsers, int ReminderID)
            {
                // Returns false when no row has that ReminderID, since the update then affects
                // nothing.
                return RunTran(Comm => UpdateRow(Comm, "Reminder", Columns, "ReminderID", Title, Message, CountSql, ContentSql, NavigateUrl, Target, LockState, Remark, Allow, GroupAndUsers, ReminderID) > 0);
            }
        }
        #endregion
    }
}
