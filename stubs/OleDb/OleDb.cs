// 替身（stubs/OleDb）：System.Data.OleDb 的替代品。这里没有 SQL Server，也没有 OLE DB 提供程序，
// Mono 的 System.Data.OleDb 只抛 NotImplementedException。本文件以同名类（连接、命令、按位置绑定的参数、
// 数据适配器、数据读取器、事务、OleDbException、Excel 的架构表）把代码交给 SQLite（Mono.Data.Sqlite）：
// SQL Server 的连接字符串按 DatabaseFiles 对到一个 SQLite 文件，T-SQL 由 TSql 改写，结果按 SQL Server 的类型给出；
// Excel 连接字符串（Jet/ACE，Extended properties='Excel 8.0;…'）由 ExcelWorkbook 以 NPOI 读入内存中的 SQLite 库。
// 只有代码调用到的成员。以源码编入 001、002、004（各程序集用自己的一份，CS0436 已在 Directory.Build.props 中关闭）。
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;
using Stubs;

namespace System.Data.OleDb
{
    #region 类型与常量

    /// <summary>
    /// OLE DB 的数据类型（取值同 OLE DB 的 DBTYPE）
    /// </summary>
    public enum OleDbType
    {
        Empty = 0, SmallInt = 2, Integer = 3, Single = 4, Double = 5, Currency = 6, Date = 7, BSTR = 8,
        IDispatch = 9, Error = 10, Boolean = 11, Variant = 12, IUnknown = 13, Decimal = 14, TinyInt = 16,
        UnsignedTinyInt = 17, UnsignedSmallInt = 18, UnsignedInt = 19, BigInt = 20, UnsignedBigInt = 21,
        Filetime = 64, Guid = 72, Binary = 128, Char = 129, WChar = 130, Numeric = 131, DBDate = 133,
        DBTime = 134, DBTimeStamp = 135, PropVariant = 138, VarNumeric = 139, VarChar = 200,
        LongVarChar = 201, VarWChar = 202, LongVarWChar = 203, VarBinary = 204, LongVarBinary = 205
    }

