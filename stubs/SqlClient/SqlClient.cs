// 替身：System.Data.SqlClient（SQL Server 的管理与查询）。这里没有 SQL Server：一个数据库就是数据文件夹中的
// 一个 SQLite 文件“<库名>.db”，连接字符串→文件的对应沿用 stubs/OleDb/DatabaseFiles.cs（未指明数据库时为 master，
// master.db 存放建立的存储过程）。只有 005 InstallerTools 与 006 SQLManger/RestoreDB 调用的成员：
// create database、sp_attach_db（把文件复制为该库）、RESTORE FILELISTONLY / RESTORE DATABASE … WITH MOVE … REPLACE
// （备份文件即 SQLite 文件的副本，还原时复制到库的文件上；库被别的会话占用时失败）、本进程中的会话
// （sysprocesses、kill）、本地事务（事务挂起时命令须带上它）、存储过程的建立与删除、目录视图 sysdatabases / sys.databases / sysfiles /
// sys.database_files / sysobjects。其余 SQL 以 @名称 参数交给 SQLite 执行；整数列按 SQL Server 的 int 返回 Int32。
// 以源码编入 005 与 006（源码中的类型优先于 System.Data 中的同名类型）。
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Stubs;

namespace System.Data.SqlClient
{
    /// <summary>
    /// 与“服务器”（数据文件夹）的一个会话
    /// </summary>
    class SqlConnection : IDisposable
    {
        /// <summary>
        /// 本进程中打开着的会话，即 sysprocesses
        /// </summary>
        internal static readonly List<SqlConnection> Sessions = new List<SqlConnection>();
        private static int _NextSpid = 51;

        internal SqliteConnection Sqlite;
        internal int Spid;
        private string _Database;

