/*
 * Runs SQL text and parameters handed in by callers, and each call opens its own OleDbConnection
 * that the using block closes on return. Command is the shared step that builds the OleDbCommand.
 * The overloads without parameters pass null. GetDataTable with a VirtualRecord hands the open
 * command to Pager.accRecord for paging.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 数据接口
        /// <summary>
        /// 数据接口（webapi/DATA.asmx、dbAPI.asmx）在登录后执行客户端传来的 SQL 与参数
        /// </summary>
        public class dbAPI
        {
            /// <summary>
            /// Each parameter must be an OleDbParameter, since the OleDb parameter collection
            /// rejects other IDbDataParameter types; they are added in list order, which is the
            /// order OleDb binds them to placeholders.
            /// </summary>
            private static OleDbCommand Command(OleDbConnection Conn, string sql, List<IDbDataParameter> parms)
            {
                OleDbCommand Comm = new OleDbCommand(sql, Conn);
                if (parms != null)
                {
                    foreach (IDbDataParameter p in parms) Comm.Parameters.Add(p);
                }
                return Comm;
            }

            /// <summary>
            /// 分页查询
            /// </summary>
            public static DataTable GetDataTable(VirtualRecord record, string sql, List<IDbDataParameter> parms)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    // accRecord receives the command while Conn is still open; the connection
                    // closes when the using block exits after it returns.
                    return Pager.accRecord(Command(Conn, sql, parms), record);
                }
            }

            /// <summary>
            /// 带参数的查询（结果表名为 tb，Web 服务才能把它序列化返回）
            /// </summary>
            public static DataTable GetDataTable(string sql, List<IDbDataParameter> parms)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    DataTable dt = new DataTable("tb");
                    // Fill runs inside the using block, so the rows are in dt before the
                    // connection closes and the table outlives it.
                    new OleDbDataAdapter(Command(Conn, sql, parms)).Fill(dt);
                    return dt;
                }
            }

            /// <summary>
            /// 查询
            /// </summary>
            public static DataTable GetDataTable(string sql)
            {
                return GetDataTable(sql, null);
            }

            /// <summary>
            /// 执行带参数的 SQL，返回影响的行数
            /// </summary>
            public static int ExecuteNonQuery(string sql, List<IDbDataParameter> parms)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    return Command(Conn, sql, parms).ExecuteNonQuery();
                }
            }

            /// <summary>
            /// 执行 SQL，返回影响的行数
            /// </summary>
            public static int ExecuteNonQuery(string sql)
            {
                return ExecuteNonQuery(sql, null);
            }

            /// <summary>
            /// 执行带参数的查询，返回第一行第一列
            /// </summary>
            public static object ExecuteScalar(string sql, List<IDbDataParameter> parms)
            {
                using (OleDbConnection Conn = new OleDbConnection(connectionString))
                {
                    Conn.Open();
                    // ExecuteScalar gives null when the query returns no rows, and otherwise the
                    // first column of the first row.
                    return Command(Conn, sql, parms).ExecuteScalar();
                }
            }

            /// <summary>
            /// 执行查询，返回第一行第一列
            /// </summary>
            public static object ExecuteScalar(string sql)
            {
                return ExecuteScalar(sql, null);
            }
        }
        #endregion
    }
}