    /// <summary>
    /// GetOleDbSchemaTable 可取的架构：表、列
    /// </summary>
    public sealed class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
    }

    /// <summary>
    /// 数据库返回的错误（SQLite 的错误以此抛出，代码按 OleDbException 回滚事务）
    /// </summary>
    [Serializable]
    public sealed class OleDbException : DbException
    {
        internal OleDbException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    #endregion

    #region 连接

    /// <summary>
    /// 数据库连接：SQL Server 的库为 SQLite 文件，Excel 工作簿读入内存中的 SQLite 库
    /// </summary>
    public sealed class OleDbConnection : DbConnection, ICloneable
    {
        private string connectionString = "";
        private SqliteConnection inner;
        private string file;

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            this.connectionString = connectionString ?? "";
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value ?? ""; }
        }

        public override string Database
        {
            get { return file == null ? "" : Path.GetFileNameWithoutExtension(file); }
        }

        public override string DataSource
        {
            // Here DataSource is the resolved file, so it stays empty until Open and stays empty
            // for workbooks. System.Data.OleDb returns the connection string's Data Source even
            // while the connection is closed.
            get { return file ?? ""; }
        }

        public override string ServerVersion
        {
            // A closed connection gives an empty string here, whereas System.Data.OleDb throws
            // InvalidOperationException.
            get { return inner == null ? "" : inner.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return inner == null ? ConnectionState.Closed : ConnectionState.Open; }
        }

        internal SqliteConnection Inner
        {
            get
            {
                if (inner == null) throw new InvalidOperationException("连接未打开。");
                return inner;
            }
        }

        internal TSql.Schema Schema
        {
            get { return TSql.Schema.Get(Inner, file); }
        }

        internal OleDbTransaction ActiveTransaction;

        public override void Open()
        {
            if (inner != null) throw new InvalidOperationException("连接已打开。");
            TSql.RegisterFunctions();
            try
            {
                DbConnectionStringBuilder b = new DbConnectionStringBuilder();
                b.ConnectionString = connectionString;
                string workbook = ExcelWorkbook.GetWorkbook(b);
                if (workbook != null)
                {
                    file = null;
                    inner = new SqliteConnection("Data Source=:memory:");
                    inner.Open();
                    ExcelWorkbook.Load(workbook, b, inner);
                }
                else
                {
                    // A database that does not exist yet is created as an empty SQLite file,
                    // because the folder is created and opening the file succeeds. SQL Server
                    // rejects a connection to a missing database.
                    file = DatabaseFiles.GetDatabaseFile(connectionString);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    // Journal Mode=Wal：Mono 的 Open 默认执行 journal_mode=Delete，库中另有事务时会因锁失败
                    inner = new SqliteConnection("Data Source=" + file + ";Journal Mode=Wal");
                    inner.Open();
                    // 等待别的连接放开锁（最多 30 秒）；WAL 使读不被写挡住
                    using (SqliteCommand c = new SqliteCommand("PRAGMA busy_timeout = 30000; PRAGMA journal_mode = WAL", inner))
                    {
                        c.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex) when (!(ex is OleDbException))
            {
                Close();
                throw new OleDbException(ex.Message, ex);
            }
        }

        public override void Close()
        {
            if (inner != null)
            {
                inner.Dispose();
                inner = null;
            }
            ActiveTransaction = null;
        }

        public override void ChangeDatabase(string value)
        {
            // Always throws in this stub, whereas System.Data.OleDb switches the database of an
            // open connection.
            throw new NotSupportedException();
        }

        public new OleDbTransaction BeginTransaction()
        {
            return BeginTransaction(IsolationLevel.Unspecified);
        }

        public new OleDbTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            // isolationLevel is never passed to SQLite; it is only kept for the transaction's
            // IsolationLevel property. System.Data.OleDb asks the provider for that level.
            return new OleDbTransaction(this, Inner.BeginTransaction(), isolationLevel);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return BeginTransaction(isolationLevel);
        }

        public new OleDbCommand CreateCommand()
        {
            return new OleDbCommand(null, this);
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        /// <summary>
        /// 表（TABLE_NAME、TABLE_TYPE…）或列（COLUMN_NAME、DATA_TYPE、ORDINAL_POSITION…）的架构；
        /// restrictions 依次为目录、架构、表名、表类型/列名，null 为不限
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            object[] r = restrictions ?? new object[0];
            Func<int, string, bool> match = (i, v) => i >= r.Length || r[i] == null || r[i] is DBNull || string.Equals(r[i].ToString(), v, StringComparison.OrdinalIgnoreCase);
            List<string[]> tables = new List<string[]>();
            using (SqliteCommand c = new SqliteCommand("select name, type from sqlite_master where type in ('table','view') and name not like 'sqlite%' order by rowid", Inner))
            using (SqliteDataReader dr = c.ExecuteReader())
            {
                while (dr.Read()) tables.Add(new string[] { dr.GetString(0), dr.GetString(1) == "view" ? "VIEW" : "TABLE" });
            }
            DataTable dt = new DataTable(schema == OleDbSchemaGuid.Tables ? "Tables" : "Columns");
            dt.Columns.Add("TABLE_CATALOG", typeof(string));
            dt.Columns.Add("TABLE_SCHEMA", typeof(string));
            dt.Columns.Add("TABLE_NAME", typeof(string));
            if (schema == OleDbSchemaGuid.Tables)
            {
                dt.Columns.Add("TABLE_TYPE", typeof(string));
                dt.Columns.Add("DESCRIPTION", typeof(string));
                foreach (string[] t in tables)
                {
                    // Restrictions 0 and 1 (catalog and schema) are never checked in this stub.
                    // System.Data.OleDb filters on them as well.
                    if (match(2, t[0]) && match(3, t[1])) dt.Rows.Add(null, null, t[0], t[1], null);
                }
                return dt;
            }
            if (schema != OleDbSchemaGuid.Columns) throw new NotSupportedException("只提供 Tables 与 Columns 架构。");
            dt.Columns.Add("COLUMN_NAME", typeof(string));
            dt.Columns.Add("ORDINAL_POSITION", typeof(long));
            dt.Columns.Add("COLUMN_HASDEFAULT", typeof(bool));
            dt.Columns.Add("COLUMN_DEFAULT", typeof(string));
            dt.Columns.Add("IS_NULLABLE", typeof(bool));
            dt.Columns.Add("DATA_TYPE", typeof(int));
            dt.Columns.Add("CHARACTER_MAXIMUM_LENGTH", typeof(long));
            // Only the columns added above are filled. The OLE DB Columns rowset has more, such as
            // NUMERIC_PRECISION, NUMERIC_SCALE and DATETIME_PRECISION.
            foreach (string[] t in tables)
            {
                if (!match(2, t[0])) continue;
                using (SqliteCommand c = new SqliteCommand("PRAGMA table_info(\"" + t[0].Replace("\"", "\"\"") + "\")", Inner))
                using (SqliteDataReader dr = c.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        string name = dr.GetString(1);
                        if (!match(3, name)) continue;
                        string decl = dr.IsDBNull(2) ? "" : dr.GetString(2);
                        object len = DBNull.Value;
                        int p = decl.IndexOf('(');
                        if (TSql.ClrType(decl) == typeof(string) && p > 0)
                        {
                            long n;
                            if (long.TryParse(decl.Substring(p + 1).TrimEnd(')').Split(',')[0], out n)) len = n;
                        }
                        object def = dr.IsDBNull(4) ? null : dr.GetValue(4);
                        dt.Rows.Add(null, null, t[0], name, Convert.ToInt64(dr.GetValue(0)) + 1, def != null, def == null ? null : def.ToString(),
                            Convert.ToInt64(dr.GetValue(3)) == 0, DataType(decl), len);
                    }
                }
            }
            return dt;
        }

        /// <summary>声明类型对应的 OLE DB 类型号</summary>
        private static int DataType(string decl)
        {
            Type t = TSql.ClrType(decl);
            if (t == typeof(int)) return (int)OleDbType.Integer;
            if (t == typeof(long)) return (int)OleDbType.BigInt;
            if (t == typeof(short)) return (int)OleDbType.SmallInt;
            if (t == typeof(byte)) return (int)OleDbType.UnsignedTinyInt;
            if (t == typeof(bool)) return (int)OleDbType.Boolean;
            if (t == typeof(decimal)) return decl.ToLowerInvariant().Contains("money") ? (int)OleDbType.Currency : (int)OleDbType.Numeric;
            if (t == typeof(double)) return (int)OleDbType.Double;
            if (t == typeof(float)) return (int)OleDbType.Single;
            if (t == typeof(DateTime)) return (int)OleDbType.Date;
            if (t == typeof(byte[])) return (int)OleDbType.Binary;
            if (t == typeof(Guid)) return (int)OleDbType.Guid;
            return (int)OleDbType.WChar;
        }

        object ICloneable.Clone()
        {
            return new OleDbConnection(connectionString);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// 事务（SQLite 的 BEGIN IMMEDIATE … COMMIT/ROLLBACK）
    /// </summary>
    public sealed class OleDbTransaction : DbTransaction
    {
        private OleDbConnection connection;
        private SqliteTransaction inner;
        private IsolationLevel isolationLevel;

        internal OleDbTransaction(OleDbConnection connection, SqliteTransaction inner, IsolationLevel isolationLevel)
        {
            this.connection = connection;
            this.inner = inner;
            this.isolationLevel = isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : isolationLevel;
            connection.ActiveTransaction = this;
        }

        internal SqliteTransaction Inner
        {
            get { return inner; }
        }

        public new OleDbConnection Connection
        {
            get { return connection; }
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return isolationLevel; }
        }

        public override void Commit()
        {
            Finish(true);
        }

        public override void Rollback()
        {
            Finish(false);
        }

        private void Finish(bool commit)
        {
            if (inner == null) throw new InvalidOperationException("事务已提交或已回滚。");
            try
            {
                if (commit) inner.Commit(); else inner.Rollback();
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex.Message, ex);
            }
            finally
            {
                inner.Dispose();
                inner = null;
                if (connection.ActiveTransaction == this) connection.ActiveTransaction = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && inner != null && connection.State == ConnectionState.Open) Finish(false);
            base.Dispose(disposing);
        }
    }

    #endregion

    #region 命令与参数

    /// <summary>
    /// SQL 命令：文本经 TSql 改写后交 SQLite 执行
    /// </summary>
    public sealed class OleDbCommand : DbCommand, ICloneable
    {
        private string commandText = "";
        private int commandTimeout = 30;
        private CommandType commandType = CommandType.Text;
        private OleDbConnection connection;
        private OleDbTransaction transaction;
        private readonly OleDbParameterCollection parameters = new OleDbParameterCollection();

        public OleDbCommand()
        {
        }

        public OleDbCommand(string cmdText)
        {
            CommandText = cmdText;
        }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            this.connection = connection;
        }

        public OleDbCommand(string cmdText, OleDbConnection connection, OleDbTransaction transaction)
        {
            CommandText = cmdText;
            this.connection = connection;
            this.transaction = transaction;
        }

        public override string CommandText
        {
            get { return commandText; }
            set { commandText = value ?? ""; }
        }

        public override int CommandTimeout
        {
            get { return commandTimeout; }
            set { commandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return commandType; }
            set { commandType = value; }
        }

        public new OleDbConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { connection = (OleDbConnection)value; }
        }

        public new OleDbParameterCollection Parameters
        {
            get { return parameters; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return parameters; }
        }

        public new OleDbTransaction Transaction
        {
            get { return transaction; }
            set { transaction = value; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set { transaction = (OleDbTransaction)value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        /// <summary>
        /// Cancel does nothing in this stub, whereas System.Data.OleDb tries to stop a running
        /// command.
        /// </summary>
        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        public new OleDbParameter CreateParameter()
        {
            return new OleDbParameter();
        }

        protected override DbParameter CreateDbParameter()
        {
            return CreateParameter();
        }

        public override int ExecuteNonQuery()
        {
            using (SqliteCommand c = Build(null))
            {
                try
                {
                    return c.ExecuteNonQuery();
                }
                catch (SqliteException ex)
                {
                    throw new OleDbException(ex.Message, ex);
                }
            }
        }

        /// <summary>第一行第一列；无行时为 null</summary>
        public override object ExecuteScalar()
        {
            using (OleDbDataReader r = ExecuteReader())
            {
                return r.Read() ? r.GetValue(0) : null;
            }
        }

        public new OleDbDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            Dictionary<string, Type> hints = new Dictionary<string, Type>();
            using (SqliteCommand c = Build(hints))
            {
                try
                {
                    // Only CloseConnection, SingleRow and KeyInfo are honoured. SchemaOnly still
                    // runs the statement and reads every row here, whereas System.Data.OleDb
                    // returns just the column information.
                    return new OleDbDataReader(c, hints, (behavior & CommandBehavior.CloseConnection) != 0 ? connection : null,
                        (behavior & CommandBehavior.SingleRow) != 0, (behavior & CommandBehavior.KeyInfo) != 0);
                }
                catch (SqliteException ex)
                {
                    throw new OleDbException(ex.Message, ex);
                }
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        /// <summary>
        /// 改写 SQL 并绑定参数。OLE DB 按位置绑定：SQL 中的各参数名都在集合中时按名取值（同名可出现多次），
        /// 否则按出现的先后（不同名的个数与参数个数相同时同名共用一个）依次取集合中的参数。
        /// </summary>
        private SqliteCommand Build(Dictionary<string, Type> hints)
        {
            if (connection == null) throw new InvalidOperationException("命令未设置 Connection。");
            if (connection.State != ConnectionState.Open) throw new InvalidOperationException("连接未打开。");
            // Only text commands run here. System.Data.OleDb also runs stored procedures and
            // TableDirect commands.
            if (commandType != CommandType.Text) throw new NotSupportedException("只支持 CommandType.Text。");
            SqliteCommand c = new SqliteCommand(connection.Inner);
            List<OleDbParameter> bound = new List<OleDbParameter>();
            Func<List<string>, List<string>> bind = names =>
            {
                List<OleDbParameter> list = parameters.List;
                // Binding by name exists only in this stub; System.Data.OleDb ignores names and
                // binds strictly by position. Example: SQL that uses @b and then @a, with
                // parameters added as @a then @b, gives the first marker @b's value here. Strict
                // positional binding would give it @a's value.
                bool byName = names.Count > 0;
                foreach (string n in names) if (n == null || list.FindIndex(p => SameName(p.ParameterName, n)) < 0) byName = false;
                // 每个位置在“不同名参数”中的序号（? 各自算一个）
                List<string> distinct = new List<string>();
                int[] distinctIndex = new int[names.Count];
                for (int k = 0; k < names.Count; k++)
                {
                    string n = names[k];
                    int idx = n == null ? -1 : distinct.FindIndex(d => d != null && SameName(d, n));
                    if (idx < 0)
                    {
                        distinct.Add(n);
                        idx = distinct.Count - 1;
                    }
                    distinctIndex[k] = idx;
                }
                List<string> result = new List<string>();
                for (int k = 0; k < names.Count; k++)
                {
                    OleDbParameter p;
                    if (byName)
                    {
                        string n = names[k];
                        p = list.Find(x => SameName(x.ParameterName, n));
                    }
                    else
                    {
                        // When the number of distinct names equals the parameter count, repeated
                        // names share one value. Markers @x, @y, @x with two parameters take
                        // parameters 0, 1, 0; with three parameters they take 0, 1, 2, as plain
                        // positional binding would.
                        int i = distinct.Count == list.Count ? distinctIndex[k] : k;
                        if (i >= list.Count) throw new OleDbException("没有给一个或多个必需参数提供值：" + (names[k] ?? "?"), null);
                        p = list[i];
                    }
                    bound.Add(p);
                    result.Add("@p" + k);
                }
                return result;
            };
            try
            {
                c.CommandText = TSql.Translate(commandText, connection.Schema, bind, k => bound[k].IsText, hints);
            }
            catch (Exception ex) when (!(ex is OleDbException))
            {
                c.Dispose();
                throw new OleDbException(ex.Message, ex);
            }
            for (int k = 0; k < bound.Count; k++)
            {
                c.Parameters.Add(new SqliteParameter("@p" + k, bound[k].SqliteValue()));
            }
            // Here a command with no Transaction of its own joins the connection's open
            // transaction. System.Data.OleDb throws InvalidOperationException when a command on a
            // connection with a pending local transaction has none.
            OleDbTransaction tran = transaction ?? connection.ActiveTransaction;
            if (tran != null && tran.Inner != null) c.Transaction = tran.Inner;
            c.CommandTimeout = commandTimeout;
            return c;
        }

        internal static bool SameName(string a, string b)
        {
            return string.Equals((a ?? "").TrimStart('@'), (b ?? "").TrimStart('@'), StringComparison.OrdinalIgnoreCase);
        }

        object ICloneable.Clone()
        {
            OleDbCommand c = new OleDbCommand(commandText, connection, transaction);
            c.commandTimeout = commandTimeout;
            c.commandType = commandType;
            // Only name, type, size and value are copied, and the type becomes fixed even if the
            // original inferred it from its value. System.Data.OleDb clones every parameter
            // property, Direction and SourceColumn included.
            foreach (OleDbParameter p in parameters.List) c.parameters.Add(new OleDbParameter(p.ParameterName, p.OleDbType, p.Size) { Value = p.Value });
            return c;
        }
    }

    /// <summary>
    /// 命令参数：名称、OleDbType、长度与值
    /// </summary>
    public sealed class OleDbParameter : DbParameter
    {
        private OleDbType oleDbType = OleDbType.VarWChar;
        private bool typeSet;
        private string parameterName = "";
        private string sourceColumn = "";

        public OleDbParameter()
        {
        }

        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public OleDbParameter(string name, OleDbType dataType)
        {
            ParameterName = name;
            OleDbType = dataType;
        }

        public OleDbParameter(string name, OleDbType dataType, int size)
        {
            ParameterName = name;
            OleDbType = dataType;
            Size = size;
        }

        public OleDbParameter(string name, OleDbType dataType, int size, string srcColumn)
        {
            ParameterName = name;
            OleDbType = dataType;
            Size = size;
            SourceColumn = srcColumn;
        }

        /// <summary>未指定时按值的类型而定</summary>
        public OleDbType OleDbType
        {
            get { return typeSet ? oleDbType : TypeOfValue(Value); }
            set
            {
                oleDbType = value;
                typeSet = true;
            }
        }

        public override DbType DbType
        {
            get
            {
                switch (OleDbType)
                {
                    case OleDbType.Integer: return DbType.Int32;
                    case OleDbType.BigInt: return DbType.Int64;
                    case OleDbType.SmallInt: return DbType.Int16;
                    case OleDbType.TinyInt: case OleDbType.UnsignedTinyInt: return DbType.Byte;
                    case OleDbType.Boolean: return DbType.Boolean;
                    case OleDbType.Currency: return DbType.Currency;
                    case OleDbType.Decimal: case OleDbType.Numeric: case OleDbType.VarNumeric: return DbType.Decimal;
                    case OleDbType.Double: return DbType.Double;
                    case OleDbType.Single: return DbType.Single;
                    case OleDbType.Date: case OleDbType.DBDate: case OleDbType.DBTimeStamp: return DbType.DateTime;
                    case OleDbType.Binary: case OleDbType.VarBinary: case OleDbType.LongVarBinary: return DbType.Binary;
                    case OleDbType.Guid: return DbType.Guid;
                    case OleDbType.Char: case OleDbType.VarChar: case OleDbType.LongVarChar: return DbType.AnsiString;
                    default: return DbType.String;
                }
            }
            set
            {
                switch (value)
                {
                    case DbType.Int32: OleDbType = OleDbType.Integer; break;
                    case DbType.Int64: OleDbType = OleDbType.BigInt; break;
                    case DbType.Int16: OleDbType = OleDbType.SmallInt; break;
                    case DbType.Byte: OleDbType = OleDbType.UnsignedTinyInt; break;
                    case DbType.Boolean: OleDbType = OleDbType.Boolean; break;
                    case DbType.Currency: OleDbType = OleDbType.Currency; break;
                    case DbType.Decimal: OleDbType = OleDbType.Decimal; break;
                    case DbType.Double: OleDbType = OleDbType.Double; break;
                    case DbType.Single: OleDbType = OleDbType.Single; break;
                    // DbType.Date is stored as DBTimeStamp here, and DbType.Time falls through to
                    // VarWChar. System.Data.OleDb maps them to DBDate and DBTime.
                    case DbType.Date: case DbType.DateTime: case DbType.DateTime2: OleDbType = OleDbType.DBTimeStamp; break;
                    case DbType.Binary: OleDbType = OleDbType.VarBinary; break;
                    case DbType.Guid: OleDbType = OleDbType.Guid; break;
                    case DbType.AnsiString: OleDbType = OleDbType.VarChar; break;
                    default: OleDbType = OleDbType.VarWChar; break;
                }
            }
        }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        public override string ParameterName
        {
            get { return parameterName; }
            set { parameterName = value ?? ""; }
        }

        public override int Size { get; set; }

        public new byte Precision { get; set; }

        public new byte Scale { get; set; }

        public override string SourceColumn
        {
            get { return sourceColumn; }
            set { sourceColumn = value ?? ""; }
        }

        public override bool SourceColumnNullMapping { get; set; }

        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

        public override object Value { get; set; }

        public override void ResetDbType()
        {
            typeSet = false;
        }

        public override string ToString()
        {
            return ParameterName;
        }

        private static OleDbType TypeOfValue(object v)
        {
            if (v is int) return OleDbType.Integer;
            if (v is long) return OleDbType.BigInt;
            if (v is short) return OleDbType.SmallInt;
            if (v is byte) return OleDbType.UnsignedTinyInt;
            if (v is bool) return OleDbType.Boolean;
            if (v is decimal) return OleDbType.Decimal;
            if (v is double) return OleDbType.Double;
            if (v is float) return OleDbType.Single;
            if (v is DateTime) return OleDbType.DBTimeStamp;
            if (v is byte[]) return OleDbType.VarBinary;
            if (v is Guid) return OleDbType.Guid;
            return OleDbType.VarWChar;
        }

        /// <summary>值是否为字符串（决定 + 是否为字符串连接）</summary>
        internal bool IsText
        {
            get
            {
                switch (OleDbType)
                {
                    case OleDbType.Char: case OleDbType.VarChar: case OleDbType.LongVarChar: case OleDbType.WChar:
                    case OleDbType.VarWChar: case OleDbType.LongVarWChar: case OleDbType.BSTR:
                        return true;
                    default:
                        return false;
                }
            }
        }

        private static readonly System.Text.RegularExpressions.Regex DateText =
            new System.Text.RegularExpressions.Regex(@"^\s*\d{4}[-/]\d{1,2}[-/]\d{1,2}(\s+\d{1,2}:\d{1,2}(:\d{1,2}(\.\d+)?)?)?\s*$");

        /// <summary>按 OleDbType 换成 SQLite 中的存法：整数、浮点数、文字（日期为可比较先后的文字）或字节</summary>
        internal object SqliteValue()
        {
            object v = Value;
            if (v == null || v is DBNull) return DBNull.Value;
            CultureInfo inv = CultureInfo.InvariantCulture;
            switch (OleDbType)
            {
                case OleDbType.Integer: case OleDbType.SmallInt: case OleDbType.TinyInt: case OleDbType.UnsignedTinyInt:
                case OleDbType.UnsignedSmallInt: case OleDbType.UnsignedInt: case OleDbType.BigInt: case OleDbType.UnsignedBigInt:
                    return Convert.ToInt64(v, CultureInfo.CurrentCulture);
                case OleDbType.Boolean:
                    return v is string ? (bool.Parse((string)v) ? 1L : 0L) : (Convert.ToBoolean(v, inv) ? 1L : 0L);
                case OleDbType.Currency: case OleDbType.Decimal: case OleDbType.Numeric: case OleDbType.VarNumeric:
                case OleDbType.Double: case OleDbType.Single:
                    return Convert.ToDouble(v, CultureInfo.CurrentCulture);
                case OleDbType.Date: case OleDbType.DBDate: case OleDbType.DBTimeStamp: case OleDbType.DBTime: case OleDbType.Filetime:
                    return TSql.FormatDate(v is DateTime ? (DateTime)v : Convert.ToDateTime(v, CultureInfo.CurrentCulture));
                case OleDbType.Binary: case OleDbType.VarBinary: case OleDbType.LongVarBinary:
                    return v;
                case OleDbType.Guid:
                    return v.ToString();
                default:
                    // 未指定类型、以文字给出的日期（如 Add("@StartDate", tbx.Text) 的 2024-1-5）与 SQL Server 一样按日期比较：
                    // 换成库中日期的写法
                    if (!typeSet && v is string && DateText.IsMatch((string)v)) return TSql.FormatDate(DateTime.Parse((string)v, CultureInfo.InvariantCulture));
                    return v is DateTime ? TSql.FormatDate((DateTime)v) : Convert.ToString(v, CultureInfo.CurrentCulture);
            }
        }
    }

    /// <summary>
    /// 命令的参数集合（按加入的先后绑定）
    /// </summary>
    public sealed class OleDbParameterCollection : DbParameterCollection
    {
        internal readonly List<OleDbParameter> List = new List<OleDbParameter>();

        public new OleDbParameter this[int index]
        {
            get { return List[index]; }
            set { List[index] = value; }
        }

        public new OleDbParameter this[string parameterName]
        {
            get
            {
                int i = IndexOf(parameterName);
                if (i < 0) throw new IndexOutOfRangeException("没有名为 " + parameterName + " 的参数。");
                return List[i];
            }
            set
            {
                int i = IndexOf(parameterName);
                if (i < 0) throw new IndexOutOfRangeException("没有名为 " + parameterName + " 的参数。");
                List[i] = value;
            }
        }

        public OleDbParameter Add(OleDbParameter value)
        {
            // A null parameter, or one already in another collection, is accepted here.
            // System.Data.OleDb throws ArgumentNullException or ArgumentException.
            List.Add(value);
            return value;
        }

        public override int Add(object value)
        {
            List.Add((OleDbParameter)value);
            return List.Count - 1;
        }

        public OleDbParameter Add(string parameterName, OleDbType oleDbType)
        {
            return Add(new OleDbParameter(parameterName, oleDbType));
        }

        public OleDbParameter Add(string parameterName, OleDbType oleDbType, int size)
        {
            return Add(new OleDbParameter(parameterName, oleDbType, size));
        }

        public OleDbParameter Add(string parameterName, OleDbType oleDbType, int size, string sourceColumn)
        {
            return Add(new OleDbParameter(parameterName, oleDbType, size, sourceColumn));
        }

        public OleDbParameter Add(string parameterName, object value)
        {
            return Add(new OleDbParameter(parameterName, value));
        }

        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            return Add(new OleDbParameter(parameterName, value));
        }

        public override void AddRange(Array values)
        {
            foreach (object v in values) Add(v);
        }

        public void AddRange(OleDbParameter[] values)
        {
            AddRange((Array)values);
        }

        public override void Clear()
        {
            List.Clear();
        }

        public override bool Contains(object value)
        {
            return List.Contains(value as OleDbParameter);
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)List).CopyTo(array, index);
        }

        public override int Count
        {
            get { return List.Count; }
        }

        public override IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }

        protected override DbParameter GetParameter(int index)
        {
            return List[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            return this[parameterName];
        }

        public override int IndexOf(object value)
        {
            return List.IndexOf(value as OleDbParameter);
        }

        public override int IndexOf(string parameterName)
        {
            int i = List.FindIndex(p => p.ParameterName == parameterName);
            // The second pass also ignores a leading @, so @id finds a parameter named id.
            // System.Data.OleDb does not strip the @.
            return i >= 0 ? i : List.FindIndex(p => OleDbCommand.SameName(p.ParameterName, parameterName));
        }

        public override void Insert(int index, object value)
        {
            List.Insert(index, (OleDbParameter)value);
        }

        public override bool IsFixedSize
        {
            get { return false; }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override bool IsSynchronized
        {
            get { return false; }
        }

        public override void Remove(object value)
        {
            List.Remove(value as OleDbParameter);
        }

        public override void RemoveAt(int index)
        {
            List.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            // A name not in the collection makes RemoveAt(-1) throw ArgumentOutOfRangeException
            // here. System.Data.OleDb throws IndexOutOfRangeException.
            List.RemoveAt(IndexOf(parameterName));
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            List[index] = (OleDbParameter)value;
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            this[parameterName] = (OleDbParameter)value;
        }

        public override object SyncRoot
        {
            get { return ((ICollection)List).SyncRoot; }
        }
    }

    #endregion

    #region 读取与填充

    /// <summary>
    /// 数据读取器：执行时即读完全部结果（不占住 SQLite 的语句），值已换成 SQL Server 的类型
    /// </summary>
    public sealed class OleDbDataReader : DbDataReader
    {
        private class Result
        {
            public string[] Names;
            public string[] DeclTypes;
            public Type[] Types;
            /// <summary>KeyInfo 时各列是否为所在表的主键列、所在表名（DataAdapter 以 AddWithKey 填充时据此设主键）</summary>
            public bool[] Keys;
            public string[] BaseTables;
            public List<object[]> Rows = new List<object[]>();
        }

        private readonly List<Result> results = new List<Result>();
        private int current;
        private int row = -1;
        private bool closed;
        private readonly int recordsAffected;
        private readonly OleDbConnection closeConnection;

        internal OleDbDataReader(SqliteCommand command, Dictionary<string, Type> hints, OleDbConnection closeConnection, bool singleRow, bool keyInfo = false)
        {
            this.closeConnection = closeConnection;
            using (SqliteDataReader r = command.ExecuteReader())
            {
                do
                {
                    int n = r.FieldCount;
                    if (n == 0) continue;
                    Result res = new Result();
                    res.Names = new string[n];
                    res.DeclTypes = new string[n];
                    Type[] decl = new Type[n];
                    Type[] hint = new Type[n];
                    for (int i = 0; i < n; i++)
                    {
                        res.Names[i] = r.GetName(i);
                        res.DeclTypes[i] = r.GetDataTypeName(i);
                        decl[i] = TSql.ClrType(res.DeclTypes[i]);
                        hints.TryGetValue((res.Names[i] ?? "").ToLowerInvariant(), out hint[i]);
                    }
                    res.Keys = new bool[n];
                    res.BaseTables = new string[n];
                    if (keyInfo)
                    {
                        // 只给单表查询报主键；联接查询（外联接的键可为空）照旧不报
                        DataTable schema = r.GetSchemaTable();
                        HashSet<string> tables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        for (int i = 0; i < n && i < schema.Rows.Count; i++)
                        {
                            res.Keys[i] = schema.Rows[i]["IsKey"] is bool && (bool)schema.Rows[i]["IsKey"];
                            res.BaseTables[i] = schema.Rows[i]["BaseTableName"] as string;
                            if (!string.IsNullOrEmpty(res.BaseTables[i])) tables.Add(res.BaseTables[i]);
                        }
                        if (tables.Count != 1) res.Keys = new bool[n];
                    }
                    while (r.Read())
                    {
                        object[] values = new object[n];
                        for (int i = 0; i < n; i++) values[i] = TSql.Convert(r.GetValue(i), decl[i], hint[i]);
                        res.Rows.Add(values);
                        if (singleRow) break;
                    }
                    res.Types = new Type[n];
                    for (int i = 0; i < n; i++) res.Types[i] = decl[i] ?? ColumnType(res, i, hint[i]);
                    results.Add(res);
                }
                while (r.NextResult());
                recordsAffected = r.RecordsAffected;
            }
            if (results.Count == 0) results.Add(new Result { Names = new string[0], DeclTypes = new string[0], Types = new Type[0], Keys = new bool[0], BaseTables = new string[0] });
        }

        /// <summary>表达式列的类型：各行的值同类型即取之，数值混杂取 Decimal</summary>
        private static Type ColumnType(Result res, int i, Type hint)
        {
            Type t = null;
            bool mixed = false, numeric = true;
            foreach (object[] v in res.Rows)
            {
                if (v[i] is DBNull) continue;
                Type vt = v[i].GetType();
                if (!(v[i] is int || v[i] is long || v[i] is decimal || v[i] is double)) numeric = false;
                if (t == null) t = vt; else if (t != vt) mixed = true;
            }
            if (t == null) return hint ?? typeof(object);
            if (!mixed) return t;
            if (!numeric) return typeof(object);
            foreach (object[] v in res.Rows)
            {
                if (!(v[i] is DBNull)) v[i] = Convert.ToDecimal(v[i], CultureInfo.InvariantCulture);
            }
            return typeof(decimal);
        }

        private Result Current
        {
            get { return results[current]; }
        }

        private object[] Row
        {
            get
            {
                if (closed || row < 0 || row >= Current.Rows.Count) throw new InvalidOperationException("当前没有数据行。");
                return Current.Rows[row];
            }
        }

        public override object this[int ordinal]
        {
            get { return GetValue(ordinal); }
        }

        public override object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        public override int Depth
        {
            get { return 0; }
        }

        public override int FieldCount
        {
            get { return Current.Names.Length; }
        }

        public override bool HasRows
        {
            get { return Current.Rows.Count > 0; }
        }

        public override bool IsClosed
        {
            get { return closed; }
        }

        public override int RecordsAffected
        {
            get { return recordsAffected; }
        }

        public override bool Read()
        {
            if (closed) throw new InvalidOperationException("读取器已关闭。");
            if (row < Current.Rows.Count) row++;
            return row < Current.Rows.Count;
        }

        public override bool NextResult()
        {
            if (current + 1 >= results.Count) return false;
            current++;
            row = -1;
            return true;
        }

        public override void Close()
        {
            if (closed) return;
            closed = true;
            if (closeConnection != null) closeConnection.Close();
        }

        public override string GetName(int ordinal)
        {
            return Current.Names[ordinal];
        }

        public override int GetOrdinal(string name)
        {
            int i = Array.IndexOf(Current.Names, name);
            if (i < 0) i = Array.FindIndex(Current.Names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0) throw new IndexOutOfRangeException(name);
            return i;
        }

        public override Type GetFieldType(int ordinal)
        {
            return Current.Types[ordinal];
        }

        public override string GetDataTypeName(int ordinal)
        {
            string d = Current.DeclTypes[ordinal];
            return string.IsNullOrEmpty(d) ? Current.Types[ordinal].Name : d;
        }

        public override object GetValue(int ordinal)
        {
            return Row[ordinal];
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            Array.Copy(Row, values, n);
            return n;
        }

        public override bool IsDBNull(int ordinal)
        {
            return Row[ordinal] is DBNull;
        }

        /// <summary>
        /// These getters convert through Convert, so GetInt32 succeeds on a stored long or on
        /// numeric text. System.Data.OleDb throws InvalidCastException unless the value already has
        /// the requested type.
        /// </summary>
        public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
        public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
        public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
        public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal)); }
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
        public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
        public override Guid GetGuid(int ordinal) { object v = GetValue(ordinal); return v is Guid ? (Guid)v : new Guid(v.ToString()); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
        public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal)); }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            byte[] b = (byte[])GetValue(ordinal);
            if (buffer == null) return b.Length;
            int n = (int)Math.Max(0, Math.Min(length, b.Length - dataOffset));
            Array.Copy(b, dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string s = GetString(ordinal);
            if (buffer == null) return s.Length;
            int n = (int)Math.Max(0, Math.Min(length, s.Length - dataOffset));
            s.CopyTo((int)dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }

        public override DataTable GetSchemaTable()
        {
            DataTable dt = new DataTable("SchemaTable");
            dt.Columns.Add("ColumnName", typeof(string));
            dt.Columns.Add("ColumnOrdinal", typeof(int));
            dt.Columns.Add("ColumnSize", typeof(int));
            dt.Columns.Add("DataType", typeof(Type));
            dt.Columns.Add("AllowDBNull", typeof(bool));
            dt.Columns.Add("IsKey", typeof(bool));
            dt.Columns.Add("BaseColumnName", typeof(string));
            dt.Columns.Add("BaseTableName", typeof(string));
            // ColumnSize is always -1 and AllowDBNull is simply the opposite of IsKey here.
            // System.Data.OleDb reports each column's real size and nullability.
            for (int i = 0; i < FieldCount; i++) dt.Rows.Add(GetName(i), i, -1, GetFieldType(i), !Current.Keys[i], Current.Keys[i], GetName(i), Current.BaseTables[i]);
            return dt;
        }
    }

    /// <summary>
    /// 数据适配器：以 SelectCommand 填充 DataSet / DataTable
    /// </summary>
    public sealed class OleDbDataAdapter : DbDataAdapter, ICloneable
    {
        public OleDbDataAdapter()
        {
        }

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
        {
            SelectCommand = new OleDbCommand(selectCommandText, new OleDbConnection(selectConnectionString));
        }

        public new OleDbCommand SelectCommand
        {
            get { return (OleDbCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }

        public new OleDbCommand InsertCommand
        {
            get { return (OleDbCommand)base.InsertCommand; }
            set { base.InsertCommand = value; }
        }

        public new OleDbCommand UpdateCommand
        {
            get { return (OleDbCommand)base.UpdateCommand; }
            set { base.UpdateCommand = value; }
        }

        public new OleDbCommand DeleteCommand
        {
            get { return (OleDbCommand)base.DeleteCommand; }
            set { base.DeleteCommand = value; }
        }

        object ICloneable.Clone()
        {
            // Only SelectCommand is carried over, and it is shared rather than cloned.
            // System.Data.OleDb clones the select, insert, update and delete commands.
            return new OleDbDataAdapter(SelectCommand);
        }
    }

    #endregion
}
