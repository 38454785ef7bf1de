using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    public partial class db
    {
        #region 查询
        /// <summary>
        /// 自定义查询表：系统查询按 SearchID 由 Search.aspx 打开，插件查询以 Params 所记的 PlugIns 下的页面文件打开
        /// </summary>
        public class Search
        {
            /// <summary>
            /// 获取查询
            /// </summary>
            public static DataTable GetSearch(int SearchID)
            {
                return Query("Select * from Search where SearchID = @SearchID", Param("@SearchID", OleDbType.Integer, SearchID));
            }

            /// <summary>
            /// 插件页（文件名，如 AttendancePage.aspx）所登记的查询编号，没有时为 0
            /// </summary>
            public static int GetPluglnsFileSID(string FileName)
            {
                DataTable dt = Query("Select SearchID from Search where Params = @Params", Param("@Params", OleDbType.VarWChar, FileName));
                return dt.Rows.Count == 0 ? 0 : (int)dt.Rows[0]["SearchID"];
            }

            /// <summary>
            /// 以调用方命令中的参数执行查询语句（SqlFunction 代入后的语句），返回结果集
            /// </summary>
            public static DataSet ExeSql(OleDbCommand Comm, string sql)
            {
                DataSet ds = new DataSet();
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    Comm.Connection = conn;
                    Comm.CommandText = sql;
                    new OleDbDataAdapter(Comm).Fill(ds);
                    Comm.Connection = null;
                }
                return ds;
            }
        }
        #endregion
    }
}