        /// <summary>
        /// 替身像 SQL Server 的安装程序那样在注册表登记默认实例（006 以此判断本机装有 SQL Server）
        /// </summary>
        static SqlConnection()
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\MSSQLServer\CurrentVersion"))
            {
                key.SetValue("CurrentVersion", SqliteConnection.SQLiteVersion);
            }
        }

        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            b.ConnectionString = connectionString;
            object name;
            _Database = b.TryGetValue("Database", out name) || b.TryGetValue("Initial Catalog", out name) ? name.ToString().Trim() : "master";
        }

        public string ConnectionString { get; private set; }

        public string Database { get { return _Database; } }

        /// <summary>
        /// 服务器版本：SQLite 的版本号
        /// </summary>
        public string ServerVersion { get { return Sqlite.ServerVersion; } }

        public ConnectionState State { get { return Sqlite == null ? ConnectionState.Closed : ConnectionState.Open; } }

        public void Open()
        {
            OpenFile(_Database);
            lock (Sessions)
            {
                Spid = _NextSpid++;
                Sessions.Add(this);
            }
        }

        public void ChangeDatabase(string database)
        {
            if (Sqlite == null) throw new InvalidOperationException("连接未打开。");
            Sqlite.Close();
            Sqlite = null;
            OpenFile(database);
            _Database = database;
        }

        private void OpenFile(string database)
        {
            string file = FileOf(database);
            bool isMaster = string.Equals(database, "master", StringComparison.OrdinalIgnoreCase);
            // A missing database fails here with InvalidOperationException, where SqlClient's Open
            // raises SqlException; only master is created on first use.
            if (!isMaster && !File.Exists(file))
            {
                throw new InvalidOperationException(string.Format("无法打开登录所请求的数据库“{0}”。", database));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            Sqlite = new SqliteConnection("Data Source=" + file);
            Sqlite.Open();
            if (isMaster)
            {
                Catalog.Run(Sqlite, "CREATE TABLE IF NOT EXISTS sysobjects (id INTEGER PRIMARY KEY, name TEXT COLLATE NOCASE, type TEXT COLLATE NOCASE, text TEXT)", null);
            }
        }

        /// <summary>
        /// 某个数据库的 SQLite 文件
        /// </summary>
        internal static string FileOf(string database)
        {
            return DatabaseFiles.GetDatabaseFile("Database=" + database);
        }

        /// <summary>
        /// 未提交也未回滚的本地事务
        /// </summary>
        internal SqlTransaction Pending;

        public SqlTransaction BeginTransaction()
        {
            return Pending = new SqlTransaction(this, Sqlite.BeginTransaction());
        }

        public void Close()
        {
            lock (Sessions)
            {
                Sessions.Remove(this);
            }
            Pending = null;
            if (Sqlite != null)
            {
                Sqlite.Close();
                Sqlite = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }

    class SqlTransaction : IDisposable
    {
        private readonly SqlConnection _Connection;
        private readonly SqliteTransaction _Transaction;
        private readonly SqliteConnection _Sqlite;

        internal SqlTransaction(SqlConnection connection, SqliteTransaction transaction)
        {
            _Connection = connection;
            _Transaction = transaction;
            _Sqlite = connection.Sqlite;
        }

        /// <summary>
        /// 事务开始后若已换了数据库，原库的文件已关闭，其中未提交的修改已随之撤销。
        /// </summary>
        private bool IsAlive { get { return _Connection.Sqlite == _Sqlite && _Sqlite != null; } }

        /// <summary>
        /// 提交或回滚之后为 null
        /// </summary>
        public SqlConnection Connection { get { return _Connection.Pending == this ? _Connection : null; } }

        public void Commit()
        {
            // If the connection changed database after BeginTransaction, commit does nothing here
            // and the earlier changes are gone, whereas a SQL Server transaction spans USE on the
            // same connection.
            if (IsAlive) _Transaction.Commit();
            _Connection.Pending = null;
        }

        public void Rollback()
        {
            if (IsAlive) _Transaction.Rollback();
            _Connection.Pending = null;
        }

        /// <summary>
        /// Empty, unlike SqlTransaction.Dispose, which rolls back an unfinished transaction; here
        /// Pending stays set, so later commands without this transaction are refused in
        /// SqlCommand.Execute.
        /// </summary>
        public void Dispose()
        {
        }
    }

    class SqlParameter
    {
        public SqlParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    class SqlParameterCollection : List<SqlParameter>
    {
        public SqlParameter AddWithValue(string name, object value)
        {
            SqlParameter p = new SqlParameter(name, value);
            Add(p);
            return p;
        }

        public SqlParameter Add(string name, SqlDbType type)
        {
            // The SqlDbType is ignored; the parameter starts with a null value, which
            // Catalog.Query binds as DBNull.
            return AddWithValue(name, null);
        }

        /// <summary>
        /// 参数值，名称不分大小写
        /// </summary>
        internal object Get(string name)
        {
            SqlParameter p = Find(x => string.Equals(x.ParameterName.TrimStart('@'), name.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
            // A missing parameter throws ArgumentException here; SQL Server reports a SqlException
            // asking to declare the variable.
            if (p == null) throw new ArgumentException("未提供参数 " + name);
            return p.Value;
        }
    }

    class SqlCommand : IDisposable
    {
        public SqlCommand()
        {
            Parameters = new SqlParameterCollection();
        }

        public SqlCommand(string commandText, SqlConnection connection) : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public SqlConnection Connection { get; set; }
        public SqlTransaction Transaction { get; set; }
        /// <summary>
        /// Kept but never read, so no command times out; SqlCommand enforces it, with 30 seconds by
        /// default.
        /// </summary>
        public int CommandTimeout { get; set; }
        public SqlParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            DataTable dt = Execute();
            // Returns the row count of the result, not rows affected: an UPDATE of 5 rows gives 0
            // and a SELECT of 3 rows gives 3, where SqlCommand gives 5 and -1.
            return dt == null ? 0 : dt.Rows.Count;
        }

        public object ExecuteScalar()
        {
            DataTable dt = Execute();
            return dt == null || dt.Rows.Count == 0 || dt.Columns.Count == 0 ? null : dt.Rows[0][0];
        }

        public DbDataReader ExecuteReader()
        {
            // The whole result is read first and handed back as a DataTableReader rather than a
            // streaming SqlDataReader.
            return (Execute() ?? new DataTable()).CreateDataReader();
        }

        internal DataTable Execute()
        {
            // A session closed by KILL ends up here with InvalidOperationException, where
            // SqlClient reports a SqlException.
            if (Connection == null || Connection.Sqlite == null)
            {
                throw new InvalidOperationException("连接未打开或会话已被终止。");
            }
            if (Connection.Pending != null && Transaction != Connection.Pending)
            {
                throw new InvalidOperationException("连接处于挂起的本地事务中时，命令须指定该事务。");
            }
            return new Server(Connection, Parameters).Execute(CommandText.Trim());
        }

        public void Dispose()
        {
        }
    }

    class SqlDataAdapter
    {
        public SqlCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet)
        {
            return Fill(dataSet, "Table");
        }

        /// <summary>
        /// 连接未打开时，如 SQL Server 的适配器那样临时打开，填完再关上
        /// </summary>
        public int Fill(DataSet dataSet, string srcTable)
        {
            SqlConnection conn = SelectCommand.Connection;
            bool opened = conn.State == ConnectionState.Closed;
            if (opened) conn.Open();
            try
            {
                DataTable dt = SelectCommand.Execute() ?? new DataTable();
                dt.TableName = srcTable;
                // Always adds a new table, so filling a DataSet that already holds srcTable throws
                // DuplicateNameException; SqlDataAdapter would fill the existing table.
                dataSet.Tables.Add(dt);
                return dt.Rows.Count;
            }
            finally
            {
                if (opened) conn.Close();
            }
        }
    }

    /// <summary>
    /// 一条语句的执行：服务器级语句在这里做，其余交给当前库的 SQLite。
    /// </summary>
    class Server
    {
        private const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private readonly SqlConnection _Conn;
        private readonly SqlParameterCollection _Params;

        internal Server(SqlConnection conn, SqlParameterCollection parameters)
        {
            _Conn = conn;
            _Params = parameters;
        }

        /// <summary>
        /// 取 @参数 或 '文字' 的值
        /// </summary>
        private string Value(string token)
        {
            token = token.Trim();
            if (token.StartsWith("@")) return Convert.ToString(_Params.Get(token));
            return token.Trim('[', ']').Trim('\'').Replace("''", "'");
        }

        internal DataTable Execute(string sql)
        {
            Match m;
            if ((m = Regex.Match(sql, @"^use\s+\[?(\w+)\]?\s*;?\s*(.*)$", Opt)).Success)
            {
                _Conn.ChangeDatabase(m.Groups[1].Value);
                return m.Groups[2].Value.Length == 0 ? null : Execute(m.Groups[2].Value.Trim());
            }
            if ((m = Regex.Match(sql, @"^if\s+exists\s*\((.*)\)\s*((?:drop|exec)\b.*)$", Opt)).Success)
            {
                DataTable found = Execute(m.Groups[1].Value.Trim());
                return found != null && found.Rows.Count > 0 ? Execute(m.Groups[2].Value.Trim()) : null;
            }
            if ((m = Regex.Match(sql, @"^create\s+database\s+(\[(?:[^\]]|\]\])+\]|\S+)\s*$", Opt)).Success)
            {
                string name = m.Groups[1].Value.Trim('[', ']').Replace("]]", "]");
                string file = SqlConnection.FileOf(name);
                if (File.Exists(file)) throw new InvalidOperationException(string.Format("数据库“{0}”已存在。", name));
                SqliteConnection.CreateFile(file);
                return null;
            }
            if ((m = Regex.Match(sql, @"^(?:exec\s+)?sp_attach_db\s+(\S+)\s*,\s*(\S+)", Opt)).Success)
            {
                string file = SqlConnection.FileOf(Value(m.Groups[1].Value.TrimEnd(',')));
                if (File.Exists(file)) throw new InvalidOperationException("数据库已存在，不能附加。");
                CheckDatabaseFile(Value(m.Groups[2].Value));
                File.Copy(Value(m.Groups[2].Value), file);
                return null;
            }
            if ((m = Regex.Match(sql, @"^restore\s+filelistonly\s+from\s+disk\s*=\s*(\S+)\s*$", Opt)).Success)
            {
                return FileList(Value(m.Groups[1].Value));
            }
            if ((m = Regex.Match(sql, @"^restore\s+database\s+(\S+)\s+from\s+disk\s*=\s*(@\w+|'(?:[^']|'')*')\s*(?:with\s+(.*))?$", Opt)).Success)
            {
                RestoreDatabase(Value(m.Groups[1].Value), Value(m.Groups[2].Value), m.Groups[3].Value);
                return null;
            }
            if ((m = Regex.Match(sql, @"^create\s+procedure\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?(.*)$", Opt)).Success)
            {
                if (Execute("select id from sysobjects where name = '" + m.Groups[1].Value + "'").Rows.Count > 0)
                {
                    throw new InvalidOperationException("数据库中已存在名为“" + m.Groups[1].Value + "”的对象。");
                }
                Catalog.Run(_Conn.Sqlite, "INSERT INTO sysobjects (name, type, text) VALUES (@name, 'P', @text)", new object[] { m.Groups[1].Value, sql });
                return null;
            }
            if ((m = Regex.Match(sql, @"^drop\s+procedure\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?\s*$", Opt)).Success)
            {
                // Dropping a procedure that does not exist succeeds quietly; SQL Server raises an
                // error that the procedure cannot be dropped.
                Catalog.Run(_Conn.Sqlite, "DELETE FROM sysobjects WHERE name = @name AND type = 'P'", new object[] { m.Groups[1].Value });
                return null;
            }
            if ((m = Regex.Match(sql, @"^exec(?:ute)?\s*\(\s*'kill\s+(\d+)'\s*\)$|^kill\s+(\d+)$", Opt)).Success)
            {
                Kill(int.Parse(m.Groups[1].Value + m.Groups[2].Value));
                return null;
            }
            if ((m = Regex.Match(sql, @"^exec(?:ute)?\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?\s*(.*)$", Opt)).Success)
            {
                ExecProcedure(m.Groups[1].Value, m.Groups[2].Value);
                return null;
            }
            return Catalog.Query(_Conn, sql, _Params);
        }

        /// <summary>
        /// 备份文件必须是 SQLite 数据库文件
        /// </summary>
        private static void CheckDatabaseFile(string file)
        {
            byte[] head = new byte[16];
            using (FileStream fs = File.OpenRead(file))
            {
                fs.Read(head, 0, 16);
            }
            if (Encoding.ASCII.GetString(head) != "SQLite format 3\0")
            {
                throw new InvalidOperationException("“" + file + "”不是有效的数据库备份。");
            }
        }

        /// <summary>
        /// 备份中的文件：数据文件与日志文件，逻辑名取备份文件名
        /// </summary>
        private static DataTable FileList(string backupFile)
        {
            CheckDatabaseFile(backupFile);
            string logical = Path.GetFileNameWithoutExtension(backupFile.Replace('\\', '/'));
            DataTable dt = new DataTable();
            dt.Columns.Add("LogicalName");
            dt.Columns.Add("PhysicalName");
            dt.Columns.Add("Type");
            dt.Columns.Add("Size", typeof(long));
            dt.Rows.Add(logical, backupFile, "D", new FileInfo(backupFile).Length);
            dt.Rows.Add(logical + "_log", backupFile + "-journal", "L", 0L);
            return dt;
        }

        /// <summary>
        /// RESTORE DATABASE：备份复制到数据文件上（WITH MOVE 指定时复制到其目标）
        /// </summary>
        private void RestoreDatabase(string database, string backupFile, string options)
        {
            DataTable files = FileList(backupFile);
            string target = SqlConnection.FileOf(database);
            foreach (Match move in Regex.Matches(options, @"move\s+(@\w+|'(?:[^']|'')*')\s+to\s+(@\w+|'(?:[^']|'')*')", Opt))
            {
                DataRow[] rows = files.Select("LogicalName = '" + Value(move.Groups[1].Value).Replace("'", "''") + "'");
                if (rows.Length == 0) throw new InvalidOperationException("逻辑文件“" + Value(move.Groups[1].Value) + "”不在备份中。");
                if ((string)rows[0]["Type"] == "D") target = Value(move.Groups[2].Value);
            }
            if (File.Exists(target) && !Regex.IsMatch(options, @"\breplace\b", Opt))
            {
                throw new InvalidOperationException("数据库“" + database + "”已存在；要覆盖请使用 WITH REPLACE。");
            }
            lock (SqlConnection.Sessions)
            {
                foreach (SqlConnection s in SqlConnection.Sessions)
                {
                    if (s != _Conn && string.Equals(s.Database, database, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidOperationException("数据库正在使用，无法获得对数据库的排他访问权。");
                    }
                }
            }
            File.Copy(backupFile, target, true);
            File.Delete(target + "-journal");
        }

        /// <summary>
        /// 终止一个会话：关闭它的数据库文件，之后它的命令都会失败
        /// </summary>
        private void Kill(int spid)
        {
            if (spid == _Conn.Spid) throw new InvalidOperationException("不能用 KILL 终止自己的进程。");
            SqlConnection target;
            lock (SqlConnection.Sessions)
            {
                target = SqlConnection.Sessions.Find(s => s.Spid == spid);
            }
            if (target == null) throw new InvalidOperationException("进程 ID " + spid + " 不是活动的进程 ID。");
            target.Close();
        }

        /// <summary>
        /// 执行 master 中建立的存储过程。替身不解释 T-SQL 过程体，只认得 005/006 建立的那一种：
        /// 遍历 sysprocesses 逐个 kill 某库的会话（参数为库名）。
        /// </summary>
        private void ExecProcedure(string name, string args)
        {
            DataTable proc = Execute("select text from sysobjects where type = 'P' and name = '" + name.Replace("'", "''") + "'");
            if (proc.Rows.Count == 0) throw new InvalidOperationException("找不到存储过程“" + name + "”。");
            string text = proc.Rows[0][0].ToString();
            if (!Regex.IsMatch(text, @"sysprocesses", Opt) || !Regex.IsMatch(text, @"'kill\s*'", Opt))
            {
                throw new NotSupportedException("SQL Server 替身不能执行存储过程“" + name + "”。");
            }
            string database = Value(args);
            List<SqlConnection> victims;
            lock (SqlConnection.Sessions)
            {
                victims = SqlConnection.Sessions.FindAll(s => s != _Conn && string.Equals(s.Database, database, StringComparison.OrdinalIgnoreCase));
            }
            foreach (SqlConnection s in victims)
            {
                Kill(s.Spid);
            }
        }
    }

    /// <summary>
    /// 目录视图与一般查询：目录视图在执行前做成当前 SQLite 连接上的临时表
    /// </summary>
    static class Catalog
    {
        private const RegexOptions Opt = RegexOptions.IgnoreCase;

        internal static DataTable Query(SqlConnection conn, string sql, SqlParameterCollection parameters)
        {
            sql = Regex.Replace(sql, @"\bN'", "'");
            sql = Regex.Replace(sql, @"\bid\s*=\s*object_id\s*\(\s*'(?:\[?dbo\]?\.)?\[?(\w+)\]?'\s*\)", "name = '$1'", Opt);
            sql = Regex.Replace(sql, @"OBJECTPROPERTY\s*\(\s*id\s*,\s*'IsProcedure'\s*\)\s*=\s*1", "type = 'P'", Opt);
            sql = Regex.Replace(sql, @"\bdb_id\s*\(\s*(@\w+|'[^']*')\s*\)", "(SELECT dbid FROM sysdatabases WHERE name = $1)", Opt);
            sql = Regex.Replace(sql, @"\[?\b(dbo|sys)\]?\.\[?(\w+)\]?", m => m.Groups[1].Value.ToLower() == "sys" ? "sys_" + m.Groups[2].Value : m.Groups[2].Value, Opt);
            Fill(conn);
            using (SqliteCommand cmd = new SqliteCommand(sql, conn.Sqlite))
            {
                foreach (Match m in Regex.Matches(sql, @"@\w+"))
                {
                    if (!cmd.Parameters.Contains(m.Value))
                    {
                        // A null value is bound as DBNull; SqlClient instead fails a parameter
                        // whose Value is null as not supplied.
                        cmd.Parameters.AddWithValue(m.Value, parameters.Get(m.Value) ?? DBNull.Value);
                    }
                }
                DataTable dt = new DataTable();
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                }
                return ToSqlServerTypes(dt);
            }
        }

        /// <summary>
        /// 整数列按 SQL Server 的 int 返回（SQLite 的整数都是 Int64）
        /// </summary>
        private static DataTable ToSqlServerTypes(DataTable dt)
        {
            DataTable result = dt.Clone();
            foreach (DataColumn c in result.Columns)
            {
                // Every Int64 column becomes Int32, so columns that SQL Server would return as
                // bigint also come back as int.
                if (c.DataType == typeof(long)) c.DataType = typeof(int);
            }
            foreach (DataRow r in dt.Rows)
            {
                result.ImportRow(r);
            }
            return result;
        }

        /// <summary>
        /// 数据库列表（dbid 按名称排序编号，master 为 1）、会话、当前库的文件
        /// </summary>
        private static void Fill(SqlConnection conn)
        {
            SqliteConnection db = conn.Sqlite;
            Run(db, "CREATE TEMP TABLE IF NOT EXISTS sysdatabases (name TEXT COLLATE NOCASE, dbid INTEGER, filename TEXT)", null);
            Run(db, "CREATE TEMP VIEW IF NOT EXISTS sys_databases AS SELECT name, dbid AS database_id, filename AS physical_name FROM sysdatabases", null);
            // Only spid and dbid columns exist, and only sessions of this process are listed; SQL
            // Server's sysprocesses has many more columns.
            Run(db, "CREATE TEMP TABLE IF NOT EXISTS sysprocesses (spid INTEGER, dbid INTEGER)", null);
            Run(db, "CREATE TEMP TABLE IF NOT EXISTS sysfiles (groupid INTEGER, name TEXT, filename TEXT)", null);
            Run(db, "CREATE TEMP VIEW IF NOT EXISTS sys_database_files AS SELECT 1 - groupid AS type, CASE groupid WHEN 1 THEN 'ROWS' ELSE 'LOG' END AS type_desc, name, filename AS physical_name FROM sysfiles", null);
            Run(db, "DELETE FROM temp.sysdatabases; DELETE FROM temp.sysprocesses; DELETE FROM temp.sysfiles", null);

            List<string> names = new List<string>();
            string folder = DatabaseFiles.GetDataFolder();
            if (Directory.Exists(folder))
            {
                foreach (string f in Directory.GetFiles(folder, "*.db"))
                {
                    string name = Path.GetFileNameWithoutExtension(f);
                    if (!string.Equals(name, "master", StringComparison.OrdinalIgnoreCase)) names.Add(name);
                }
            }
            // Only master and the .db files are listed, numbered by name order: with a.db and
            // c.db, a is 2 and c is 3, and adding b.db moves c to 4; SQL Server also lists tempdb,
            // model and msdb and keeps each database's id fixed.
            names.Sort(StringComparer.OrdinalIgnoreCase);
            names.Insert(0, "master");
            for (int i = 0; i < names.Count; i++)
            {
                Run(db, "INSERT INTO temp.sysdatabases VALUES (@name, @dbid, @file)", new object[] { names[i], i + 1, SqlConnection.FileOf(names[i]) });
            }
            lock (SqlConnection.Sessions)
            {
                foreach (SqlConnection s in SqlConnection.Sessions)
                {
                    int dbid = names.FindIndex(n => string.Equals(n, s.Database, StringComparison.OrdinalIgnoreCase)) + 1;
                    Run(db, "INSERT INTO temp.sysprocesses VALUES (@spid, @dbid)", new object[] { s.Spid, dbid });
                }
            }
            string file = SqlConnection.FileOf(conn.Database);
            Run(db, "INSERT INTO temp.sysfiles VALUES (1, @name, @file)", new object[] { conn.Database, file });
            Run(db, "INSERT INTO temp.sysfiles VALUES (0, @name, @file)", new object[] { conn.Database + "_log", file + "-journal" });
        }

        /// <summary>
        /// 执行一条 SQLite 语句，参数按出现的顺序取 values
        /// </summary>
        internal static void Run(SqliteConnection db, string sql, object[] values)
        {
            using (SqliteCommand cmd = new SqliteCommand(sql, db))
            {
                int i = 0;
                foreach (Match m in Regex.Matches(sql, @"@\w+"))
                {
                    if (!cmd.Parameters.Contains(m.Value)) cmd.Parameters.AddWithValue(m.Value, values[i++]);
                }
                cmd.ExecuteNonQuery();
            }
        }
    }
}
