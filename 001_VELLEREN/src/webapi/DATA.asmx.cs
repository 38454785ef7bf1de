/*
 * Exposes a SOAP web service that lets a remote client run SQL against the application database,
 * read named cached tables, clear caches and read version and configuration values. A client first
 * calls Login with the Md5_32 hashes of swq.smsAccount and swq.smsPassword, and on success those
 * hashes are written to cookies whose names end with swq.Partition. Every data call then goes
 * through IsLogin, which compares the cookies sent back with freshly computed hashes, and returns
 * null or -1 without touching the database when they differ. Parameter arrays arrive as the nested
 * IDbDataParameter class, and Cdata copies them into OleDb parameters before db.dbAPI runs the
 * statement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace VELLEREN.webapi
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class DATA : System.Web.Services.WebService
    {

        /// <summary>
        /// Returns -2 whenever swq.wx is not 1, before any comparison; otherwise 1 when both values
        /// match the hashes and -1 on any mismatch. Only response cookies are set, so the login
        /// counts from the client's next request, once the cookies are sent back.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "登录验证，密码需要使用MD5加密16位。")]
        public int Login(string APIID, string Secret)
        {
            if (swq.wx == 1)
            {
                if (swq.Tools.Md5_32(swq.smsAccount) == APIID && swq.Tools.Md5_32(swq.smsPassword) == Secret)
                {
                    // Suffixing the cookie names with swq.Partition means a cookie set under one
                    // Partition value is never read under another.
                    HttpContext.Current.Response.Cookies["mt_API_APIID" + swq.Partition].Value = APIID;
                    HttpContext.Current.Response.Cookies["mt_API_Secret" + swq.Partition].Value = Secret;
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -2;
            }
        }

        [WebMethod(Description = "判断是否已登录。")]
        public bool IsLogin()
        {
            // Both cookies must be present; a missing one means not logged in, and the check also
            // avoids reading .Value from a null cookie.
            if (HttpContext.Current.Request.Cookies["mt_API_APIID" + swq.Partition] != null && HttpContext.Current.Request.Cookies["mt_API_Secret" + swq.Partition] != null)
            {
                string APIID = HttpContext.Current.Request.Cookies["mt_API_APIID" + swq.Partition].Value;
                string Secret = HttpContext.Current.Request.Cookies["mt_API_Secret" + swq.Partition].Value;
                // No server state is kept: the hashes are recomputed on every call, so changing
                // the configured account or password makes existing cookies fail at once.
                if (swq.Tools.Md5_32(swq.smsAccount) == APIID && swq.Tools.Md5_32(swq.smsPassword) == Secret)
                { return true; }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Because record is passed by ref, whatever it holds after the call is serialized back to
        /// the client in the response along with the table.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "根据sql返回DataTable，支持分页显示。")]
        public DataTable GetPageDataTable(ref VirtualRecord record, string sql, IDbDataParameter[] parms)
        {
            if (IsLogin())
            {
                // A null parms array reaches dbAPI as a null list, while an empty array becomes an
                // empty list.
                return db.dbAPI.GetDataTable(record, sql, Cdata(parms));
            }
            else
                return null;
            
        }

        [WebMethod(EnableSession = true, Description = "根据sql返回DataTable，可传sql参数。")]
        public DataTable GetDataTable(string sql, IDbDataParameter[] parms)
        {
            if (IsLogin())
            {
                return db.dbAPI.GetDataTable(sql, Cdata(parms));
            }
            else
                return null;
        }

        [WebMethod(EnableSession = true, Description = "根据sql返回DataTable。")]
        public DataTable GetSimpleDataTable(string sql)
        {
            if (IsLogin())
            {
                return db.dbAPI.GetDataTable(sql);
            }
            else
                return null;
        }

        /// <summary>
        /// Unrecognized cache names fall through the switch and return null, the same result a
        /// caller gets when not logged in.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "返回缓存的DataTable。")]
        public DataTable GetCacheDataTable(string cacheName)
        {
            DataTable result = null;
            if (IsLogin())
            {
                switch (cacheName)
                {
                    case "PotCourse":
                        result = swq.Cache.GetPotCourse();
                        break;
                    case "School":
                        result = swq.Cache.GetSchool();
                        break;
                    case "Status":
                        result = swq.Cache.GetStatus();
                        break;                    
                    case "Media":
                        result = swq.Cache.GetMedia();
                        break;
                    case "Users":
                        result = swq.Cache.GetUsers();
                        break;
                    case "UserGroup":
                        result = swq.Cache.GetUserGroup();
                        break;                    
                    case "Dictionary":
                        result = swq.Cache.GetDictionary();
                        break;
                    case "Classroom":
                        result = swq.Cache.GetClassroom();
                        break;
                    case "CourseType":
                        result = swq.Cache.GetCourseType();
                        break;
                    case "Course":
                        result = swq.Cache.GetCourse();
                        break;
                    case "CoursePrice":
                        result = swq.Cache.GetCoursePrice();
                        break;
                    case "CommodityType":
                        result = swq.Cache.GetCommodityType();
                        break;
                    case "Unit":
                        result = swq.Cache.GetUnit();
                        break;
                    case "PeriodTime":
                        result = swq.Cache.GetPeriodTime();
                        break;
                    case "Provider":
                        result = swq.Cache.GetProvider();
                        break;
                    case "Storeroom":
                        result = swq.Cache.GetStoreroom();
                        break;
                    case "Reward":
                        result = swq.Cache.GetReward();
                        break;
                    case "SendEvent":
                        result = swq.Cache.GetSendEvent();
                        break;
                    case "Account":
                        result = swq.Cache.GetAccount();
                        break;
                    case "IncomeClass":
                        result = swq.Cache.GetIncomeClass();
                        break;
                    case "StatusReason":
                        result = swq.Cache.GetStatusReason();
                        break;
                }
                return result;
            }
            else
                return null;
        }

        /// <summary>
        /// Hands the name straight to swq.Cache.RemoveCache, without calling IsLogin first.
        /// </summary>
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

        /// <summary>
        /// Uses the parameterless overload of RemoveUserPurviewCache, unlike the UserID overload
        /// used by RemoveUserPurviewCache(int).
        /// </summary>
        [WebMethod(EnableSession = true, Description = "清理所有用户缓存。")]
        public void RemoveAllUserPurviewCache()
        {
            swq.Cache.RemoveUserPurviewCache();
        }        

        /// <summary>
        /// Returns the row count from dbAPI, or -1 when not logged in.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "执行sql，返回影响的行数。")]
        public int ExecuteNonQuery(string sql, IDbDataParameter[] parms)
        {
            if (IsLogin())
            {
                return db.dbAPI.ExecuteNonQuery(sql, Cdata(parms));
            }
            else
                return -1;
        }

        [WebMethod(EnableSession = true, Description = "执行sql，返回影响的行数，可传sql参数。")]
        public int SimpleExecuteNonQuery(string sql)
        {
            if (IsLogin())
            {
                return db.dbAPI.ExecuteNonQuery(sql);
            }
            else
                return -1;
        }


        /// <summary>
        /// When not logged in the result is the boxed int -1, so the client sees the same value a
        /// query whose first cell is -1 would give.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "执行sql，并返回查询结果集中第一行第一列的值，忽略其它行或列，可传sql参数。")]
        public object ExecuteScalar(string sql, IDbDataParameter[] parms)
        {
            if (IsLogin())
            {
                return db.dbAPI.ExecuteScalar(sql, Cdata(parms));
            }
            else
                return -1;
        }

        [WebMethod(EnableSession = true, Description = "执行sql，并返回查询结果集中第一行第一列的值，忽略其它行或列。")]
        public object SimpleExecuteScalar(string sql)
        {
            if (IsLogin())
            {
                return db.dbAPI.ExecuteScalar(sql);
            }
            else
                return -1;
        }

        [WebMethod(EnableSession = true, Description = "返回数据库版本类型。")]
        public int DatabaseType()
        {
            if (IsLogin())
            {
                // The enum value of swq.DatabaseType is sent as its underlying int, with -1
                // reserved for a caller who is not logged in.
                return (int)swq.DatabaseType;
            }
            else
                return -1;
        }

        [WebMethod(EnableSession = true, Description = "返回软件名称。")]
        public string SoftName()
        {
            return "VELLEREN5.0";
        }

        [WebMethod(EnableSession = true, Description = "返回软件版本号。")]
        public decimal Version()
        {
            return swq.Version;
        }

        [WebMethod(EnableSession = true, Description = "返回配置信息。")]
        public string WebConfig_appSettings(string key)
        {
            // A new WebConfig is built on every call and the key lookup is left to its
            // GetAppSettings, with no IsLogin check.
            WebConfig webC = new WebConfig();
            return webC.GetAppSettings(key);
        }

        public List<System.Data.IDbDataParameter> Cdata(DATA.IDbDataParameter[] parms)
        {
            if (parms == null)
                return null;

            List<System.Data.IDbDataParameter> par = new List<System.Data.IDbDataParameter>();
            foreach (DATA.IDbDataParameter p in parms)
            {
                // Type, direction, name, precision, scale, size and source column are copied one
                // by one from the incoming item.
                System.Data.IDbDataParameter P = new System.Data.OleDb.OleDbParameter();
                P.DbType = p.DbType;
                P.Direction = p.Direction;
                P.ParameterName = p.ParameterName;
                P.Precision = p.Precision;
                P.Scale = p.Scale;
                P.Size = p.Size;
                P.SourceColumn = p.SourceColumn;
                // ADO.NET treats a null Value as no value supplied rather than as SQL NULL, so
                // null is mapped to DBNull.Value to send an actual NULL.
                if (p.Value == null)
                {
                    P.Value = DBNull.Value;
                }
                else
                {
                    P.Value = p.Value;
                }

                par.Add(P);
            }

            return par;

        }


        /// <summary>
        /// Inside DATA this nested class hides System.Data.IDbDataParameter, which is why the web
        /// method signatures bind to it and Cdata must spell out System.Data for the interface. It
        /// is a plain settable object mirroring the interface's properties, giving SOAP clients a
        /// concrete type to fill in.
        /// </summary>
        public class IDbDataParameter
        {
            /// <summary>
            /// The explicit public parameterless constructor lets the SOAP serializer create
            /// instances when reading a request.
            /// </summary>
            public IDbDataParameter()
            {

            }

            public System.Data.DbType DbType
            {
                get;
                set;
            }

            public System.Data.ParameterDirection Direction
            {
                get;
                set;
            }

            public Boolean IsNullable
            {
                get;
                set;
            }

            public String ParameterName
            {
                get;
                set;
            }

            public String SourceColumn
            {
                get;
                set;
            }

            public object Value
            {
                get;
                set;
            }

            public byte Precision
            {
                get;
                set;
            }

            public byte Scale
            {
                get;
                set;
            }

            public int Size
            {
                get;
                set;
            }
        }
    }
}
