/*
 * Wraps OLE DB data access and Excel export for a web application. The nested db class runs SQL
 * either on a connection it opens and disposes itself, or on a caller-supplied OleDbCommand, so
 * that several statements can share one connection. It returns affected-row counts, scalars
 * converted by swq.Data helpers, the first row or all rows as object lists, existence checks, and
 * DataTables. The nested Excel class fills an .xls template through NPOI from a DataTable, saves
 * it under the Temp folder and streams it to the current HTTP response as a download.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace VELLEREN
{
    /// <summary>
    /// Container only: the constructor does nothing, and all working members are static members of
    /// the nested classes db and Excel.
    /// </summary>
    public class pi
    {
        public pi()
        {
        }

        #region 数据管理
        /// <summary>
        /// 数据管理
        /// </summary>
        public class db
        {
            /// <summary>
            /// 设置SQL参数
            /// </summary>
            public static OleDbParameter Param(string name, OleDbType type, object value)
            {
                // Builds a parameter without a size; the OLE DB provider binds parameters by
                // position to ? placeholders, so the order of the parameters passed later matters
                // more than this name.
                OleDbParameter p = new OleDbParameter();
                p.ParameterName = name;
                p.OleDbType = type;
                p.Value = value;
                return p;
            }

            /// <summary>
            /// 设置SQL参数
            /// </summary>
            public static OleDbParameter Param(string name, OleDbType type, int size, object value)
            {
                // Same as the other Param overload but also sets Size, for example the maximum
                // length of a text parameter.
                OleDbParameter p = new OleDbParameter();
                p.ParameterName = name;
                p.OleDbType = type;
                p.Size = size;
                p.Value = value;
                return p;
            }

            //连接
            private static string connectionString = VELLEREN.db.ConnectionString;

            /// <summary>
            /// Both settings are read once from the outer VELLEREN.db class when this nested type
            /// is first initialized; the namespace qualification is needed because inside pi.db the
            /// bare name db would resolve to this nested class itself.
            /// </summary>
            private static int tranTimeOut = VELLEREN.db.TranTimeOut;

            #region 执行不带参数的增删改查SQL语句

            /// <summary>
            /// 执行传入的Command，返回影响行数
            /// </summary>
            public static int exc(OleDbCommand Comm, string sql)
            {
                // Passes clear as false with no new parameters, so any parameters already attached
                // to Comm by an earlier call stay and are sent with this statement.
                return exc(Comm, sql, false);
            }

            /// <summary>
            /// 执行传入的Command，增加参数，是否清除参数，返回影响行数
            /// </summary>
            public static int exc(OleDbCommand Comm, string sql, bool clear, params OleDbParameter[] parameters)
            {
                // Overwrites whatever statement the shared command held before; the caller owns
                // Comm and its connection, which must already be open.
                Comm.CommandText = sql;
                // Without clear, parameters accumulate across calls on the same command: after a
                // two-parameter call, a second call adding one more sends three, matched to ?
                // marks by position.
                if (clear) Comm.Parameters.Clear();
                // An OleDbParameter can belong to only one parameter collection at a time, so the
                // same Param object cannot be added to two different commands.
                foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);
                return Comm.ExecuteNonQuery();
            }

            /// <summary>
            /// 执行增删改查SQL语句，返回影响行数
            /// </summary>
            public static int exc1(string sql)
            {
                // Opens a fresh connection per call; the using block closes it even when
                // ExecuteNonQuery throws, so no transaction spans two of these calls.
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.CommandText = sql;
                    // Returns the affected-row count that ExecuteNonQuery reports for the
                    // statement.
                    return Comm.ExecuteNonQuery();
                }
            }

            /// <summary>
            /// 执行增删改查SQL语句，可清空，增加参数，返回影响行数
            /// </summary>
            public static int exc(string sql, bool clear, params OleDbParameter[] parameters)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.CommandText = sql;
                    // The command was just created, so its parameter collection is already empty
                    // and clear changes nothing here.
                    if (clear) Comm.Parameters.Clear();
                    foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);
                    return Comm.ExecuteNonQuery();
                }
            }

            /// <summary>
            /// 执行增删改查SQL语句(添加参数)，返回影响行数
            /// </summary>
            public static int exc(string sql, params OleDbParameter[] parameters)
            {
                // Same as the clear overload without the flag; parameters are added in array
                // order, which must match the order of the ? placeholders.
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.CommandText = sql;
                    foreach (OleDbParameter para in parameters)
                        Comm.Parameters.Add(para);
                    return Comm.ExecuteNonQuery();
                }
            }

            #endregion

            #region 执行不带参数的查询SQL语句

            /// <summary>
            /// 执行查询SQL语句，返回第一行第一列的值
            /// </summary>
            public static object getValue(string sql)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.CommandText = sql;
                    // ExecuteScalar returns the first column of the first row, or null when the
                    // query yields no rows.
                    return Comm.ExecuteScalar();
                }
            }

            /// <summary>
            /// 执行查询SQL语句，返回第一行第一列的值
            /// </summary>
            public static object getValue(string sql, bool clear, params OleDbParameter[] parameters)
            {
                // Same single-value query with parameters; the clear flag has no effect on the
                // freshly created command.
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.CommandText = sql;
                    if (clear) Comm.Parameters.Clear();
                    foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);
                    return Comm.ExecuteScalar();
                }
            }

            /// <summary>
            /// 执行查询SQL语句，返回第一行第一列的值
            /// </summary>
            public static object getValue(OleDbCommand Comm, string sql)
            {
                // Reuses the caller's command with clear false, so leftover parameters on Comm are
                // still sent.
                return getValue(Comm, sql, false);
            }

            /// <summary>
            /// 执行查询SQL语句，返回第一行第一列的值
            /// </summary>
            public static object getValue(OleDbCommand Comm, string sql, bool clear, params OleDbParameter[] parameters)
            {
                // Runs on the caller's already open connection and returns the raw scalar without
                // conversion.
                Comm.CommandText = sql;
                if (clear) Comm.Parameters.Clear();
                foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);
                return Comm.ExecuteScalar();
            }

            /// <summary>
            /// 执行查询SQL语句，返回查询记录int
            /// </summary>
            public static int getInt(string sql)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.CommandText = sql;

                    // The raw scalar goes through swq.Data.GetInt32 with 0 passed as the default
                    // value.
                    return swq.Data.GetInt32(Comm.ExecuteScalar(), 0);
                }
            }

            /// <summary>
            /// 执行查询SQL语句，返回查询记录int
            /// </summary>
            public static int getInt(string sql, bool clear, params OleDbParameter[] parameters)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.CommandText = sql;
                    if (clear) Comm.Parameters.Clear();
                    foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);
                    // Same conversion as the parameterless overload, after binding the parameters
                    // in order on a new command.
                    return swq.Data.GetInt32(Comm.ExecuteScalar(), 0);
                }
            }

            /// <summary>
            /// 执行查询SQL语句，返回查询记录int
            /// </summary>
            public static int getInt(OleDbCommand Comm, string sql)
            {
                // Keeps existing parameters on Comm because clear is passed as false.
                return getInt(Comm, sql, false);
            }

            /// <summary>
            /// 执行查询SQL语句，返回查询记录int
            /// </summary>
            public static int getInt(OleDbCommand Comm, string sql, bool clear, params OleDbParameter[] parameters)
            {
                Comm.CommandText = sql;
                if (clear) Comm.Parameters.Clear();
                foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);
                // Converts the scalar of the shared command with 0 as the default argument.
                return swq.Data.GetInt32(Comm.ExecuteScalar(), 0);
            }

            //getDecimal
            /// <summary>
            /// 执行查询SQL语句，返回查询记录decimal
            /// </summary>
            public static decimal getDecimal(string sql)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.CommandText = sql;

                    // Converts through swq.Data.GetDecimal with decimal.Zero as the default value.
                    return swq.Data.GetDecimal(Comm.ExecuteScalar(), decimal.Zero);
                }
            }

            /// <summary>
            /// 执行查询SQL语句，返回查询记录decimal
            /// </summary>
            public static decimal getDecimal(OleDbCommand Comm, string sql)
            {
                // Delegates with clear false, so parameters left on Comm are reused.
                return getDecimal(Comm, sql, false);
            }

            /// <summary>
            /// 执行查询SQL语句，返回查询记录decimal
            /// </summary>
            public static decimal getDecimal(OleDbCommand Comm, string sql, bool clear, params OleDbParameter[] parameters)
            {
                Comm.CommandText = sql;
                if (clear) Comm.Parameters.Clear();
                foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);
                // The decimal form of the shared-command scalar, with decimal.Zero as the default
                // argument.
                return swq.Data.GetDecimal(Comm.ExecuteScalar(), decimal.Zero);
            }

            //getString
            /// <summary>
            /// 执行查询SQL语句，返回查询记录string
            /// </summary>
            public static string getString(string sql)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.CommandText = sql;

                    // Converts through swq.Data.GetString with an empty string passed as the
                    // default value.
                    return swq.Data.GetString(Comm.ExecuteScalar(), "");
                }
            }

            /// <summary>
            /// 执行查询SQL语句，返回查询记录string
            /// </summary>
            public static string getString(OleDbCommand Comm, string sql)
            {
                // Delegates with clear false, keeping any parameters already on Comm.
                return getString(Comm, sql, false);
            }

            /// <summary>
            /// 执行查询SQL语句，返回查询记录string
            /// </summary>
            public static string getString(OleDbCommand Comm, string sql, bool clear, params OleDbParameter[] parameters)
            {
                Comm.CommandText = sql;
                if (clear) Comm.Parameters.Clear();
                foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);
                // The string form of the shared-command scalar, converted the same way as the
                // connection-owning overload.
                return swq.Data.GetString(Comm.ExecuteScalar(), "");
            }

            /// <summary>
            /// 执行查询SQL语句, 返回一行,查询语句只能返回一行,如果返回多行则只有第一行有效
            /// </summary>
            /// <param name="sql">The sql.</param>
            public static List<object> getItems(string sql)
            {
                // Collects every column of only the first row; a query with no rows returns an
                // empty list rather than null.
                List<object> rst = new List<object>();
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.CommandText = sql;
                    OleDbDataReader reader = Comm.ExecuteReader();
                    // The loop body ends in break, so it runs at most once: for a result of 5 rows
                    // by 3 columns the list holds 3 values from row one.
                    while (reader.Read())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // Values are stored as the reader returns them, so database nulls
                            // appear as DBNull.Value, not null.
                            rst.Add(reader[i]);
                        }
                        break;
                    }
                    // The reader is closed before the using block disposes the connection.
                    reader.Close();
                }
                return rst;
            }

            /// <summary>
            /// 执行查询SQL语句, 返回一行,查询语句只能返回一行,如果返回多行则只有第一行有效
            /// </summary>
            /// <param name="sql">The sql.</param>
            public static List<object> getItems(OleDbCommand Comm, string sql)
            {
                // Delegates with clear false, so parameters already on Comm are still bound.
                return getItems(Comm, sql, false);
            }

            /// <summary>
            /// 执行查询SQL语句, 返回一行,查询语句只能返回一行,如果返回多行则只有第一行有效
            /// </summary>
            /// <param name="sql">The sql.</param>
            public static List<object> getItems(OleDbCommand Comm, string sql, bool clear, params OleDbParameter[] parameters)
            {
                List<object> rst = new List<object>();
                Comm.CommandText = sql;
                if (clear) Comm.Parameters.Clear();
                foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);

                // Runs on the caller's open connection; the reader is closed afterwards because
                // the command cannot run another statement while its reader is open.
                OleDbDataReader reader = Comm.ExecuteReader();
                while (reader.Read())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        rst.Add(reader[i]);
                    }
                    break;
                }
                // Closing here frees the shared command and connection for the caller's next call.
                reader.Close();
                return rst;
            }
            /// <summary>
            /// 执行查询SQL语句, 返回一行,查询语句只能返回一行,如果返回多行则只有第一行有效
            /// </summary>
            /// <param name="sql">The sql.</param>
            public static List<object> getValues(string sql)
            {
                // Same logic as getItems: first row only, columns in order, empty list when
                // nothing matches.
                List<object> rst = new List<object>();
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.CommandText = sql;
                    OleDbDataReader reader = Comm.ExecuteReader();
                    while (reader.Read())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            rst.Add(reader[i]);
                        }
                        break;
                    }
                    reader.Close();
                }
                return rst;
            }

            /// <summary>
            /// 执行查询SQL语句, 返回一行,查询语句只能返回一行,如果返回多行则只有第一行有效
            /// </summary>
            /// <param name="sql">The sql.</param>
            public static List<object> getValues(string sql, bool clear, params OleDbParameter[] parameters)
            {
                // Parameterized variant of the first-row reader on its own connection; clear has
                // nothing to remove on the new command.
                List<object> rst = new List<object>();
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.CommandText = sql;
                    if (clear) Comm.Parameters.Clear();
                    foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);
                    OleDbDataReader reader = Comm.ExecuteReader();
                    while (reader.Read())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            rst.Add(reader[i]);
                        }
                        break;
                    }
                    reader.Close();
                }
                return rst;
            }
            /// <summary>
            /// 执行查询SQL语句, 返回一行,查询语句只能返回一行,如果返回多行则只有第一行有效
            /// </summary>
            /// <param name="sql">The sql.</param>
            public static List<object> getValues(OleDbCommand Comm, string sql)
            {
                // Delegates with clear false, keeping parameters already on Comm.
                return getValues(Comm, sql, false);
            }

            /// <summary>
            /// 执行查询SQL语句, 返回一行,查询语句只能返回一行,如果返回多行则只有第一行有效
            /// </summary>
            /// <param name="sql">The sql.</param>
            public static List<object> getValues(OleDbCommand Comm, string sql, bool clear, params OleDbParameter[] parameters)
            {
                // First-row reader on the caller's command, identical in result to the Comm
                // overload of getItems.
                List<object> rst = new List<object>();
                Comm.CommandText = sql;
                if (clear) Comm.Parameters.Clear();
                foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);

                OleDbDataReader reader = Comm.ExecuteReader();
                while (reader.Read())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        rst.Add(reader[i]);
                    }
                    break;
                }
                reader.Close();
                return rst;
            }

            /// <summary>
            /// 执行查询Sql语句,返回第一行(一维数组).注:可执行查询SQL语句,如: DataTime,count语句等(不包括update等Insert,Delete等语句) 如果返回多行,则只返回第一行的数据
            /// </summary>
            /// <param name="sql">The sql.</param>
            public static List<object> getRow(string sql)
            {
                // Another first-row reader with its own connection: for a query returning a date
                // and a count, the list holds those two values in column order.
                List<object> rst = new List<object>();
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.CommandText = sql;
                    OleDbDataReader reader = Comm.ExecuteReader();
                    while (reader.Read())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            rst.Add(reader[i]);
                        }
                        break;
                    }
                    reader.Close();
                }
                return rst;
            }

            /// <summary>
            /// 执行查询Sql语句,返回第一行(一维数组).注:可执行查询SQL语句,如: DataTime,count语句等(不包括update等Insert,Delete等语句) 如果返回多行,则只返回第一行的数据
            /// </summary>
            /// <param name="sql">The sql.</param>
            public static List<object> getRow(string sql, bool clear, params OleDbParameter[] parameters)
            {
                // Parameterized first-row read on a fresh connection, closed by the using block.
                List<object> rst = new List<object>();
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    Comm.CommandText = sql;
                    if (clear) Comm.Parameters.Clear();
                    foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);
                    OleDbDataReader reader = Comm.ExecuteReader();
                    while (reader.Read())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            rst.Add(reader[i]);
                        }
                        break;
                    }
                    reader.Close();
                }
                return rst;
            }
            /// <summary>
            /// 执行查询Sql语句,返回第一行(一维数组).注:可执行查询SQL语句,如: DataTime,count语句等(不包括update等Insert,Delete等语句) 如果返回多行,则只返回第一行的数据
            /// </summary>
            /// <param name="sql">The sql.</param>
            public static List<object> getRow(OleDbCommand Comm, string sql)
            {
                // Routes to getValues rather than getRow's own four-argument overload; both read
                // the first row the same way, so the result is identical.
                return getValues(Comm, sql, false);
            }

            /// <summary>
            /// 执行查询Sql语句,返回第一行(一维数组).注:可执行查询SQL语句,如: DataTime,count语句等(不包括update等Insert,Delete等语句) 如果返回多行,则只返回第一行的数据
            /// </summary>
            /// <param name="sql">The sql.</param>
            public static List<object> getRow(OleDbCommand Comm, string sql, bool clear, params OleDbParameter[] parameters)
            {
                // First row only, read on the caller's command after binding parameters in order.
                List<object> rst = new List<object>();
                Comm.CommandText = sql;
                if (clear) Comm.Parameters.Clear();
                foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);

                OleDbDataReader reader = Comm.ExecuteReader();
                while (reader.Read())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        rst.Add(reader[i]);
                    }
                    break;
                }
                reader.Close();
                return rst;
            }

            /// <returns>列表的列表</returns>
            public static List<object> getRows(OleDbCommand Comm, string sql)
            {
                // Delegates with clear false, so parameters already attached to Comm are reused.
                return getRows(Comm, sql, false);
            }

            /// <returns>列表的列表</returns>
            public static List<object> getRows(OleDbCommand Comm, string sql, bool clear, params OleDbParameter[] parameters)
            {
                // Unlike the first-row readers, this collects every row; each element of the outer
                // list is itself a List<object> of that row's column values.
                List<object> rst = new List<object>();
                Comm.CommandText = sql;
                if (clear) Comm.Parameters.Clear();
                foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);

                OleDbDataReader reader = Comm.ExecuteReader();
                while (reader.Read())
                {
                    // A new inner list per row keeps rows separate: 3 rows by 2 columns give an
                    // outer list of 3 entries, each holding 2 values.
                    List<object> r = new List<object>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        r.Add(reader[i]);
                    }
                    rst.Add(r);
                }
                // Closes the reader so the caller's connection can run its next command.
                reader.Close();
                return rst;
            }

            #endregion

            #region 判断是否存在,返回true或false

            /// <summary>
            /// 执行查询SQL语句，返回是否存在 true[存在],false[不存在]
            /// </summary>
            public static bool isExist(string sql)
            {
                // Opens a connection only to build a command for isExist(Comm, sql); the
                // connection is disposed after the result has been read.
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    OleDbCommand Comm = new OleDbCommand();
                    Comm.Connection = Conn;
                    return isExist(Comm, sql);
                }
            }

            /// <summary>
            /// 执行查询SQL语句，返回是否存在 true[存在],false[不存在]
            /// </summary>
            public static bool isExist(OleDbCommand Comm, string sql)
            {
                Comm.CommandText = sql;
                // The first column of the first row goes through swq.Data.GetBoolean with false as
                // the default value, so the SQL should select a value that helper can read as true
                // or false.
                return swq.Data.GetBoolean(Comm.ExecuteScalar(), false);
            }

            /// <summary>
            /// 执行查询SQL语句，返回是否存在 true[存在],false[不存在]
            /// 加参数
            /// </summary>
            public static bool isExist(OleDbCommand Comm, string sql, bool clear, params OleDbParameter[] parameters)
            {
                // Parameterized form of the shared-command check; with clear false, parameters
                // from earlier calls on Comm come first in position order.
                Comm.CommandText = sql;
                if (clear) Comm.Parameters.Clear();
                foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);

                return swq.Data.GetBoolean(Comm.ExecuteScalar(), false);
            }

            #endregion

            #region 执行查询SQL语句,返回DataTable表

            /// <summary>
            /// 执行查询SQL语句，返回表
            /// </summary>
            public static DataTable getDT(string sql)
            {
                // The connection is never opened explicitly: DataAdapter.Fill opens a closed
                // connection itself and closes it again when it finishes.
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    try
                    {
                        string strSQL = sql;
                        OleDbCommand dcCom = new OleDbCommand(strSQL, Conn);
                        OleDbDataAdapter dpAdapter = new OleDbDataAdapter();
                        dpAdapter.SelectCommand = dcCom;
                        DataSet dtDataSet = new DataSet();

                        // Rows land in a table named tb inside a new DataSet, and only that table
                        // is returned.
                        dpAdapter.Fill(dtDataSet, "tb");
                        DataTable tbNameTable = dtDataSet.Tables["tb"];

                        return tbNameTable;
                    }
                    catch (Exception ex)
                    {
                        //堆栈跟踪
                        throw ex;
                    }
                }
            }

            /// <summary>
            /// 执行查询SQL语句，返回表
            /// arr: 整数列表，填入sql中的{0}，不是整数列表时返回null
            /// </summary>
            public static DataTable getDT(string sql, string arr)
            {
                // When arr is given but swq.Tools.StrIntArray rejects it, the method returns null
                // without touching the database, so callers must check for null.
                if (arr != null)
                    if (!swq.Tools.StrIntArray(arr))
                        return null;

                // The value goes into {0} by string.Format, so any literal braces in sql must be
                // written as {{ or }}; for "select * from t where id in ({0})", if "1,2,3" is
                // accepted, the query ends in "in (1,2,3)", and a null arr becomes an empty
                // string.
                sql = string.Format(sql, arr);

                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    try
                    {
                        string strSQL = sql;
                        OleDbCommand dcCom = new OleDbCommand(strSQL, Conn);
                        OleDbDataAdapter dpAdapter = new OleDbDataAdapter();
                        dpAdapter.SelectCommand = dcCom;
                        DataSet dtDataSet = new DataSet();

                        dpAdapter.Fill(dtDataSet, "tb");
                        DataTable tbNameTable = dtDataSet.Tables["tb"];

                        return tbNameTable;
                    }
                    catch (Exception ex)
                    {
                        //堆栈跟踪
                        throw ex;
                    }
                }
            }

            /// <summary>
            /// 执行查询SQL语句，返回表
            /// AddWithKey: 是否包含主键，true-加载主键   false-不加载主键，
            /// </summary>
            public static DataTable getDT(string sql, bool AddWithKey)
            {
                // Passes clear as false and no parameters, so only the key-loading behaviour
                // differs from getDT(sql).
                return getDT(sql, AddWithKey, false);
            }

            /// <summary>
            /// 执行查询SQL语句，返回表
            /// AddWithKey: 是否包含主键，true-加载主键，没有主键时以第一列为主键   false-不加载主键，
            /// </summary>
            public static DataTable getDT(string sql, bool AddWithKey, bool clear, params OleDbParameter[] parameters)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    try
                    {
                        string strSQL = sql;
                        OleDbCommand dcCom = new OleDbCommand(strSQL, Conn);
                        // The command is new, so clear has no effect; parameters are then bound in
                        // array order.
                        if (clear) dcCom.Parameters.Clear();
                        foreach (OleDbParameter para in parameters) dcCom.Parameters.Add(para);
                        OleDbDataAdapter dpAdapter = new OleDbDataAdapter();
                        // AddWithKey makes Fill read key and schema information from the source,
                        // so primary keys and column constraints come with the table.
                        if (AddWithKey) dpAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                        dpAdapter.SelectCommand = dcCom;
                        DataSet dtDataSet = new DataSet();

                        dpAdapter.Fill(dtDataSet, "tb");
                        DataTable tbNameTable = dtDataSet.Tables["tb"];
                        // When no key was loaded, the first column becomes the primary key; this
                        // throws if that column holds duplicates or nulls, or if the result has no
                        // columns.
                        if (AddWithKey && (tbNameTable.PrimaryKey == null || tbNameTable.PrimaryKey.Length == 0)) tbNameTable.PrimaryKey = new DataColumn[] { tbNameTable.Columns[0] };
                        return tbNameTable;
                    }
                    catch (Exception ex)
                    {
                        //堆栈跟踪
                        throw ex;
                    }
                }
            }

            /// <summary>
            /// 执行查询SQL语句，返回表
            /// </summary>
            public static DataTable getDT(OleDbCommand Comm, string sql)
            {
                // Uses the caller's command without loading keys and without clearing earlier
                // parameters.
                return getDT(Comm, sql, false, false);
            }

            /// <summary>
            /// 执行查询SQL语句，返回表
            /// AddWithKey: 是否包含主键，true-加载主键   false-不加载主键，
            /// </summary>
            public static DataTable getDT(OleDbCommand Comm, string sql, bool AddWithKey)
            {
                // Passes clear false, so parameters already on Comm are reused.
                return getDT(Comm, sql, AddWithKey, false);
            }

            /// <summary>
            /// 执行查询SQL语句，返回表
            /// AddWithKey: 是否包含主键，true-加载主键   false-不加载主键，
            /// </summary>
            public static DataTable getDT(OleDbCommand Comm, string sql, bool AddWithKey, bool clear, params OleDbParameter[] parameters)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    try
                    {
                        string strSQL = sql;
                        // Fill runs on the connection already set on the caller's Comm, not on the
                        // connection created in the using statement above.
                        Comm.CommandText = sql;
                        if (clear) Comm.Parameters.Clear();
                        foreach (OleDbParameter para in parameters) Comm.Parameters.Add(para);
                        OleDbDataAdapter dpAdapter = new OleDbDataAdapter();
                        if (AddWithKey) dpAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                        // Unlike the string-based overload, no first-column primary key is added
                        // when AddWithKey finds no key.
                        dpAdapter.SelectCommand = Comm;
                        DataSet dtDataSet = new DataSet();

                        // If Comm's connection is already open, Fill leaves it open; if closed,
                        // Fill opens and closes it.
                        dpAdapter.Fill(dtDataSet, "tb");
                        DataTable tbNameTable = dtDataSet.Tables["tb"];
                        return tbNameTable;
                    }
                    catch (Exception ex)
                    {
                        //堆栈跟踪
                        throw ex;
                    }
                }
            }

            #endregion 执行查询SQL语句,返回DataTable表
        }
        #endregion


        #region Excel导出
        /// <summary>
        /// Excel导出
        /// </summary>
        public class Excel
        {
            /// <summary>
            /// 导出表到Excel
            /// </summary>
            /// <param name="dt">需要导出的表</param>
            /// <param name="SheetID">需要写入的Sheet号</param>
            /// <param name="StartRow">从第几行开始写(索引下标)</param>
            /// <param name="mbFileName">模板文件名称</param>
            /// <param name="saveFileName">另存文件名称</param>
            public static void CreateExcel(DataTable dt, int SheetID, int StartRow, string mbFileName, string saveFileName, string title, string downtitle)
            {
                // The template is read from the PlugIns\Templet folder under
                // swq.SystemPhysicalPath; an error opening it happens before the try block and
                // reaches the caller.
                FileStream fileStream = new FileStream(swq.SystemPhysicalPath + "PlugIns\\Templet\\" + mbFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                // HSSFWorkbook handles the binary .xls format, so the template must be an .xls
                // file.
                NPOI.SS.UserModel.IWorkbook workbook = new NPOI.HSSF.UserModel.HSSFWorkbook(fileStream);
                // The whole workbook is loaded into memory, so the template file can be closed
                // before any sheet is changed.
                fileStream.Close();

                try
                {
                    // SheetID is a zero-based sheet index.
                    NPOI.SS.UserModel.ISheet sheet = workbook.GetSheetAt(SheetID);

                    // The title goes into cell A1, which must already exist in the template; an
                    // empty or null title leaves the template's own text.
                    if (!String.IsNullOrEmpty(title)) sheet.GetRow(0).GetCell(0).SetCellValue(title);

                    // Table row r goes to sheet row StartRow + r: with StartRow 2 and three rows,
                    // sheet rows 2, 3 and 4 (zero-based) are written.
                    for (int r = 0; r < dt.Rows.Count; r++)
                    {
                        int ind_col = 0;
                        // CreateRow replaces any template row already at that index, so rows from
                        // StartRow down should carry no template content that must survive.
                        NPOI.SS.UserModel.IRow row = sheet.CreateRow(StartRow + r);

                        foreach (DataColumn dc in dt.Columns)
                        {
                            NPOI.SS.UserModel.ICell newCell = row.CreateCell(ind_col);
                            // Columns are matched by position: column ind_col of the table goes to
                            // cell ind_col of the sheet row.
                            object t_v = dt.Rows[r][ind_col];
                            // The column's declared type, not the runtime value's type, decides
                            // how the cell is written.
                            SetValue(dc.DataType.FullName, newCell, t_v);
                            ind_col++;
                        }
                    }

                    // The filled workbook is first saved under the Temp folder with saveFileName,
                    // replacing any file of that name, and the download then streams that saved
                    // copy.
                    using (FileStream fs = new FileStream(swq.SystemPhysicalPath + "Temp\\" + saveFileName, FileMode.Create))
                    {
                        workbook.Write(fs);
                        fs.Close();
                        fs.Dispose();
                    }

                    //下载
                    System.Web.HttpResponse r1 = System.Web.HttpContext.Current.Response;
                    // Marks the response as an Excel file, matching the .xls name given in the
                    // header below.
                    r1.ContentType = "application/vnd.ms-excel";
                    r1.ContentEncoding = System.Text.Encoding.UTF8;
                    // downtitle is URL-encoded so that non-ASCII names survive in the header; the
                    // browser offers it as downtitle.xls.
                    r1.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(downtitle + ".xls"));
                    // Sends the saved temp file as the response body.
                    r1.WriteFile(swq.SystemPhysicalPath + "Temp\\" + saveFileName);
                    // Ends the response so that no page markup follows the file bytes.
                    r1.End();
                }
                catch (Exception ex)
                {
                    // On failure the exception text is written into the response instead of being
                    // thrown to the caller.
                    string s = ex.ToString();
                    System.Web.HttpContext.Current.Response.Write(s);
                }
            }

            /// <summary>
            /// 设置单元格的单元格类型和值
            /// </summary>
            /// <param name="typename">单元格值的系统类型System.String,System.Int32...</param>
            /// <param name="cell">单元格</param>
            /// <param name="value">单元格的值</param>
            private static void SetValue(string typename, NPOI.SS.UserModel.ICell cell, object value)
            {
                //设置单元格的属性类型
                if (value == System.Convert.DBNull)
                {
                    // Database nulls become blank cells whatever the column type, before any
                    // conversion is tried.
                    cell.SetCellType(NPOI.SS.UserModel.CellType.Blank);
                    cell.SetCellValue("");
                    return;
                }

                // Selection is by full type name, as produced by DataColumn.DataType.FullName.
                switch (typename)
                {
                    // Strings and every unlisted type, System.Decimal among them, take this branch
                    // and are written as the text of value.ToString().
                    case "System.String"://字符串类型  
                    default:
                        cell.SetCellType(NPOI.SS.UserModel.CellType.String);
                        cell.SetCellValue(value.ToString());
                        break;
                    case "System.Int16":
                    case "System.Int32":
                    case "System.Int64":
                    case "System.UInt16":
                    case "System.UInt32":
                    case "System.UInt64":
                    case "System.Single":
                    case "System.Double":
                        cell.SetCellType(NPOI.SS.UserModel.CellType.Numeric);
                        cell.SetCellValue(Convert.ToDouble(value));
                        break;
                    case "System.Boolean"://布尔型  
                        cell.SetCellType(NPOI.SS.UserModel.CellType.Boolean);
                        cell.SetCellValue(Convert.ToBoolean(value));
                        break;
                    // The cell type is set to String, yet the value passed is a DateTime;
                    // swq.Data.GetDateTime gets DateTime.Now as the default value.
                    case "System.DateTime"://日期类型  
                        cell.SetCellType(NPOI.SS.UserModel.CellType.String);
                        cell.SetCellValue(swq.Data.GetDateTime(value, DateTime.Now));
                        break;
                }
            }

            /// <summary>
            /// 据集导出至Excel（已合并单元格）
            /// </summary>
            /// <param name="ds">数据集</param>
            /// <param name="FileName">Excel文件名</param>
            public static void CreateExcel(DataSet ds, string FileName)
            {
                // Forwards to ExportExcel.CreateExcel; the whole DataSet export and its merged
                // cells are handled there.
                ExportExcel.CreateExcel(ds, FileName);
            }
        }
        #endregion
    }
}
