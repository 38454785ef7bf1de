/*
 * Records operator actions in the SysLog table and handles two maintenance jobs over OleDb
 * connections opened from db.ConnectionString. Every public InsertSysLog overload funnels into one
 * private method; the overloads without a UserInfo build a new one, which reads the current
 * employee from the cookies. SetOrders swaps the Orders values of two adjacent grid rows inside a
 * transaction and then clears that table's cache, and ClearOverdueOnline deletes Online rows whose
 * last update is older than a cutoff.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.UI.WebControls;

namespace VELLEREN
{
    public static partial class swq
    {
        public static partial class Web
        {
            #region 系统日志
            /// <summary>
            /// 写入系统日志（操作员为当前登录员工）
            /// </summary>
            public static void InsertSysLog(UserEvent userEvent)
            {
                // Empty content makes the private method build a default sentence from the event.
                InsertSysLog("", new UserInfo(), userEvent, true);
            }

            /// <summary>
            /// 写入系统日志（操作员为当前登录员工）
            /// </summary>
            public static void InsertSysLog(string content, UserEvent userEvent)
            {
                InsertSysLog(content, new UserInfo(), userEvent, false);
            }

            /// <summary>
            /// 写入系统日志；内容中的 &lt;员工&gt;、&lt;日期&gt; 换成当前员工姓名与时间（replace 不论真假）
            /// </summary>
            public static void InsertSysLog(string content, bool replace, UserEvent userEvent)
            {
                InsertSysLog(content, new UserInfo(), userEvent, replace);
            }

            /// <summary>
            /// 写入系统日志；内容中的 &lt;员工&gt;、&lt;日期&gt; 换成当前员工姓名与时间（replace 不论真假）
            /// </summary>
            public static void InsertSysLog(string content, UserEvent userEvent, bool replace)
            {
                InsertSysLog(content, new UserInfo(), userEvent, replace);
            }

            /// <summary>
            /// 写入指定员工的系统日志（如登录时，Cookie 尚未随请求返回）
            /// </summary>
            public static void InsertSysLog(UserInfo userInfo, UserEvent userEvent)
            {
                // The given UserInfo is used as-is instead of being read from the request cookies.
                InsertSysLog("", userInfo, userEvent, true);
            }

            /// <summary>
            /// 写入指定员工的系统日志
            /// </summary>
            public static void InsertSysLog(string content, UserInfo userInfo, UserEvent userEvent)
            {
                InsertSysLog(content, userInfo, userEvent, false);
            }

            static void InsertSysLog(string content, UserInfo userInfo, UserEvent userEvent, bool replace)
            {
                HttpContext context = HttpContext.Current;
                string url = "", ip = "";
                // Outside a request, for example on a background thread, Current is null and URL
                // and IP stay empty.
                if (context != null)
                {
                    url = context.Request.Url.PathAndQuery;
                    ip = context.Request.UserHostAddress;
                }
                // One timestamp feeds both the text and the DateAndTime column so the two always
                // agree.
                DateTime now = cDateTime.Now;
                // Example: for UserEvent.Login the default becomes "<员工>于<日期>登录了系统。", and the next
                // line fills both placeholders.
                if (string.IsNullOrEmpty(content)) content = "<员工>于<日期>" + EventText(userEvent) + "。";
                // 首版的调用有的以 false 传入仍带 <员工>、<日期> 的内容：一律填入，日志中不留占位符
                content = content.Replace("<员工>", userInfo.TrueName).Replace("<日期>", now.ToString("yyyy-MM-dd HH:mm:ss"));
                try
                {
                    using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
                    {
                        conn.Open();
                        // OleDb binds parameters by position, not by name, so the Add calls below
                        // must follow the order of the placeholders in this statement.
                        OleDbCommand cmd = new OleDbCommand("insert into SysLog (SysLogType, UserID, UserName, TrueName, IP, SourceURL, Remark, DateAndTime) values (@SysLogType, @UserID, @UserName, @TrueName, @IP, @SourceURL, @Remark, @DateAndTime)", conn);
                        cmd.Parameters.Add("@SysLogType", OleDbType.Integer).Value = (int)userEvent;
                        cmd.Parameters.Add("@UserID", OleDbType.Integer).Value = userInfo.UserID;
                        cmd.Parameters.Add("@UserName", OleDbType.VarWChar).Value = userInfo.UserName;
                        cmd.Parameters.Add("@TrueName", OleDbType.VarWChar).Value = userInfo.TrueName;
                        cmd.Parameters.Add("@IP", OleDbType.VarWChar).Value = ip ?? "";
                        // Longer values are cut to their first 500 and 1000 characters before
                        // insertion.
                        cmd.Parameters.Add("@SourceURL", OleDbType.VarWChar).Value = url.Length > 500 ? url.Substring(0, 500) : url;
                        cmd.Parameters.Add("@Remark", OleDbType.VarWChar).Value = content.Length > 1000 ? content.Substring(0, 1000) : content;
                        cmd.Parameters.Add("@DateAndTime", OleDbType.DBTimeStamp).Value = now;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (OleDbException exc)
                {
                    // Only OleDbException is caught and written to the file log, so a database
                    // failure does not break the action being logged; other exception types still
                    // reach the caller.
                    SetLog(exc);
                }
            }

            static string EventText(UserEvent userEvent)
            {
                switch (userEvent)
                {
                    case UserEvent.Add:
                        return "添加了数据";
                    case UserEvent.Update:
                        return "修改了数据";
                    case UserEvent.Delete:
                        return "删除了数据";
                    case UserEvent.Login:
                        return "登录了系统";
                    case UserEvent.Search:
                        return "查询了数据";
                    case UserEvent.Backup:
                        return "备份了数据";
                    default:
                        // Events without a phrase fall back to the enum member name.
                        return userEvent.ToString();
                }
            }
            #endregion

            #region 排序与在线用户
            /// <summary>
            /// 表格中的上移（CommandName Up）、下移（Do）命令：与相邻行交换 Orders 值。处理了命令时返回 true
            /// </summary>
            /// <param name="table">表名</param>
            /// <param name="keyField">主键字段</param>
            /// <param name="grid">表格（DataKeys 为主键）</param>
            /// <param name="e">命令参数（CommandArgument 为行号）</param>
            public static bool SetOrders(string table, string keyField, GridView grid, GridViewCommandEventArgs e)
            {
                bool up = string.Equals(e.CommandName, "Up", StringComparison.OrdinalIgnoreCase);
                // "Do" and "Down" both mean down, compared case-insensitively; any other command
                // returns false so the caller can handle it.
                bool down = string.Equals(e.CommandName, "Do", StringComparison.OrdinalIgnoreCase) || string.Equals(e.CommandName, "Down", StringComparison.OrdinalIgnoreCase);
                if (!up && !down) return false;
                // A missing or non-numeric argument becomes -1 and is rejected below. In a 3-row
                // grid, Up on row 0 gives other = -1 and Down on row 2 gives other = 3, so both
                // return false without touching the database.
                int index = Tools.GetInt(e.CommandArgument == null ? "" : e.CommandArgument.ToString(), -1);
                int other = up ? index - 1 : index + 1;
                if (index < 0 || other < 0 || index >= grid.DataKeys.Count || other >= grid.DataKeys.Count) return false;
                int id1 = Data.GetInt32(grid.DataKeys[index].Value, 0);
                int id2 = Data.GetInt32(grid.DataKeys[other].Value, 0);
                using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
                {
                    conn.Open();
                    // Both updates run in one transaction so the two rows are swapped together or
                    // not at all.
                    OleDbTransaction tran = conn.BeginTransaction();
                    OleDbCommand cmd = new OleDbCommand();
                    cmd.Connection = conn;
                    cmd.Transaction = tran;
                    try
                    {
                        cmd.CommandText = string.Format("select Orders from [{0}] where [{1}] = @ID", table, keyField);
                        // The same command and parameter are reused for both reads; only the ID
                        // value changes.
                        cmd.Parameters.Add("@ID", OleDbType.Integer).Value = id1;
                        int o1 = Data.GetInt32(cmd.ExecuteScalar(), 0);
                        cmd.Parameters[0].Value = id2;
                        int o2 = Data.GetInt32(cmd.ExecuteScalar(), 0);
                        // Swapping equal values would change nothing, so the neighbour's value is
                        // shifted by one: with o1 = o2 = 5 and Up, o2 becomes 4, row id1 gets 4
                        // and row id2 keeps 5.
                        if (o1 == o2) o2 = up ? o1 - 1 : o1 + 1;
                        cmd.CommandText = string.Format("update [{0}] set Orders = @Orders where [{1}] = @ID", table, keyField);
                        // Cleared and re-added in the order Orders then ID to match the positional
                        // placeholders in the update.
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add("@Orders", OleDbType.Integer).Value = o2;
                        cmd.Parameters.Add("@ID", OleDbType.Integer).Value = id1;
                        cmd.ExecuteNonQuery();
                        // The second update reuses the parameters by position: id2 receives id1's
                        // old value.
                        cmd.Parameters[0].Value = o1;
                        cmd.Parameters[1].Value = id2;
                        cmd.ExecuteNonQuery();
                        tran.Commit();
                    }
                    catch
                    {
                        // Rolls back and rethrows, so on failure the cache below is not cleared
                        // and the caller sees the error.
                        tran.Rollback();
                        throw;
                    }
                }
                // 表的缓存（"ca" + 表名）按 Orders 排：如增删改后一样清除，各表单的列表即按新次序
                Cache.RemoveCache("ca" + table);
                return true;
            }

            /// <summary>
            /// 清除 20 分钟内没有活动的在线用户
            /// </summary>
            public static void ClearOverdueOnline()
            {
                ClearOverdueOnline(20);
            }

            /// <summary>
            /// 清除指定分钟数内没有活动的在线用户
            /// </summary>
            public static void ClearOverdueOnline(int minutes)
            {
                using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
                {
                    conn.Open();
                    OleDbCommand cmd = new OleDbCommand("delete from Online where UpdateTime < @UpdateTime", conn);
                    // Cutoff is now minus the minutes: at 10:30 with 20, rows updated before 10:10
                    // are deleted; 0 deletes every row updated before now.
                    cmd.Parameters.Add("@UpdateTime", OleDbType.DBTimeStamp).Value = cDateTime.Now.AddMinutes(-minutes);
                    cmd.ExecuteNonQuery();
                }
            }
            #endregion
        }
    }
}
