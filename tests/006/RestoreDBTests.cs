/*
 * Checks RestoreDB.Restore by writing two SQLite files, the current database and a backup, each
 * holding one marker value in table t; after the restore, the marker read from the database file
 * must be the backup's. The database file path comes from the private static GetDatabaseFile in
 * Stubs.DatabaseFiles for the same Database name used in the connection string. The second case
 * first opens a connection to that database through the SqlConnection type in RestoreDB's
 * assembly.
 */
using System;
using System.IO;
using System.Reflection;
using Mono.Data.Sqlite;
using Restore;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 006：从备份文件还原数据库（SQL Server 替身上，一个库即一个 SQLite 文件）。
    /// </summary>
    public class RestoreDBTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Restore_replaces_database_with_backup(bool siteConnected)
        {
            // Looked up by reflection because the method is non-public.
            MethodInfo fileOf = typeof(RestoreDB).Assembly.GetType("Stubs.DatabaseFiles").GetMethod("GetDatabaseFile", BindingFlags.Static | BindingFlags.NonPublic);
            string db = (string)fileOf.Invoke(null, new object[] { "Database=RestoreDBTest" });
            string bak = Path.Combine(Path.GetTempPath(), "RestoreDBTest.bak");
            IDisposable site = null;
            try
            {
                Write(db, "当前");
                Write(bak, "备份");
                if (siteConnected)
                {
                    // 网站仍连着该库（替身中的另一个会话）：还原须先把它断开，否则库被占用而失败
                    site = (IDisposable)Activator.CreateInstance(typeof(RestoreDB).Assembly.GetType("System.Data.SqlClient.SqlConnection"), "Database=RestoreDBTest");
                    site.GetType().GetMethod("Open").Invoke(site, null);
                }

                Assert.True(RestoreDB.Restore(bak, @"Data Source=(local)\SQLEXPRESS; Integrated Security=True;Database=RestoreDBTest; Timeout=600;"));

                using (SqliteConnection conn = new SqliteConnection("Data Source=" + db))
                {
                    conn.Open();
                    Assert.Equal("备份", new SqliteCommand("SELECT v FROM t", conn).ExecuteScalar());
                }
            }
            finally
            {
                // The open session is closed before the files are deleted.
                site?.Dispose();
                File.Delete(db);
                File.Delete(bak);
            }
        }

        private static void Write(string file, string value)
        {
            // Deletes any earlier file so the table is created fresh; otherwise CREATE TABLE would
            // fail on an existing t.
            File.Delete(file);
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + file))
            {
                conn.Open();
                new SqliteCommand("CREATE TABLE t (v TEXT); INSERT INTO t VALUES ('" + value + "')", conn).ExecuteNonQuery();
            }
        }
    }
}
