/*
 * Records the last automatic-attendance, cleanup and backup times in SysInfo, deletes SysLog rows,
 * and backs up the whole database to a file. dbInfo reads the stored times back and returns
 * DateTime.MinValue when a time is absent. The Update statements have no WHERE clause, so they set
 * the column on every SysInfo row.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        /// <summary>
        /// 系统信息表（SysInfo，一行）：自动考勤、清理、备份的最后时间
        /// </summary>
        public partial class Sys
        {
            /// <summary>
            /// 记下自动考勤的时间
            /// </summary>
            public static void UpdateLastAutoAttendDate()
            {
                exc("Update SysInfo set LastAutoAttendDate = @Date", Param("@Date", OleDbType.DBTimeStamp, cDateTime.Now));
            }

            /// <summary>
            /// 记下数据清理的时间
            /// </summary>
            public static void UpdateLastClearDate()
            {
                exc("Update SysInfo set LastClearDate = @Date", Param("@Date", OleDbType.DBTimeStamp, cDateTime.Now));
            }

            /// <summary>
            /// 删除一条系统日志
            /// </summary>
            public static bool DeleteSysLog(int SysLogID)
            {
                return exc("Delete from SysLog where SysLogID = @SysLogID", Param("@SysLogID", OleDbType.Integer, SysLogID)) > 0;
            }

            /// <summary>
            /// 清空系统日志
            /// </summary>
            public static bool DeleteSysLog()
            {
                // Always returns true, however many rows were removed.
                exc("Delete from SysLog");
                return true;
            }

            /// <summary>
            /// 把数据库完整备份到服务器上的文件
            /// </summary>
            public static bool Backup(string FileName)
            {
                string name;
                // The connection is created only to read its Database name and is never opened.
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    name = conn.Database;
                }
                // The database name cannot be a parameter, so it is placed in brackets in the SQL
                // text, while the file path is bound. WITH INIT overwrites backup sets already in
                // the file. The method returns true whenever exc does not throw.
                exc("BACKUP DATABASE [" + name + "] TO DISK = @FileName WITH INIT", Param("@FileName", OleDbType.VarWChar, FileName));
                return true;
            }

            /// <summary>
            /// 记下备份的时间
            /// </summary>
            public static void UpdateLastBackupDate()
            {
                exc("Update SysInfo set LastBackupDate = @Date", Param("@Date", OleDbType.DBTimeStamp, cDateTime.Now));
            }
        }
    }

    /// <summary>
    /// 系统信息（SysInfo 表）的读取
    /// </summary>
    public static class dbInfo
    {
        /// <summary>
        /// 最后自动考勤时间，从未执行时为 DateTime.MinValue
        /// </summary>
        public static DateTime LastAutoAttendDate
        {
            get { return Get("LastAutoAttendDate"); }
        }

        /// <summary>
        /// 最后清理时间，从未执行时为 DateTime.MinValue
        /// </summary>
        public static DateTime LastClearDate
        {
            get { return Get("LastClearDate"); }
        }

        private static DateTime Get(string field)
        {
            // The field names come only from the two properties above. No SysInfo row (null) or an
            // empty column (DBNull) gives DateTime.MinValue.
            object v = db.getValue("Select " + field + " from SysInfo");
            return v == null || v == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(v);
        }
    }
}
