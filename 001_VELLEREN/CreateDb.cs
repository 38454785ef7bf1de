// 001 的建库步骤（start.sh 以 mcs 编译后调用）：按文件名顺序执行 App_Data/*.sql，
// 经站点 bin/VELLEREN.dll 中的 OleDb 替身（stubs/OleDb）改写 T-SQL 并写入 SQLite 文件。
// 用法：mono CreateDb.exe <连接字符串> <sql 文件>...
extern alias site;
using System;
using System.IO;
using System.Text;
using OleDbConnection = site::System.Data.OleDb.OleDbConnection;
using OleDbCommand = site::System.Data.OleDb.OleDbCommand;
using OleDbTransaction = site::System.Data.OleDb.OleDbTransaction;

namespace VELLEREN
{
    /// <summary>
    /// 由 SQL 文件新建数据库
    /// </summary>
    public static class CreateDb
    {
        /// <summary>
        /// args[0] is the connection string and every later argument is an SQL file, run in the
        /// order given. All statements share one transaction and one command. If any statement
        /// throws, the exception leaves Main before Commit is reached. Returns 0 only after
        /// everything has run.
        /// </summary>
        public static int Main(string[] args)
        {
            using (OleDbConnection conn = new OleDbConnection(args[0]))
            {
                conn.Open();
                OleDbTransaction tran = conn.BeginTransaction();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                comm.Transaction = tran;
                for (int i = 1; i < args.Length; i++)
                {
                    // 语句以行末的“;”结束；以“--”开头的行为注释
                    StringBuilder sql = new StringBuilder();
                    foreach (string line in File.ReadAllLines(args[i], Encoding.UTF8))
                    {
                        // A line is skipped only when "--" is its first non-blank text. A "--"
                        // that comes after code on the same line stays in the statement.
                        if (line.TrimStart().StartsWith("--")) continue;
                        sql.AppendLine(line);
                        // A statement ends only at a line whose last non-blank character is ";". A
                        // semicolon in the middle of a line does not split it.
                        if (line.TrimEnd().EndsWith(";"))
                        {
                            Run(comm, sql.ToString(), args[i]);
                            sql.Length = 0;
                        }
                    }
                    // Runs any text left after the file's last ";", so a final statement without a
                    // semicolon still executes. An empty remainder is dropped by Run.
                    Run(comm, sql.ToString(), args[i]);
                }
                tran.Commit();
            }
            return 0;
        }

        private static void Run(OleDbCommand comm, string sql, string file)
        {
            // Strips surrounding whitespace and every trailing ";". A buffer that is empty or only
            // whitespace becomes length 0 and is skipped.
            sql = sql.Trim().TrimEnd(';');
            if (sql.Length == 0) return;
            comm.CommandText = sql;
            try
            {
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The new message carries the file name, the driver's message and the failing
                // statement text, and the original exception is kept as the inner exception.
                throw new Exception(Path.GetFileName(file) + "：" + ex.Message + "\n" + sql, ex);
            }
        }
    }
}
