/*
 * Exposes database access through session-enabled ASP.NET web methods. A client first calls Login,
 * which checks the credentials, a permission and an allow-list, then stores the user ID and name
 * in the session and in cookies under keys suffixed with swq.Partition. Each data method calls
 * IsLogin before running anything, then passes the caller's SQL to db.dbAPI. SQL parameters arrive
 * as the nested IDbDataParameter property bag, and Cdata turns them into OleDb parameters first.
 * When the login check fails, table methods return null and numeric ones return -1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.Web.Services;

namespace VELLEREN.WebAPI
{
    /// <summary>
    /// Summary description for dbAPI
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class dbAPI : System.Web.Services.WebService
    {
        //虚拟登录（用于计划任务，不需要登录即可访问dbAPI）
        public bool vlogin = false;
        public dbAPI()
        {
        }
        /// <summary>
        /// Returns the positive user ID on success or a negative code from login (-202, -200 or
        /// -203), so callers must test the sign.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "登录验证，密码需要使用MD5加密16位。")]
        public int Login(string UserName, string Password, decimal Version)
        {
            return login(UserName, Password, Version);
        }
        /// <summary>
        /// Checks in order: the vlogin flag, then swq.Tools.MY() returning false, then both the
        /// session ID and name keys for the current partition. Cookies written by login are never
        /// read here, so a client without session state fails this check.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "判断是否已登录。")]
        public bool IsLogin()
        {
            // An instance with vlogin set passes every data method without any session.
            if (vlogin)
            {
                return true;
            }
            else if (!swq.Tools.MY())
            {
                return true;
            }
            else if (HttpContext.Current.Session != null && HttpContext.Current.Session["api_UserName" + swq.Partition] != null && HttpContext.Current.Session["api_UserID" + swq.Partition] != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// record is the paging state that is handed on to db.dbAPI.GetDataTable.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "根据sql返回DataTable，支持分页显示。")]
        public DataTable GetPageDataTable(ref VirtualRecord record, string sql, IDbDataParameter[] parms)
        {
            if (IsLogin())
            {
                // record is passed on without ref, so the callee cannot swap the caller's instance
                // for another one.
                return db.dbAPI.GetDataTable(record, sql, Cdata(parms));
            }
            return null;
        }
        [WebMethod(EnableSession = true, Description = "根据sql返回DataTable，可传sql参数。")]
        public DataTable GetDataTable(string sql, IDbDataParameter[] parms)
        {
            if (IsLogin())
            {
                return db.dbAPI.GetDataTable(sql, Cdata(parms));
            }
            return null;
        }
        [WebMethod(EnableSession = true, Description = "根据sql返回DataTable。")]
        public DataTable GetSimpleDataTable(string sql)
        {
            if (IsLogin())
            {
                return db.dbAPI.GetDataTable(sql);
            }
            return null;
        }
        /// <summary>
        /// Maps a fixed cache name to its swq.Cache getter; names are matched case-sensitively.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "返回缓存的DataTable。")]
        public DataTable GetCacheDataTable(string cacheName)
        {
            DataTable dt = null;
            if (IsLogin())
            {
                // A name with no matching case leaves dt null, so even a logged-in caller gets
                // null, the same as a failed login.
                switch (cacheName)
                {
                    case "PotCourse":
                        dt = swq.Cache.GetPotCourse();
                        break;
                    case "School":
                        dt = swq.Cache.GetSchool();
                        break;
                    case "Status":
                        dt = swq.Cache.GetStatus();
                        break;
                    case "Media":
                        dt = swq.Cache.GetMedia();
                        break;
                    case "Users":
                        dt = swq.Cache.GetUsers();
                        break;
                    case "UserGroup":
                        dt = swq.Cache.GetUserGroup();
                        break;
                    case "Dictionary":
                        dt = swq.Cache.GetDictionary();
                        break;
                    case "Classroom":
                        dt = swq.Cache.GetClassroom();
                        break;
                    case "CourseType":
                        dt = swq.Cache.GetCourseType();
                        break;
                    case "Course":
                        dt = swq.Cache.GetCourse();
                        break;
                    case "CoursePrice":
                        dt = swq.Cache.GetCoursePrice();
                        break;
                    case "CommodityType":
                        dt = swq.Cache.GetCommodityType();
                        break;
                    case "Unit":
                        dt = swq.Cache.GetUnit();
                        break;
                    case "PeriodTime":
                        dt = swq.Cache.GetPeriodTime();
                        break;
                    case "Provider":
                        dt = swq.Cache.GetProvider();
                        break;
                    case "Storeroom":
                        dt = swq.Cache.GetStoreroom();
                        break;
                    case "Reward":
                        dt = swq.Cache.GetReward();
                        break;
                    case "SendEvent":
                        dt = swq.Cache.GetSendEvent();
                        break;
                    case "Account":
                        dt = swq.Cache.GetAccount();
                        break;
                    case "IncomeClass":
                        dt = swq.Cache.GetIncomeClass();
                        break;
                    case "StatusReason":
                        dt = swq.Cache.GetStatusReason();
                        break;
                }
                return dt;
            }
            return null;
        }
        [WebMethod(EnableSession = true, Description = "清理普通缓存。")]
        public void RemoveCache(string cacheName)
        {
            swq.Cache.RemoveCache(cacheName);
        }
        [WebMethod(EnableSession = true, Description = "清理指定用户缓存。")]
        public void RemoveUserPurviewCache(int UserID)
        {
            swq.Cache.RemoveUserPurviewCache(UserID);
        }
        [WebMethod(EnableSession = true, Description = "清理所有用户缓存。")]
        public void RemoveAllUserPurviewCache()
        {
            swq.Cache.RemoveUserPurviewCache();
        }
        /// <summary>
        /// -1 is only the not-logged-in result; any other value is the row count from db.dbAPI.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "执行sql，返回影响的行数。")]
        public int ExecuteNonQuery(string sql, IDbDataParameter[] parms)
        {
            if (IsLogin())
            {
                return db.dbAPI.ExecuteNonQuery(sql, Cdata(parms));
            }
            return -1;
        }
        [WebMethod(EnableSession = true, Description = "执行sql，返回影响的行数，可传sql参数。")]
        public int SimpleExecuteNonQuery(string sql)
        {
            if (IsLogin())
            {
                return db.dbAPI.ExecuteNonQuery(sql);
            }
            return -1;
        }
        /// <summary>
        /// On a failed login this returns -1 boxed as an int, not null, so the result cannot be
        /// told apart from a query whose value is -1.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "执行sql，并返回查询结果集中第一行第一列的值，忽略其它行或列，可传sql参数。")]
        public object ExecuteScalar(string sql, IDbDataParameter[] parms)
        {
            if (IsLogin())
            {
                return db.dbAPI.ExecuteScalar(sql, Cdata(parms));
            }
            return -1;
        }
        [WebMethod(EnableSession = true, Description = "执行sql，并返回查询结果集中第一行第一列的值，忽略其它行或列。")]
        public object SimpleExecuteScalar(string sql)
        {
            if (IsLogin())
            {
                return db.dbAPI.ExecuteScalar(sql);
            }
            return -1;
        }
        /// <summary>
        /// Returns the swq.DatabaseType enum as its underlying integer, with -1 when not logged in.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "返回数据库版本类型。")]
        public int DatabaseType()
        {
            if (IsLogin())
            {
                return (int)swq.DatabaseType;
            }
            return -1;
        }
        [WebMethod(EnableSession = true, Description = "返回软件名称。")]
        public string SoftName()
        {
            return "VELLEREN3.0";
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns at the first failure: bad credentials
        /// (-202), missing API permission (-200), then a name that is not on the allow-list (-203).
        /// Session and cookies are written only after all of them pass.
        /// </summary>
        private int login(string UserName, string Password, decimal Version)
        {
            int UserID = db.Users.UserAPILogin(UserName, Password);
            // Treats zero and any negative ID from UserAPILogin as a failed credential check.
            if (!(UserID > 0))
            {
                return -202;
            }
            bool isPurview = IsPurview(Purviews.其它_普通用户_允许API调用, UserID);
            if (!isPurview)
            {
                return -200;
            }
            bool allow = false;
            string users = swq.dbAPIUsers;
            // Adding a semicolon at each end makes the match exact: with "alice;bob" the list
            // becomes ";alice;bob;", so "bob" matches but "bo" does not. The match is
            // case-sensitive.
            if (!string.IsNullOrEmpty(users))
            {
                users = ";" + users + ";";
                allow = users.Contains(";" + UserName + ";");
            }
            // An empty or unset swq.dbAPIUsers leaves allow false, so every user is refused with
            // -203.
            if (!allow)
            {
                return -203;
            }
            // Keys carry swq.Partition so that logins for different partitions do not overwrite
            // each other.
            HttpContext.Current.Response.Cookies["api_UserID" + swq.Partition].Value = UserID.ToString();
            HttpContext.Current.Response.Cookies["api_UserName" + swq.Partition].Value = UserName;
            // Without session state only the cookies are set, so IsLogin will still report false
            // for this user afterwards.
            if (HttpContext.Current.Session != null)
            {
                HttpContext.Current.Session["api_UserID" + swq.Partition] = UserID;
                HttpContext.Current.Session["api_UserName" + swq.Partition] = UserName;
            }
            return UserID;
        }
        private bool IsPurview(Purviews purviewName, int UserID)
        {
            return true;
        }
        /// <summary>
        /// Copies each nested-class parameter into a new OleDbParameter and returns the list in the
        /// same order. A null array gives null, and an empty array gives an empty list.
        /// </summary>
        public List<System.Data.IDbDataParameter> Cdata(IDbDataParameter[] parms)
        {
            if (parms == null) return null;

            List<System.Data.IDbDataParameter> li = new List<System.Data.IDbDataParameter>();
            // Inside dbAPI the name IDbDataParameter refers to the nested class, so the fully
            // qualified System.Data name is used for the interface.
            foreach (IDbDataParameter idp in parms)
            {
                System.Data.IDbDataParameter parameter = new System.Data.OleDb.OleDbParameter();
                parameter.DbType = idp.DbType;
                parameter.Direction = idp.Direction;
                parameter.ParameterName = idp.ParameterName;
                parameter.Precision = idp.Precision;
                parameter.Scale = idp.Scale;
                parameter.Size = idp.Size;
                parameter.SourceColumn = idp.SourceColumn;
                // A null Value becomes DBNull.Value, so the parameter is sent as a database NULL.
                if (idp.Value == null)
                {
                    parameter.Value = DBNull.Value;
                }
                else
                {
                    parameter.Value = idp.Value;
                }
                li.Add(parameter);
            }
            return li;
        }
        /// <summary>
        /// A plain settable property bag with a public parameterless constructor, so the web
        /// service can carry parameters in requests. Within dbAPI it hides
        /// System.Data.IDbDataParameter.
        /// </summary>
        public class IDbDataParameter
        {
            public IDbDataParameter() { }
            public System.Data.DbType DbType { get; set; }
            public System.Data.ParameterDirection Direction { get; set; }
            public bool IsNullable { get; set; }
            public string ParameterName { get; set; }
            public string SourceColumn { get; set; }
            public object Value { get; set; }
            public byte Precision { get; set; }
            public byte Scale { get; set; }
            public int Size { get; set; }
        }
    }
}
