/*
 * Stores user-defined queries and plug-in registrations in the Search table, and runs query text
 * against the database. Plug-ins are found by the page file name kept in Params, and apps
 * installed from the platform are matched by AppID. Inserts place the new row last through Orders.
 * ExeSql runs a caller-prepared command on a connection of its own.
 */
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
                // No matching row gives 0. When several rows share the file name, the first row
                // returned is used.
                return dt.Rows.Count == 0 ? 0 : (int)dt.Rows[0]["SearchID"];
            }

            /// <summary>
            /// 添加查询（系统查询或插件），排在最后，返回新查询编号
            /// </summary>
            public static int InsertSearch(string SearchName, int SearchType, string Params, string Content, string ShowContent, string SetGroup, string LockState, string Remark, int Allow, string GroupAndUsers)
            {
                // LockState arrives as text and is parsed with int.Parse, which throws on anything
                // that is not a whole number. Version, AppID and Source are 0, and Author is
                // empty.
                return InsertSearch(SearchName, SearchType, Params, Content, ShowContent, SetGroup, int.Parse(LockState), Remark, Allow, GroupAndUsers, 0, 0, 0, "");
            }

            /// <summary>
            /// 添加查询，带应用平台的版本、应用编号、来源（2 为从应用平台安装）与作者，返回新查询编号
            /// </summary>
            public static int InsertSearch(string SearchName, int SearchType, string Params, string Content, string ShowContent, string SetGroup, int LockState, string Remark, int Allow, string GroupAndUsers, decimal Version, int AppID, int Source, string Author)
            {
                return RunTran(Comm =>
                {
                    // Orders is set one above the largest SearchID, so the new query sorts last.
                    InsertRow(Comm, "Search", "SearchName,SearchType,Params,Content,ShowContent,SetGroup,LockState,Remark,Allow,GroupAndUsers,Version,AppID,Source,Author,Orders",
                        SearchName, SearchType, Params, Content, ShowContent, SetGroup, LockState, Remark, Allow, GroupAndUsers, Version, AppID, Source, Author, GetMaxID(Comm, "Search", "SearchID") + 1);
                    // Reading the largest SearchID again after the insert gives the number
                    // returned as the new query's ID.
                    return GetMaxID(Comm, "Search", "SearchID");
                });
            }

            /// <summary>
            /// 修改查询
            /// </summary>
            public static bool UpdateSearch(string SearchName, int SearchType, string Params, string Content, string ShowContent, string SetGroup, string LockState, string Remark, int Allow, string GroupAndUsers, int SearchID)
            {
                return RunTran(Comm => UpdateRow(Comm, "Search", "SearchName,SearchType,Params,Content,ShowContent,SetGroup,LockState,Remark,Allow,GroupAndUsers", "SearchID",
                    SearchName, SearchType, Params, Content, ShowContent, SetGroup, int.Parse(LockState), Remark, Allow, GroupAndUsers, SearchID) > 0);
            }

            /// <summary>
            /// 以应用平台的新版本更新已安装的应用（按应用编号）
            /// </summary>
            public static bool UpdateSearch(string SearchName, int SearchType, string Params, string Content, string ShowContent, string SetGroup, string Remark, decimal Version, string Author, int AppID)
            {
                // Matches on AppID, so every row installed under that app is updated. LockState,
                // Allow and GroupAndUsers keep the values the user set.
                return RunTran(Comm => UpdateRow(Comm, "Search", "SearchName,SearchType,Params,Content,ShowContent,SetGroup,Remark,Version,Author", "AppID",
                    SearchName, SearchType, Params, Content, ShowContent, SetGroup, Remark, Version, Author, AppID) > 0);
            }

            /// <summary>
            /// 删除查询
            /// </summary>
            public static bool DeleteSearch(int SearchID)
            {
                // Runs as a single statement without RunTran, and returns true when a row was
                // removed.
                return exc("Delete from Search where SearchID = @SearchID", Param("@SearchID", OleDbType.Integer, SearchID)) > 0;
            }

            /// <summary>
            /// 由应用平台安装的查询（按应用编号）
            /// </summary>
            public static DataTable GetApp(int AppID)
            {
                return Query("Select * from Search where AppID = @AppID", Param("@AppID", OleDbType.Integer, AppID));
            }

            /// <summary>
            /// 已登记的插件页文件名（Params）
            /// </summary>
            public static DataTable GetPluglnsFiles()
            {
                // Plug-in pages are the SearchType 1 rows with a non-empty Params; both null and
                // empty text are excluded.
                return Query("Select Params from Search where SearchType = 1 and Params is not null and Params <> ''");
            }

            /// <summary>
            /// 以调用方命令中的参数执行查询语句（SqlFunction 代入后的语句），返回结果集
            /// </summary>
            public static DataSet ExeSql(OleDbCommand Comm, string sql)
            {
                DataSet ds = new DataSet();
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {
                    // The caller's parameters stay on Comm; only its connection and text are set
                    // here. The connection is never opened explicitly, because the data adapter
                    // opens a closed connection for Fill and closes it afterwards. Each result set
                    // becomes one table in ds.
                    Comm.Connection = conn;
                    Comm.CommandText = sql;
                    new OleDbDataAdapter(Comm).Fill(ds);
                    // Detaching the connection before the using block disposes it means Comm goes
                    // back to the caller without a disposed connection attached.
                    Comm.Connection = null;
                }
                return ds;
            }
        }
        #endregion
    }
}
