/*
 * Keeps base-data tables and small status flags in HttpRuntime.Cache. Every key is suffixed with
 * swq.Partition, and entries expire 30 minutes after insertion. Get loads a table through
 * pi.db.getDT on a miss and sets its primary key, which Rows.Find depends on later. The Fill
 * overloads then give callers filtered, ordered copies with an optional leading placeholder row,
 * so the cached object itself is never bound or changed. The flag properties and methods each read
 * the database once on a miss and are then set or cleared by callers when the underlying tables
 * change. RemoveCache also drops the LastBaseDbDate stamp, so clients can tell that base data
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace VELLEREN
{
    public static partial class swq
    {
        /// <summary>
        /// 缓存的基础数据表（校区、员工、教室、课程……）。键为“ca表名”加站点分区，数据改动后以 RemoveCache 清除。
        /// 返回的表是缓存中的同一个对象：列表控件请经 Fill 取副本。
        /// </summary>
        public static class Cache
        {
            #region 缓存读写

            /// <summary>
            /// 缓存时间（分钟）
            /// </summary>
            private const int Minutes = 30;

            /// <summary>
            /// 取缓存的表，没有时执行 SQL 并以 KeyField 为主键缓存
            /// </summary>
            private static DataTable Get(string key, string sql, string KeyField)
            {
                // The partition suffix keeps each partition's entries apart. Callers pass only the
                // bare name, such as "caSchool".
                string k = key + swq.Partition;
                DataTable dt = HttpRuntime.Cache[k] as DataTable;
                if (dt == null)
                {
                    dt = pi.db.getDT(sql);
                    // A null query result yields a fresh empty table that is not cached, so the
                    // next call queries again.
                    if (dt == null) return new DataTable();
                    // The primary key is set only when the column exists. Setting it throws if the
                    // column holds duplicate values. It enables the Rows.Find lookups in
                    // SchoolCourses and SMSEvent.
                    if (!string.IsNullOrEmpty(KeyField) && dt.Columns.Contains(KeyField))
                    {
                        dt.PrimaryKey = new DataColumn[] { dt.Columns[KeyField] };
                    }
                    // The expiry is absolute, not sliding. A database change made without
                    // RemoveCache therefore appears here at most 30 minutes later.
                    HttpRuntime.Cache.Insert(k, dt, null, DateTime.Now.AddMinutes(Minutes), System.Web.Caching.Cache.NoSlidingExpiration);
                }
                return dt;
            }

            /// <summary>
            /// 清除一个缓存（如 "caSchool"）
            /// </summary>
            public static void RemoveCache(string key)
            {
                HttpRuntime.Cache.Remove(key + swq.Partition);
                // Removing the stamp makes the next read of LastBaseDbDate return the current
                // time, which marks the base data as changed.
                HttpRuntime.Cache.Remove("caLastBaseDbDate" + swq.Partition);
            }

            /// <summary>
            /// 清除一个用户的权限缓存
            /// </summary>
            public static void RemoveUserPurviewCache(int UserID)
            {
                PurviewData.RemoveCache(UserID);
            }

            /// <summary>
            /// 清除全部用户的权限缓存
            /// </summary>
            public static void RemoveUserPurviewCache()
            {
                // -1 is the value passed here for the all-users case, where the other overload
                // passes a single user's id.
                PurviewData.RemoveCache(-1);
            }

            /// <summary>
            /// 缓存的键名（RemoveCache 所用）
            /// </summary>
            public static class KeyName
            {
                /// <summary>
                /// Matches the key used by GetDictionary, so RemoveCache(KeyName.caDictionary)
                /// clears the dictionary table.
                /// </summary>
                public const string caDictionary = "caDictionary";
            }

            #endregion

            #region 列表数据源

            /// <summary>
            /// 表的副本
            /// </summary>
            public static DataTable Fill(DataTable dt)
            {
                return Fill(dt, null, null);
            }

            /// <summary>
            /// 表的副本，FirstItem 不为空时在最前加一行（文字列为 FirstItem，数字列为 0），如“请选择”
            /// </summary>
            public static DataTable Fill(DataTable dt, string FirstItem)
            {
                return Fill(dt, null, FirstItem);
            }

            /// <summary>
            /// 按 Filter 筛选出的副本，FirstItem 不为空时在最前加一行（文字列为 FirstItem，数字列为 0）
            /// </summary>
            public static DataTable Fill(DataTable dt, string Filter, string FirstItem)
            {
                return Fill(dt, Filter, null, FirstItem);
            }

            /// <summary>
            /// 按 Filter 筛选、按 Sort 排序的副本，FirstItem 不为空时在最前加一行
            /// </summary>
            public static DataTable Fill(DataTable dt, string Filter, string Sort, string FirstItem)
            {
                // Clone copies only the schema, including the primary key, so the result is a
                // separate table. ImportRow below copies the rows rather than sharing them.
                DataTable r = dt.Clone();
                // Empty strings are turned into null so that Select applies no filter or no sort.
                // Select(null, null) returns every row.
                DataRow[] rows = dt.Select(string.IsNullOrEmpty(Filter) ? null : Filter, string.IsNullOrEmpty(Sort) ? null : Sort);
                if (string.IsNullOrEmpty(Sort))
                {
                    // 不给 Sort 时 Select 按主键排：改按表中的次序（缓存 SQL 的 order by Orders，即列表页上移下移所排）
                    HashSet<DataRow> found = new HashSet<DataRow>(rows);
                    List<DataRow> inOrder = new List<DataRow>();
                    // The HashSet keeps this pass linear. The filtered rows are re-emitted in the
                    // cached table's order, which is its SQL order. For example, if the table
                    // order is A (key 3), B (key 1), Select returns B, A, and this loop restores
                    // A, B.
                    foreach (DataRow dr in dt.Rows) if (found.Contains(dr)) inOrder.Add(dr);
                    rows = inOrder.ToArray();
                }
                if (!string.IsNullOrEmpty(FirstItem))
                {
                    DataRow first = r.NewRow();
                    foreach (DataColumn c in r.Columns)
                    {
                        // In the placeholder row, text columns get FirstItem, numeric columns get
                        // 0 and bool columns get false. Other types, such as DateTime, stay
                        // DBNull. For a table (CourseID int, CourseName string), the first row
                        // becomes (0, FirstItem).
                        if (c.DataType == typeof(string)) first[c] = FirstItem;
                        else if (c.DataType == typeof(int) || c.DataType == typeof(long) || c.DataType == typeof(short) || c.DataType == typeof(decimal) || c.DataType == typeof(double) || c.DataType == typeof(byte)) first[c] = 0;
                        else if (c.DataType == typeof(bool)) first[c] = false;
                    }
                    // The placeholder is added before the imported rows, so it is always the first
                    // row.
                    r.Rows.Add(first);
                }
                foreach (DataRow dr in rows) r.ImportRow(dr);
                return r;
            }

            /// <summary>
            /// 当前用户所在校区的员工（全局时为全部员工）
            /// </summary>
            public static DataTable FillSchoolUsers(UserInfo ui, string Filter)
            {
                return FillSchoolUsers(ui.SchoolID, Filter, null);
            }

            /// <summary>
            /// 当前用户所在校区的员工（全局时为全部员工）
            /// </summary>
            public static DataTable FillSchoolUsers(UserInfo ui, string Filter, string FirstItem)
            {
                return FillSchoolUsers(ui.SchoolID, Filter, FirstItem);
            }

            /// <summary>
            /// 某校区的员工（0 为全部员工），只含未锁定的
            /// </summary>
            public static DataTable FillSchoolUsers(int SchoolID, string Filter, string FirstItem)
            {
                // Only unlocked staff are included. A school id above 0 narrows to that school.
                // The caller's filter is wrapped in parentheses so an "or" inside it cannot escape
                // the "and". Example: SchoolID 2 with Filter "UserGroupID = 5" gives "LockState =
                // 1 and SchoolID = 2 and (UserGroupID = 5)".
                string f = "LockState = 1";
                if (SchoolID > 0) f += " and SchoolID = " + SchoolID;
                if (!string.IsNullOrEmpty(Filter)) f += " and (" + Filter + ")";
                return Fill(GetUsers(), f, FirstItem);
            }

            /// <summary>
            /// 当前用户所在校区开设的课程
            /// </summary>
            public static DataTable FillSchoolCourses(UserInfo ui, string Filter, string FirstItem)
            {
                return FillSchoolCourses(ui.SchoolID, Filter, FirstItem);
            }

            /// <summary>
            /// 某校区开设的课程（School.Courses 所列；0 或未列时为全部课程），只含未锁定的
            /// </summary>
            public static DataTable FillSchoolCourses(int SchoolID, string Filter, string FirstItem)
            {
                string f = "LockState = 1";
                string ids = SchoolCourses(SchoolID);
                // An empty id list, meaning school 0 or no Courses set, leaves the course list
                // unrestricted.
                if (ids != "") f += " and CourseID in (" + ids + ")";
                if (!string.IsNullOrEmpty(Filter)) f += " and (" + Filter + ")";
                return Fill(GetCourse(), f, FirstItem);
            }

            /// <summary>
            /// 当前用户所在校区开设课程的课程类别
            /// </summary>
            public static DataTable FillSchoolCourseType(UserInfo ui, string Filter, string FirstItem)
            {
                return FillSchoolCourseType(ui.SchoolID, Filter, FirstItem);
            }

            /// <summary>
            /// 某校区开设课程的课程类别（0 为全部类别）
            /// </summary>
            public static DataTable FillSchoolCourseType(int SchoolID, string Filter, string FirstItem)
            {
                // No LockState condition is needed here because GetCourseType already holds only
                // enabled types.
                string f = "";
                string ids = SchoolCourses(SchoolID);
                if (ids != "")
                {
                    StringID types = new StringID();
                    // Collects each distinct CourseTypeID of the school's listed courses in
                    // types.Items, which types.Ids then writes into the filter.
                    foreach (DataRow dr in GetCourse().Select("CourseID in (" + ids + ")"))
                    {
                        int t = Convert.ToInt32(dr["CourseTypeID"]);
                        if (!types.Items.Contains(t)) types.Items.Add(t);
                    }
                    // If none of the listed ids matches a course, the filter "CourseTypeID = -1"
                    // returns no types instead of falling back to all of them. Only the FirstItem
                    // row is then returned.
                    f = types.Items.Count > 0 ? "CourseTypeID in (" + types.Ids + ")" : "CourseTypeID = -1";
                }
                // " and " is inserted only when a type filter already exists. Otherwise the
                // caller's filter stands alone in parentheses.
                if (!string.IsNullOrEmpty(Filter)) f += (f == "" ? "" : " and ") + "(" + Filter + ")";
                return Fill(GetCourseType(), f, FirstItem);
            }

            /// <summary>
            /// 校区开设的课程编号（逗号分隔，校区 0 或未设置时为空）
            /// </summary>
            private static string SchoolCourses(int SchoolID)
            {
                // A school id of 0 or less means no restriction, which callers detect as an empty
                // string.
                if (SchoolID <= 0) return "";
                // Rows.Find depends on the SchoolID primary key set in Get. A missing school or a
                // missing Courses column returns "".
                DataRow dr = GetSchool().Rows.Find(SchoolID);
                if (dr == null || !dr.Table.Columns.Contains("Courses")) return "";
                // Leading and trailing commas are trimmed first. For example, ",3,7," becomes
                // "3,7" before it is handed to StringID.
                StringID ids = new StringID(dr["Courses"].ToString().Trim(','));
                return ids.Ids;
            }

            #endregion

            #region 基础数据表

            /// <summary>
            /// 校区
            /// </summary>
            public static DataTable GetSchool()
            {
                return Get("caSchool", "select * from School order by Orders", "SchoolID");
            }

            /// <summary>
            /// 员工
            /// </summary>
            public static DataTable GetUsers()
            {
                // Staff are ordered by UserID rather than Orders, and Fill keeps that order.
                return Get("caUsers", "select * from Users order by UserID", "UserID");
            }

            /// <summary>
            /// 员工组
            /// </summary>
            public static DataTable GetUserGroup()
            {
                return Get("caUserGroup", "select UserGroupID, UserGroupName, Orders from UserGroup order by Orders", "UserGroupID");
            }

            /// <summary>
            /// 教室
            /// </summary>
            public static DataTable GetClassroom()
            {
                return Get("caClassroom", "select * from Classroom order by Orders", "ClassroomID");
            }

            /// <summary>
            /// 广告媒体
            /// </summary>
            public static DataTable GetMedia()
            {
                return Get("caMedia", "select * from Media order by Orders", "MediaID");
            }

            /// <summary>
            /// 仓库
            /// </summary>
            public static DataTable GetStoreroom()
            {
                return Get("caStoreroom", "select * from Storeroom order by Orders", "StoreroomID");
            }

            /// <summary>
            /// 收费方式
            /// </summary>
            public static DataTable GetPayMethod()
            {
                return Get("caPayMethod", "select * from PayMethod order by Orders", "PayMethodID");
            }

            /// <summary>
            /// 课程
            /// </summary>
            public static DataTable GetCourse()
            {
                return Get("caCourse", "select * from Course order by Orders", "CourseID");
            }

            /// <summary>
            /// 课程类别（只含启用的；校区课程列表把不在其中的类别显示为已禁用）
            /// </summary>
            public static DataTable GetCourseType()
            {
                // Only enabled types are cached, so disabled types are absent from every list
                // built from this table.
                return Get("caCourseType", "select * from CourseType where LockState = 1 order by Orders", "CourseTypeID");
            }

            /// <summary>
            /// 咨询课程
            /// </summary>
            public static DataTable GetPotCourse()
            {
                return Get("caPotCourse", "select * from PotCourse order by Orders", "CourseID");
            }

            /// <summary>
            /// 客户状态
            /// </summary>
            public static DataTable GetStatus()
            {
                return Get("caStatus", "select * from Status order by Orders", "StatusID");
            }

            /// <summary>
            /// 客户状态原因
            /// </summary>
            public static DataTable GetStatusReason()
            {
                return Get("caStatusReason", "select * from StatusReason order by Orders", "StatusReasonID");
            }

            /// <summary>
            /// 产品分类（只含启用的；商品列表把不在其中的分类显示为已禁用）
            /// </summary>
            public static DataTable GetCommodityType()
            {
                return Get("caCommodityType", "select * from CommodityType where LockState = 1 order by Orders", "CommodityTypeID");
            }

            /// <summary>
            /// 产品单位
            /// </summary>
            public static DataTable GetUnit()
            {
                return Get("caUnit", "select * from Unit order by Orders", "UnitID");
            }

            /// <summary>
            /// 供应商
            /// </summary>
            public static DataTable GetProvider()
            {
                return Get("caProvider", "select * from Provider order by Orders", "ProviderID");
            }

            /// <summary>
            /// 学员角色
            /// </summary>
            public static DataTable GetStuRole()
            {
                return Get("caStuRole", "select * from StuRole order by Orders", "StuRoleID");
            }

            /// <summary>
            /// 上课时间段
            /// </summary>
            public static DataTable GetPeriodTime()
            {
                return Get("caPeriodTime", "select * from PeriodTime order by Orders", "PeriodTimeID");
            }

            /// <summary>
            /// 上课时间段分组
            /// </summary>
            public static DataTable GetPeriodTimeGroup()
            {
                return Get("caPeriodTimeGroup", "select * from PeriodTimeGroup order by Orders", "PeriodTimeGroupID");
            }

            /// <summary>
            /// 辅料单位
            /// </summary>
            public static DataTable GetOtherFeeUnit()
            {
                return Get("caOtherFeeUnit", "select * from OtherFeeUnit order by Orders", "OtherFeeUnitID");
            }

            /// <summary>
            /// 系统计价单位（UnitType 1 课程、2 收费项目）
            /// </summary>
            public static DataTable GetSysUnit()
            {
                return Get("caSysUnit", "select * from SysUnit order by Orders", "UnitID");
            }

            /// <summary>
            /// 收费项目：其它收费（OtherFee，旧名 FeeItem；消费明细中杂费的 ProductID 为 OtherFeeID），列名按旧名
            /// </summary>
            public static DataTable GetFeeItem()
            {
                // Columns are aliased to the FeeItem names and the key is the alias FeeItemID. The
                // cache name is "caOtherFee", which is what RemoveCache must be given.
                return Get("caOtherFee", "select OtherFeeID as FeeItemID, OtherFeeName as FeeItemName, Price, Orders, LockState, QType as QuantifiedType from OtherFee order by Orders", "FeeItemID");
            }

            /// <summary>
            /// 帐户
            /// </summary>
            public static DataTable GetAccount()
            {
                return Get("caAccount", "select * from Account order by Orders", "AccountID");
            }

            /// <summary>
            /// 账目分类
            /// </summary>
            public static DataTable GetIncomeClass()
            {
                return Get("caIncomeClass", "select * from IncomeClass order by Orders", "IncomeClassID");
            }

            /// <summary>
            /// 奖罚类型
            /// </summary>
            public static DataTable GetReward()
            {
                return Get("caReward", "select * from Reward order by Orders", "RewardID");
            }

            /// <summary>
            /// 短信事件
            /// </summary>
            public static DataTable GetSendEvent()
            {
                // SMSEvent finds rows here by SendEventID, using the enum value as the key.
                return Get("caSendEvent", "select * from SendEvent order by SendEventID", "SendEventID");
            }

            /// <summary>
            /// 字典（全部类别）
            /// </summary>
            public static DataTable GetDictionary()
            {
                return Get("caDictionary", "select * from Dictionary order by DictionaryType, Orders", "DictionaryID");
            }

            /// <summary>
            /// 某类别的字典
            /// </summary>
            public static DataTable GetDictionary(int DictionaryType)
            {
                // Returns a filtered copy of the one cached dictionary table, so each type costs
                // no extra query.
                return Fill(GetDictionary(), "DictionaryType = " + DictionaryType, null);
            }

            /// <summary>
            /// 假日：每个假日从开始日到结束日（无结束日时只是开始日）的每一天
            /// </summary>
            public static List<DateTime> GetHoliday()
            {
                List<DateTime> r = new List<DateTime>();
                // The list is rebuilt on every call from the cached table. Only the table is
                // cached, not the day list.
                foreach (DataRow dr in Get("caHoliday", "select * from Holiday order by StartDate", "HolidayID").Rows)
                {
                    DateTime d = Convert.ToDateTime(dr["StartDate"]).Date;
                    // A missing or non-date EndDate counts as a one-day holiday. An end date
                    // before the start date adds no days. For example, a start of day 1 and an end
                    // of day 3 adds three entries.
                    DateTime end = dr["EndDate"] is DateTime ? ((DateTime)dr["EndDate"]).Date : d;
                    for (; d <= end; d = d.AddDays(1)) r.Add(d);
                }
                return r;
            }

            #endregion

            #region 短信、微信与查询

            /// <summary>
            /// 短信队列中是否有已到发送时间的短信（键 caExistSMS；发出一批后与事件时钟每分钟清除）
            /// </summary>
            public static bool ExistSMS
            {
                get
                {
                    string k = "caExistSMS" + swq.Partition;
                    object o = HttpRuntime.Cache[k];
                    if (o == null)
                    {
                        // Counts queued messages whose send time is at or before cDateTime.Now.
                        // Only the yes/no result is cached, for at most 30 minutes.
                        o = pi.db.getInt("select count(*) from Sending where DateAndTime <= @Now", true,
                            pi.db.Param("@Now", System.Data.OleDb.OleDbType.DBTimeStamp, cDateTime.Now)) > 0;
                        HttpRuntime.Cache.Insert(k, o, null, DateTime.Now.AddMinutes(Minutes), System.Web.Caching.Cache.NoSlidingExpiration);
                    }
                    return (bool)o;
                }
            }

            /// <summary>
            /// 异步任务队列 AsynUpdate 中是否有任务（键 caExistAsynData）；入队时设为 true，取空一批时设为 false
            /// </summary>
            public static bool ExistAsynData
            {
                get
                {
                    object o = HttpRuntime.Cache["caExistAsynData" + swq.Partition];
                    if (o == null)
                    {
                        o = pi.db.getInt("select count(*) from AsynUpdate") > 0;
                        // On a miss the database answer is stored through the setter, so it gets
                        // the same 30-minute expiry as an explicit set.
                        ExistAsynData = (bool)o;
                    }
                    return (bool)o;
                }
                set
                {
                    HttpRuntime.Cache.Insert("caExistAsynData" + swq.Partition, value, null, DateTime.Now.AddMinutes(Minutes), System.Web.Caching.Cache.NoSlidingExpiration);
                }
            }

            /// <summary>
            /// 最后登记人脸的时间（键 caLastFaceDate；人脸变动后清除）；没有人脸日志时为 DateTime.MinValue
            /// </summary>
            public static DateTime LastFaceDate
            {
                // An empty FaceLog makes the max query return no date, which LastLogDate turns
                // into DateTime.MinValue.
                get { return LastLogDate("caLastFaceDate", "select max(DateAndTime) from FaceLog"); }
            }

            /// <summary>
            /// 最后登记指纹的时间（键 caLastFingerDate；指纹变动后清除）
            /// </summary>
            public static DateTime LastFingerDate
            {
                get { return LastLogDate("caLastFingerDate", "select max(DateAndTime) from FingerLog"); }
            }

            /// <summary>
            /// 基础数据（校区、课程、媒体、状态……）最后更新的时间：RemoveCache 清除基础数据缓存时一并清除，再读时取当前时间
            /// </summary>
            public static DateTime LastBaseDbDate
            {
                get
                {
                    string k = "caLastBaseDbDate" + swq.Partition;
                    object o = HttpRuntime.Cache[k];
                    if (o == null)
                    {
                        o = cDateTime.Now;
                        // This entry has no expiry. The stamp is the time of the first read after
                        // a clear and stays until RemoveCache removes it or the runtime evicts it.
                        HttpRuntime.Cache.Insert(k, o);
                    }
                    return (DateTime)o;
                }
            }

            /// <summary>
            /// 某人（UserType：1 学员、3 用户）是否有待取的推送消息（键 caAppUser；排队新消息时清除）
            /// </summary>
            public static bool ExistAppUser(int UserID, int UserType)
            {
                string k = AppUserKey(UserID, UserType);
                object o = HttpRuntime.Cache[k];
                if (o == null)
                {
                    // The pending count is per recipient id and type, so each person's flag is
                    // cached under its own key.
                    o = pi.db.getInt("select count(*) from AppSending where ToID = @ToID and ToType = @ToType", true,
                        pi.db.Param("@ToID", System.Data.OleDb.OleDbType.Integer, UserID), pi.db.Param("@ToType", System.Data.OleDb.OleDbType.Integer, UserType)) > 0;
                    HttpRuntime.Cache.Insert(k, o, null, DateTime.Now.AddMinutes(Minutes), System.Web.Caching.Cache.NoSlidingExpiration);
                }
                return (bool)o;
            }

            /// <summary>
            /// 记下某人的推送消息已取完
            /// </summary>
            public static void DelAppUser(int UserID, int UserType)
            {
                // Stores false instead of removing the key, so later checks skip the database
                // until the entry expires or is cleared.
                HttpRuntime.Cache.Insert(AppUserKey(UserID, UserType), false, null, DateTime.Now.AddMinutes(Minutes), System.Web.Caching.Cache.NoSlidingExpiration);
            }

            internal static string AppUserKey(int UserID, int UserType)
            {
                // The "_" keeps type and id apart. Type 1, id 23 gives "caAppUser1_23", while type
                // 12, id 3 gives "caAppUser12_3".
                return "caAppUser" + UserType + "_" + UserID + swq.Partition;
            }

            private static DateTime LastLogDate(string key, string sql)
            {
                string k = key + swq.Partition;
                object o = HttpRuntime.Cache[k];
                if (o == null)
                {
                    object v = pi.db.getValue(sql);
                    DateTime d;
                    // A DateTime result is used as is, otherwise the text is parsed. Null or
                    // unparsable values become DateTime.MinValue, and that is cached too, so no
                    // recheck happens for 30 minutes.
                    o = v is DateTime ? (DateTime)v : (v != null && DateTime.TryParse(v.ToString(), out d) ? d : DateTime.MinValue);
                    HttpRuntime.Cache.Insert(k, o, null, DateTime.Now.AddMinutes(Minutes), System.Web.Caching.Cache.NoSlidingExpiration);
                }
                return (DateTime)o;
            }

            /// <summary>
            /// 微信提醒设置（以 RemindID 为主键）
            /// </summary>
            public static DataTable GetWXRemind()
            {
                return Get("caWXRemind", "select * from wx_Remind order by RemindID", "RemindID");
            }

            /// <summary>
            /// 公众号的模板消息，键为模板编号；取不到时只有键 "error"。学校公众号（wx 为 2）读本号的模板，否则读厂商平台的
            /// </summary>
            public static Dictionary<string, weixin.TemplateClass> GetWXTemplate()
            {
                string k = "caWXTemplate" + swq.Partition;
                Dictionary<string, weixin.TemplateClass> d = HttpRuntime.Cache[k] as Dictionary<string, weixin.TemplateClass>;
                if (d == null)
                {
                    // The argument is true only when swq.wx equals swq.WX模式.微信企业版.
                    d = weixinAPI.Template.GetTemplateList(swq.wx == swq.WX模式.微信企业版);
                    // A result with "error" is returned but not cached, so the next call fetches
                    // again.
                    if (!d.ContainsKey("error"))
                    {
                        HttpRuntime.Cache.Insert(k, d, null, DateTime.Now.AddMinutes(Minutes), System.Web.Caching.Cache.NoSlidingExpiration);
                    }
                }
                return d;
            }

            /// <summary>
            /// 课程的阶梯价与套餐价（CoursePriceName 为空的是按数量的阶梯价，EndAmount 为 0 不设上限；SchoolID 为 0 的各校通用）
            /// </summary>
            public static DataTable GetCoursePrice()
            {
                // Rows are ordered by course, then school, then StartAmount, so each course's
                // tiers come together in ascending order.
                return Get("caCoursePrice", "select * from CoursePrice order by CourseID, SchoolID, StartAmount", "CoursePriceID");
            }

            /// <summary>
            /// 工作台提醒（启用的）
            /// </summary>
            public static DataTable GetReminder()
            {
                return Get("caReminder", "select * from Reminder where LockState = 1 order by Orders, ReminderID", "ReminderID");
            }

            /// <summary>
            /// 启用的自定义查询（锁定的不上菜单），按查询管理中上移下移所排的次序
            /// </summary>
            public static DataTable GetSearch()
            {
                return Get("caSearch", "select * from Search where LockState = 1 order by Orders, SearchID", "SearchID");
            }

            /// <summary>
            /// 设给某部门（SetGroup 为以逗号分隔的部门编号，见 DataGroupType）的自定义查询
            /// </summary>
            public static DataTable GetSearch(int DataGroup)
            {
                DataTable all = GetSearch();
                DataTable dt = all.Clone();
                string g = DataGroup.ToString();
                foreach (DataRow dr in all.Rows)
                {
                    // Matching is on exact comma-separated tokens. Group 1 matches "1,12" but not
                    // "12,21". A token with spaces such as " 2" does not match 2.
                    if (Array.IndexOf(Convert.ToString(dr["SetGroup"]).Split(','), g) >= 0)
                    {
                        dt.ImportRow(dr);
                    }
                }
                return dt;
            }

            #endregion

            #region 打印队列
            /// <summary>
            /// 某校区某类型（0 为任意类型）的打印队列中是否有文档（键 caPrintFiles_校区；打印客户端轮询，提交时置位，取走后清除再从 Printing 表读）
            /// </summary>
            public static bool ExistPrintFiles(int SchoolID, int DocType)
            {
                // There is one cached dictionary per school, mapping DocType to a has-files flag.
                // Concurrent requests mutate it in place, hence the locks.
                string k = "caPrintFiles_" + SchoolID + swq.Partition;
                Dictionary<int, bool> d = HttpRuntime.Cache[k] as Dictionary<int, bool>;
                if (d == null)
                {
                    d = new Dictionary<int, bool>();
                    HttpRuntime.Cache.Insert(k, d, null, DateTime.Now.AddMinutes(Minutes), System.Web.Caching.Cache.NoSlidingExpiration);
                }
                lock (d)
                {
                    bool b;
                    if (!d.TryGetValue(DocType, out b))
                    {
                        // A document type not yet in the dictionary is read from the Printing
                        // table once and remembered.
                        b = db.Print.GetPrinting(SchoolID, DocType).Rows.Count > 0;
                        d[DocType] = b;
                    }
                    return b;
                }
            }

            /// <summary>
            /// 提交了一个文档到打印队列
            /// </summary>
            public static void AddPrintFiles(int SchoolID, int DocType)
            {
                // Called first so that the school's dictionary exists in the cache. If the entry
                // is evicted before the next line reads it, nothing is recorded and the next check
                // reads the table.
                ExistPrintFiles(SchoolID, DocType);
                Dictionary<int, bool> d = HttpRuntime.Cache["caPrintFiles_" + SchoolID + swq.Partition] as Dictionary<int, bool>;
                if (d == null) return;
                lock (d)
                {
                    d[DocType] = true;
                    // Both the specific type and type 0, meaning any type, are marked, so clients
                    // polling either one see the new document.
                    d[0] = true;
                }
            }

            /// <summary>
            /// 打印客户端取走了文档：清除该校区的标记，下次从 Printing 表读
            /// </summary>
            public static void DelPrintFiles(int SchoolID, int DocType)
            {
                // Removes the whole school's dictionary, covering every type, so each type is read
                // again from Printing on its next check.
                HttpRuntime.Cache.Remove("caPrintFiles_" + SchoolID + swq.Partition);
            }
            #endregion
        }

        public static partial class Web
        {
            #region 短信事件
            /// <summary>
            /// 短信事件是否启用：短信开启，且事件在 SendEvent 表中、LockState 为 1
            /// </summary>
            public static bool SMSEvent(VELLEREN.SMSEvent e)
            {
                // When SMS is off, the result is false without consulting SendEvent.
                if (!swq.SMSState) return false;
                // Rows.Find uses the SendEventID primary key set by Get. An event with no row
                // counts as disabled.
                System.Data.DataRow dr = swq.Cache.GetSendEvent().Rows.Find((int)e);
                return dr != null && Convert.ToInt32(dr["LockState"]) == 1;
            }
            #endregion
        }
    }
}
