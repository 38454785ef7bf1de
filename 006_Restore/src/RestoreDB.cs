/*
 * Attaches an .mdf file or restores a .bak file into the database named by the Database property,
 * on the SQL Server instance named by Server, always over Windows authentication. btnEXE_Click
 * reads the selected radio button and either calls sp_attach_db through master, or prepares the
 * target database and calls Restore. Restore first calls KillSPid to end other sessions in the
 * target database. It then reads the target's current file paths (getPath) and the backup's
 * logical file names (getName), and issues RESTORE ... WITH MOVE ... REPLACE from master. The
 * radio handlers and RestoreDB_Load only set which path controls are enabled and where the file
 * dialogs open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using System.Windows.Forms;
using System.Data.SqlClient;
using IxtaRex;
using UnInstall;

namespace Restore
{
    public partial class RestoreDB : Form
    {
        public RestoreDB()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set by the caller before the form runs. Server is pasted as-is into the connection
        /// string in btnEXE_Click, and Database is the name that is attached, created or restored.
        /// Each defaults to an empty string.
        /// </summary>
        private string server = "";
        public string Server
        {
            get { return server; }
            set { server = value; }
        }
        private string database = "";
        public string Database
        {
            get { return database; }
            set { database = value; }
        }
        private string userName = "";
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }
        private string password = "";
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// Makes sure a stored procedure named dbo.KillSPid exists in the database the connection
        /// string opens (master, when called from btnEXE_Click). It creates it only when the
        /// existence check returns zero. The outer catch swallows every failure, so a missing
        /// permission or an unreachable server ends the method silently.
        /// </summary>
        private void ExecuteKillSPid(string connectionString)
        {
            try
            {
                #region 先创建个procedure
                bool isHaveProc = false;
                // Counts sysobjects rows whose id matches the procedure name and that are flagged
                // as procedures; the result is 0 or 1.
                string sql = "select Count(*) from dbo.sysobjects where id = object_id(N'[dbo].[KillSPid]') and OBJECTPROPERTY(id, N'IsProcedure') = 1";
                SqlConnection connection = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand(sql, connection);
                cmd.Connection.Open();
                try
                {
                    // The scalar is narrowed to Int16; any positive count means the procedure
                    // already exists and creation is skipped.
                    int n = Convert.ToInt16(cmd.ExecuteScalar());
                    if (n > 0)
                        isHaveProc = true;
                }
                finally
                {
                    cmd.Connection.Close();
                }
                if (!isHaveProc)
                {
                    // The created procedure builds a cursor over sysprocesses for the given
                    // database name and issues KILL for each spid it returns. The name parameter
                    // is varchar(20), so longer database names are cut to 20 characters inside the
                    // procedure.
                    sql = @"CREATE PROCEDURE dbo.KillSPid
                            (
                             @dbname varchar(20)
                            )
                            AS
                            BEGIN
                             DECLARE @sql nvarchar(500)
                             DECLARE @spid int
                             SET @sql='declare getspid cursor for select spid from sysprocesses where dbid=db_id('''+@dbname+''')'
                             EXECUTE (@sql)
                             OPEN getspid
                             FETCH NEXT FROM getspid INTO @spid
                             WHILE @@fetch_status<>-1
                              BEGIN
                               EXECUTE('kill '+@spid)
                               FETCH NEXT FROM getspid INTO @spid
                              END
                             CLOSE getspid
                             DEALLOCATE getspid
                            END";
                    // A fresh connection and command are built for the CREATE, because the first
                    // connection was closed in the finally block above.
                    connection = new SqlConnection(connectionString);
                    cmd = new SqlCommand(sql, connection);
                    cmd.Connection.Open();
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    finally
                    {
                        cmd.Connection.Close();
                    }
                } 
                #endregion
            }
            catch
            {

            }
        }

        /// <summary>
        /// A cancelled dialog leaves the existing path text unchanged; the same holds for
        /// btnBak_Click.
        /// </summary>
        private void btnAppend_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                tbxAttachPath.Text = openFileDialog1.FileName;
            }
        }

        private void btnBak_Click(object sender, EventArgs e)
        {
            if (openFileDialog2.ShowDialog() == DialogResult.OK)
            {
                tbxBakPath.Text = openFileDialog2.FileName;
            }
        }

        /// <summary>
        /// 还原
        /// </summary>
        /// <param name="backupfile">备份数据存放的路径</param>
        /// <param name="connectionString">连接数据库的字符串</param>
        /// <returns></returns>
        public static bool Restore(string backupfile, string connectionString)
        {
            // Only returns true; any failure from the helpers or the RESTORE propagates to the
            // caller, which is why btnEXE_Click wraps the call in try/catch.
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                // Runs before conn.Open(), so this method's own connection is not yet a session in
                // the target database and is not among the spids that get killed.
                KillSPid(connectionString);
                conn.Open();
                // Both lookups run while conn is still in the target database. getPath reads that
                // database's current file locations, and getName reads the backup's file list.
                DataTable data = getPath(conn);
                DataTable filedata = getName(conn, backupfile);
                // The target name is captured from the connection string's Database before
                // switching, because a database cannot be restored while this session is using it.
                string dbname = conn.Database;
                //在master数据库中恢复数据库
                conn.ChangeDatabase("master");
                // Rows are paired by index: the backup's first and second logical files are moved
                // onto the target's first and second physical files. Both tables therefore need at
                // least two rows, or the row indexer throws. Single quotes are doubled so names
                // like O'Neil.mdf stay valid inside the quoted literals, and REPLACE lets the
                // restore overwrite the existing database.
                string sql = string.Format(@"restore database @dbname 
                                                    from disk = @path 
                                                    WITH MOVE '{0}' TO '{1}', 
                                                         MOVE '{2}' TO '{3}', REPLACE"
                                                    , ((string)filedata.Rows[0]["logicalName"]).Replace("'", "''")
                                                    , ((string)data.Rows[0]["physical_name"]).Replace("'", "''")
                                                    , ((string)filedata.Rows[1]["logicalName"]).Replace("'", "''")
                                                    , ((string)data.Rows[1]["physical_name"]).Replace("'", "''")
                                                    );
                SqlCommand cmd = new SqlCommand(sql, conn);

                // CommandTimeout is in seconds, so 600000 allows the restore to run for days
                // before the client gives up.
                cmd.CommandTimeout = 600000;
                // The database name and backup path go in as parameters. RESTORE DATABASE and FROM
                // DISK accept variables, unlike the MOVE targets, which are formatted into the
                // text.
                cmd.Parameters.Add("@dbname", SqlDbType.VarChar).Value = dbname;
                cmd.Parameters.Add("@path", SqlDbType.VarChar).Value = backupfile;
                try
                {
                    cmd.ExecuteNonQuery();
                    return true;
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 取得数据文件的物力名和逻辑名
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        private static DataTable getPath(SqlConnection conn)
        {
            // The row order chosen here is what Restore relies on when it pairs rows by index. On
            // newer servers, type ascending puts data files (type 0) before log files (type 1). On
            // older servers, groupid descending puts the data file (filegroup 1) before the log
            // (groupid 0).
            string sql = "";
            string serverVersion = conn.ServerVersion;
            // ServerVersion looks like "08.00.2039" or "15.00.2000"; the part before the first dot
            // parses to 8 or 15. Below 9 the older sysfiles table is queried; otherwise the
            // sys.database_files view is queried.
            int firstInt = int.Parse(serverVersion.Split('.')[0]);
            if (firstInt < 9)
            {
                // The old table has no type columns, so groupid stands in as type and type_desc is
                // an empty string. This keeps the column set the same as the other branch.
                sql = "select groupid as type,'' as type_desc,name,filename as physical_name from sysfiles order by groupid desc";
            }
            else
            {
                sql = "select type,type_desc,name,physical_name from sys.database_files order by type asc";

            }
            SqlCommand cmd = new SqlCommand(sql, conn);
            var da = new SqlDataAdapter();
            da.SelectCommand = cmd;
            DataSet s = new DataSet();
            da.Fill(s);
            DataTable data = s.Tables[0];
            return data;
        }

        /// <summary>
        /// 取得还原时所需数据文件名
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private static DataTable getName(SqlConnection conn, string path)
        {
            // Reads the logical file list stored in the backup without restoring anything; the
            // logicalName column is what Restore uses.
            string sql = "RESTORE FILELISTONLY FROM disk=@path";
            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.Parameters.Add("@path", SqlDbType.VarChar).Value = path;
            var da = new SqlDataAdapter();
            da.SelectCommand = cmd;
            DataSet s = new DataSet();
            da.Fill(s);
            DataTable data = s.Tables[0];
            return data;
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        /// <param name="connectionString"></param>
        private static void KillSPid(string connectionString)
        {
            // Ends every session that is using the database named in the connection string. Kill
            // errors are swallowed by the catch, so the restore is still attempted afterwards.
            using (var conn = new SqlConnection(connectionString))
            {
                conn.Open();
                var cmd = new SqlCommand();
                cmd.Connection = conn;
                var trans = conn.BeginTransaction();
                cmd.CommandTimeout = 600000;
                cmd.Transaction = trans;
                var dbname = conn.Database;

                // Switching to master moves this session out of the target database. Its own spid
                // then does not match the dbid filter and is not killed.
                conn.ChangeDatabase("master");
                var spids = new List<int>();
                try
                {
                    // The name captured before the switch is passed to db_id, so the filter still
                    // targets the original database.
                    cmd.CommandText = "select spid from sysprocesses where dbid=db_id(@dbname)";
                    cmd.Parameters.AddWithValue("@dbname", dbname);
                    var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        spids.Add(System.Convert.ToInt32(reader[0]));
                    }
                    reader.Close();
                    // The reader is closed and the transaction committed before any KILL, because
                    // the same connection must be free to run the new commands.
                    trans.Commit();
                    foreach (int spid in spids)
                    {
                        // Each spid is an int, so formatting it straight into the KILL text yields
                        // e.g. EXECUTE ('kill 57').
                        cmd = new SqlCommand(string.Format("EXECUTE ('kill {0}')", spid), conn);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch
                {
                    // After Commit the transaction's Connection is null. Rollback therefore runs
                    // only when the failure happened while listing spids, not during the kills.
                    if (trans.Connection != null)
                        trans.Rollback();
                }
                finally
                {
                    // Disposes only the last command assigned to cmd; earlier per-spid commands
                    // are not referenced any more.
                    cmd.Dispose();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// The button stays disabled while the operation runs. It is re-enabled only when a path is
        /// missing or an attach or restore fails.
        /// </summary>
        private void btnEXE_Click(object sender, EventArgs e)
        {
            this.btnEXE.Enabled = false;
            // The {0} placeholder is filled with "master" for attach, existence checks and create,
            // and with Database for Restore. Timeout=600 is the connect timeout in seconds.
            string connection = "Data Source=" + Server + "; Integrated Security=True;Database={0}; Timeout=600;";
            if (radioButton1.Checked == true)//附加
            {
                if (tbxAttachPath.Text == "")
                {
                    MessageBox.Show("请选择mdf文件。");
                    this.btnEXE.Enabled = true;
                    return;
                }
                // sp_attach_db must run from master and is given only the .mdf path. The log file
                // is left for the server to locate.
                using (SqlConnection sqlConn = new SqlConnection(string.Format(connection, "master")))
                {
                    try
                    {
                        sqlConn.Open();
                        SqlCommand cmd = new SqlCommand("sp_attach_db @dbname, @filename1", sqlConn);
                        cmd.Parameters.AddWithValue("@dbname", Database);
                        cmd.Parameters.AddWithValue("@filename1", tbxAttachPath.Text);
                        cmd.ExecuteNonQuery();
                        btnAppend.Enabled = false;
                        MessageBox.Show("附加成功。");
                        // Setting DialogResult closes the form when it was shown modally; btnEXE
                        // stays disabled on success.
                        DialogResult = DialogResult.OK;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("附加失败：" + ex.Message);
                        this.btnEXE.Enabled = true;
                    }
                }
            }
            // Only one radio button can be checked, so at most one of the two branches runs per
            // click.
            if (radioButton2.Checked == true)//还原
            {
                if (tbxBakPath.Text == "")
                {
                    MessageBox.Show("请选择bak文件。");
                    this.btnEXE.Enabled = true;
                    return;
                }
                else
                {
                    try
                    {
                        // Run and DatabaseType come from the imported namespaces. Any exception
                        // from the check or the call is ignored, so restoring goes ahead
                        // regardless.
                        if (Run.DatabaseType == DatabaseType.SqlServer)
                            ExecuteKillSPid(string.Format(connection, "master"));
                    }
                    catch { }
                    // Names are lower-cased before being stored, so the membership test below is
                    // case-insensitive. If the query fails, the message is shown and the list
                    // stays empty, so the code continues as if the database did not exist.
                    List<string> list = new List<string>();
                    using (SqlConnection sqlConn = new SqlConnection(string.Format(connection, "master")))
                    {
                        try
                        {
                            SqlCommand cmd = new SqlCommand("select name,database_id from sys.databases", sqlConn);
                            var da = new SqlDataAdapter();
                            da.SelectCommand = cmd;
                            DataSet s = new DataSet();
                            da.Fill(s, "tb");
                            DataTable d = s.Tables["tb"];
                            foreach (DataRow r in d.Rows)
                            {
                                string str = r["name"].ToString().ToLower();
                                if (!list.Contains(str))
                                    list.Add(str);
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                    try
                    {
                        // A database that is absent is created empty first, so that Restore can
                        // connect to it and read its file paths for the MOVE clauses.
                        if (!list.Contains(this.Database.ToLower()))
                        {
                            using (SqlConnection sqlConn = new SqlConnection(string.Format(connection, "master")))
                            {
                                sqlConn.Open();
                                // Closing brackets are doubled inside the bracketed identifier, so
                                // a name like a]b becomes [a]]b].
                                SqlCommand cmd = new SqlCommand(string.Format("create database [{0}]", Database.Replace("]", "]]")), sqlConn);
                                cmd.ExecuteNonQuery();
                            }
                            bool success = Restore(tbxBakPath.Text, string.Format(connection, Database));
                            if (success)
                            {
                                MessageBox.Show("还原成功！");
                                DialogResult = DialogResult.OK;
                            }
                        }
                        else
                        {
                            // An existing database is only overwritten after the user confirms.
                            // Cancel leaves the form open with btnEXE disabled.
                            if (MessageBox.Show(string.Format("您确定要覆盖数据库{0}？", this.Database), "安全提示：", MessageBoxButtons.OKCancel) == DialogResult.OK)
                            {
                                bool success = Restore(tbxBakPath.Text, string.Format(connection, Database));
                                if (success)
                                {
                                    MessageBox.Show("还原成功！");
                                    DialogResult = DialogResult.OK;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("还原失败：" + ex.Message);
                        this.btnEXE.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Switches to attach mode: enables the .mdf controls, disables the .bak controls and
        /// clears the .bak path. The handler runs on both check and uncheck without reading
        /// Checked; the handler below mirrors it for restore mode.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            btnAppend.Enabled = true;
            tbxAttachPath.Enabled = true;
            btnBak.Enabled = false;
            tbxBakPath.Enabled = false;
            tbxBakPath.Text = "";
        }

        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            btnAppend.Enabled = false;
            tbxAttachPath.Enabled = false;
            btnBak.Enabled = true;
            tbxBakPath.Enabled = true;
            tbxAttachPath.Text = "";
        }

        /// <summary>
        /// Chooses starting folders for the two file dialogs. If no candidate folder exists, the
        /// dialog keeps its default starting folder.
        /// </summary>
        private void RestoreDB_Load(object sender, EventArgs e)
        {
            List<string> list = new List<string>();
            // The candidates are tried in list order and the first existing one wins, because of
            // the break below.
            list.Add(@"D:\Program Files\Microsoft SQL Server\MSSQL.1\MSSQL\Data");
            list.Add(@"D:\Program Files (x86)\Microsoft SQL Server\MSSQL.1\MSSQL\Data");
            list.Add(@"C:\Program Files\Microsoft SQL Server\MSSQL.1\MSSQL\Data");
            list.Add(@"C:\Program Files (x86)\Microsoft SQL Server\MSSQL.1\MSSQL\Data");
            foreach (string s in list)
            {
                if (Directory.Exists(s))
                {
                    openFileDialog1.InitialDirectory = s;
                    break;
                }
            }
            // The backup folder under the program's startup directory is used for the .bak dialog
            // only when it holds at least one *.bak file.
            string path = Application.StartupPath + "\\Backup\\App_Data";
            if (Directory.Exists(path))
            {
                int size = new DirectoryInfo(path).GetFiles("*.bak").Length;
                if (size > 0)
                {
                    openFileDialog2.InitialDirectory = path;
                }
            }
        }

    }
}
