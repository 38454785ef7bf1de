/*
 * Static data-access helpers layered on pi.db. The connection string is read once from
 * configuration and cached, the timeout comes from appSettings, and a set of small queries build
 * SQL from a table and field name plus one typed parameter. Each query can open its own
 * connection, and several also take a caller's OleDbCommand so the statement shares that command's
 * connection and transaction. Both forms end in Scalar, which resets the command's text and
 * parameters before each run.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    /// <summary>
    /// 数据访问的公用静态成员。Param、exc、getDT、getItems、getValues、getInt 等由 pi.db 继承而来，
    /// 这里只补连接、超时与按表名/字段名的常用查询。
    /// </summary>
    public partial class db : pi.db
    {
        #region 连接与超时

        /// <summary>
        /// Null until the first read of ConnectionString; after that the cached string is returned
        /// and configuration is not read again while the static field lives.
        /// </summary>
        private static string _ConnectionString = null;

        /// <summary>
        /// 数据库连接字符串，取 Web.config 中名为 *_ConnectionString 的连接（安装程序按 SoftName + "_ConnectionString" 写入）；
        /// 未写 Provider 时按 SQL Server 的 OLE DB 提供程序补上
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                if (_ConnectionString == null)
                {
                    string cs = null;
                    // The first connection whose name ends with _ConnectionString, ignoring case
                    // and in configuration order, is used; any later ones with that ending are
                    // ignored.
                    foreach (ConnectionStringSettings s in ConfigurationManager.ConnectionStrings)
                    {
                        if (s.Name.EndsWith("_ConnectionString", StringComparison.OrdinalIgnoreCase))
                        {
                            cs = s.ConnectionString;
                            break;
                        }
                    }
                    // When no entry matches or the match is empty, a built-in local connection
                    // string is used.
                    if (string.IsNullOrEmpty(cs))
                    {
                        cs = "Server=(local);Database=VELLEREN;uid=sa;pwd=";
                    }
                    // The word Provider anywhere in the string, in any case, keeps it as written;
                    // otherwise Provider=SQLOLEDB; is put in front, so Server=x;Database=y becomes
                    // Provider=SQLOLEDB;Server=x;Database=y.
                    if (cs.IndexOf("Provider", StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        cs = "Provider=SQLOLEDB;" + cs;
                    }
                    _ConnectionString = cs;
                }
                return _ConnectionString;
            }
        }

        /// <summary>
        /// 数据库连接字符串（同 ConnectionString）
        /// </summary>
        public static string connectionString
        {
            get { return ConnectionString; }
        }

        /// <summary>
        /// Access 数据库文件在站点内的路径（取连接字符串的 Data Source，|DataDirectory| 即 App_Data）
        /// </summary>
        public static string FileName
        {
            get
            {
                // Takes the text after Data Source= up to the next semicolon: Data
                // Source=|DataDirectory|Main.mdb gives App_Data/Main.mdb, and with no Data Source
                // the result is empty.
                System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(ConnectionString, @"Data Source\s*=\s*([^;]+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                return m.Success ? m.Groups[1].Value.Trim().Replace("|DataDirectory|", "App_Data/") : "";
            }
        }

        /// <summary>
        /// 事务命令超时（秒），appSettings 的 TranTimeOut，默认 300
        /// </summary>
        public static int TranTimeOut
        {
            get
            {
                int t;
                // A missing, non-numeric, zero or negative value gives 300.
                return int.TryParse(ConfigurationManager.AppSettings["TranTimeOut"], out t) && t > 0 ? t : 300;
            }
        }

        /// <summary>
        /// 事务命令超时（同 TranTimeOut）
        /// </summary>
        public static int tranTimeOut
        {
            get { return TranTimeOut; }
        }

        /// <summary>
        /// 读取 Excel 文件所用的 OLE DB 提供程序名
        /// </summary>
        public static string defaultProviderName = "Microsoft.Jet.OLEDB.4.0";

        #endregion

        #region 系统参数

        // 以下为以 Base64 存放的系统参数，原值不在源码中，故为空。
        public static string Parameter001 = "";
        public static string Parameter002 = "";
        public static string Parameter003 = "";
        public static string Parameter004 = "";
        public static string Parameter005 = "";
        public static string Parameter006 = "";
        public static string Parameter007 = "";
        public static string Parameter008 = "";
        public static string Parameter009 = "";
        public static string Parameter010 = "";

        #endregion

        #region 按表名与字段名查询

        /// <summary>
        /// 按值的类型生成参数
        /// </summary>
        private static OleDbParameter KeyParam(string name, object value)
        {
            // Types not listed, such as short or Guid, fall through to VarWChar via ToString, and
            // null becomes DBNull; so 42L binds as BigInt, while (short)42 binds as the string
            // "42".
            if (value is int) return Param(name, OleDbType.Integer, value);
            if (value is long) return Param(name, OleDbType.BigInt, value);
            if (value is decimal) return Param(name, OleDbType.Currency, value);
            if (value is DateTime) return Param(name, OleDbType.DBTimeStamp, value);
            if (value is bool) return Param(name, OleDbType.Boolean, value);
            return Param(name, OleDbType.VarWChar, value == null ? (object)DBNull.Value : value.ToString());
        }

        /// <summary>
        /// 在传入的 Command 上执行查询，返回第一行第一列
        /// </summary>
        private static object Scalar(OleDbCommand Comm, string sql, params OleDbParameter[] parameters)
        {
            // Clearing the parameters first lets one transaction command run several of these
            // queries in a row without earlier parameters staying attached.
            Comm.CommandText = sql;
            Comm.Parameters.Clear();
            foreach (OleDbParameter p in parameters) Comm.Parameters.Add(p);
            return Comm.ExecuteScalar();
        }

        /// <summary>
        /// 打开连接执行查询，返回第一行第一列
        /// </summary>
        private static object Scalar(string sql, params OleDbParameter[] parameters)
        {
            // A connection is opened for each call and disposed when the using block ends, after
            // ExecuteScalar has produced its value.
            using (OleDbConnection Conn = new OleDbConnection(ConnectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                return Scalar(Comm, sql, parameters);
            }
        }

        /// <summary>
        /// 取表中一个字段的值：select Field from Table where KeyField = KeyValue；无此行时返回空字符串
        /// </summary>
        public static object GetValue(string Table, string Field, string KeyField, object KeyValue)
        {
            // ExecuteScalar gives null when no row matches, which becomes "" here; a matching row
            // whose field is NULL returns DBNull, not "".
            return Scalar("select " + Field + " from " + Table + " where " + KeyField + " = @KeyValue", KeyParam("@KeyValue", KeyValue)) ?? "";
        }

        /// <summary>
        /// 在事务的 Command 上取表中一个字段的值；无此行时返回空字符串
        /// </summary>
        public static object GetValue(OleDbCommand Comm, string Table, string Field, string KeyField, object KeyValue)
        {
            // Same lookup on the caller's command; its CommandText and Parameters are overwritten,
            // so the caller cannot rely on them afterwards.
            return Scalar(Comm, "select " + Field + " from " + Table + " where " + KeyField + " = @KeyValue", KeyParam("@KeyValue", KeyValue)) ?? "";
        }

        /// <summary>
        /// 取表中一行的若干字段（Fields 以逗号分隔）；无此行时返回 null
        /// </summary>
        public static List<object> GetValues(string Table, string Fields, string KeyField, object KeyValue)
        {
            // Fields go into the SELECT list as written, so "Name, Phone" returns those two
            // columns in that order.
            return getValues("select " + Fields + " from " + Table + " where " + KeyField + " = @KeyValue", true, KeyParam("@KeyValue", KeyValue));
        }

        /// <summary>
        /// 表的行数
        /// </summary>
        public static int GetCount(string Table)
        {
            // count(*) always returns one row, so Convert.ToInt32 gets a number even for an empty
            // table.
            return Convert.ToInt32(Scalar("select count(*) from " + Table));
        }

        /// <summary>
        /// 字段等于某值的行数
        /// </summary>
        public static int GetCount(string Table, string Field, object Value)
        {
            return Convert.ToInt32(Scalar("select count(*) from " + Table + " where " + Field + " = @Value", KeyParam("@Value", Value)));
        }

        /// <summary>
        /// 在事务的 Command 上取字段等于某值的行数
        /// </summary>
        public static int GetCount(OleDbCommand Comm, string Table, string Field, object Value)
        {
            return Convert.ToInt32(Scalar(Comm, "select count(*) from " + Table + " where " + Field + " = @Value", KeyParam("@Value", Value)));
        }

        /// <summary>
        /// 表中编号的最大值，空表返回 0
        /// </summary>
        public static int GetMaxID(string Table, string KeyField)
        {
            object r = Scalar("select max(" + KeyField + ") from " + Table);
            // max over an empty table comes back as DBNull, so both null and DBNull map to 0; for
            // example, IDs 3, 7 and 9 give 9.
            return r == null || r == DBNull.Value ? 0 : Convert.ToInt32(r);
        }

        /// <summary>
        /// 在事务的 Command 上取表中编号的最大值，空表返回 0
        /// </summary>
        public static int GetMaxID(OleDbCommand Comm, string Table, string KeyField)
        {
            object r = Scalar(Comm, "select max(" + KeyField + ") from " + Table);
            return r == null || r == DBNull.Value ? 0 : Convert.ToInt32(r);
        }

        /// <summary>
        /// 是否存在字段等于某值的行
        /// </summary>
        public static bool IsExist(string Table, string Field, object Value)
        {
            return IsExist(Table, Field, Value, null);
        }

        /// <summary>
        /// 是否存在字段等于某值、且满足附加条件的行
        /// </summary>
        public static bool IsExist(string Table, string Field, object Value, string Where)
        {
            // Where is appended after AND exactly as given, so it must be a bare condition such as
            // State = 1 without its own WHERE; null or empty adds nothing.
            return Convert.ToInt32(Scalar("select count(*) from " + Table + " where " + Field + " = @Value" + (string.IsNullOrEmpty(Where) ? "" : " and " + Where), KeyParam("@Value", Value))) > 0;
        }

        /// <summary>
        /// 在事务的 Command 上判断是否存在字段等于某值、且满足附加条件的行
        /// </summary>
        public static bool IsExist(OleDbCommand Comm, string Table, string Field, object Value, string Where)
        {
            return Convert.ToInt32(Scalar(Comm, "select count(*) from " + Table + " where " + Field + " = @Value" + (string.IsNullOrEmpty(Where) ? "" : " and " + Where), KeyParam("@Value", Value))) > 0;
        }

        /// <summary>
        /// 满足条件的行上某字段之和，无行时为 DBNull
        /// </summary>
        public static object GetSUM(string Table, string Field, string Where)
        {
            // sum over no rows returns DBNull rather than 0, so callers must test for it before
            // converting.
            return Scalar("select sum(" + Field + ") from " + Table + (string.IsNullOrEmpty(Where) ? "" : " where " + Where));
        }

        #endregion
    }
}
