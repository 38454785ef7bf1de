/*
 * Exposes site settings as static properties read from appSettings in the root Web.config. Every
 * read goes through GetSetting, which reloads the cached WebConfig whenever the file's path or
 * last-write time changes, so edits apply on the next read. Typed helpers parse the raw text and
 * return the property's default when the key is missing or the value does not parse. The licence
 * properties return fixed values from Licence rather than from settings. The environment
 * properties derive paths and request facts from HttpRuntime and the current HttpContext.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Web;

namespace VELLEREN
{
    /// <summary>
    /// 站点设置：读取 Web.config 的 appSettings（由 WebConfig 写入的设置页面修改），未设置时取默认值。
    /// 版本类型与学员、班级、校区数量上限来自授权状态，不是设置。
    /// </summary>
    public static partial class swq
    {
        #region 读取设置
        /// <summary>
        /// Makes the reload check and the three assignments to webconfig, configPath and configTime
        /// a single step for concurrent callers of GetSetting.
        /// </summary>
        static readonly object configLock = new object();
        /// <summary>
        /// Path the cached webconfig was loaded from. It is compared on every read, so a changed
        /// root path forces a reload.
        /// </summary>
        static string configPath;
        /// <summary>
        /// UTC last-write time of the file when it was loaded. Any difference, earlier or later,
        /// triggers a reload.
        /// </summary>
        static DateTime configTime;

        /// <summary>
        /// 已读入的站点配置文件；置为 null 时下次读取设置会重新载入。
        /// </summary>
        public static WebConfig webconfig;

        /// <summary>
        /// 返回站点根目录的 Web.config 路径
        /// </summary>
        public static string GetRootConfigPath()
        {
            // SystemPhysicalPath always ends with a separator, and Path.Combine joins it with the
            // file name.
            return System.IO.Path.Combine(SystemPhysicalPath, "Web.config");
        }

        /// <summary>
        /// 取得 appSettings 中的设置值，没有此设置时返回 null
        /// </summary>
        /// <param name="key">设置名</param>
        internal static string GetSetting(string key)
        {
            // The config is captured under the lock and used after it, so the key lookup itself
            // runs without holding the lock.
            WebConfig config = null;
            lock (configLock)
            {
                string path = GetRootConfigPath();
                // When the root Web.config is missing, the cache is left untouched and the method
                // falls back below.
                if (File.Exists(path))
                {
                    DateTime time = File.GetLastWriteTimeUtc(path);
                    // Reloads on first use, after webconfig has been set to null, when the root
                    // path changes, or when the file has been rewritten.
                    if (webconfig == null || path != configPath || time != configTime)
                    {
                        // Builds a fresh WebConfig from the file. Callers that already captured
                        // the old instance finish their lookup with it.
                        webconfig = new WebConfig(path);
                        configPath = path;
                        configTime = time;
                    }
                    // Stays null only when the file is missing, which routes the call to the
                    // fallback below.
                    config = webconfig;
                }
            }
            if (config != null)
            {
                // A key absent from the file gives null, which the typed readers turn into their
                // defaults.
                return config.GetAppSettings(key);
            }
            // 站点外（如测试中自建的 HttpContext）没有站点配置可读
            if (HttpRuntime.AppDomainAppVirtualPath == null && HttpContext.Current != null) return null;
            // ConfigurationManager.AppSettings reads the running process's own configuration file,
            // for example a test runner's.
            System.Collections.Specialized.NameValueCollection settings = ConfigurationManager.AppSettings;
            return settings == null ? null : settings[key];
        }

        /// <summary>
        /// Null means the key is absent. A key present with an empty value returns empty text, not
        /// def.
        /// </summary>
        static string GetString(string key, string def)
        {
            string value = GetSetting(key);
            return value == null ? def : value;
        }

        /// <summary>
        /// Trims and parses with the current culture. A missing key, empty text, or text such as
        /// 2.5 or abc gives def, while " 42 " gives 42.
        /// </summary>
        static int GetInt(string key, int def)
        {
            int value;
            return int.TryParse((GetSetting(key) ?? "").Trim(), out value) ? value : def;
        }

        /// <summary>
        /// Parses with the invariant culture, so a dot is the decimal point whatever the server
        /// culture. NumberStyles.Number allows a sign, surrounding spaces and a decimal point, but
        /// not an exponent.
        /// </summary>
        static decimal GetDecimal(string key, decimal def)
        {
            decimal value;
            return decimal.TryParse((GetSetting(key) ?? "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : def;
        }

        /// <summary>
        /// NumberStyles.Float accepts an exponent, so 1e3 gives 1000. It allows no thousands
        /// separator, so 1,440 fails and def is returned.
        /// </summary>
        static double GetDouble(string key, double def)
        {
            double value;
            return double.TryParse((GetSetting(key) ?? "").Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : def;
        }

        /// <summary>
        /// 开关设置：1/true/on 为开，0/false/off 为关
        /// </summary>
        static bool GetBool(string key, bool def)
        {
            // Trimming and lower-casing make TRUE, On and 1 all match. Anything else, such as yes
            // or an empty value, falls through to def.
            string value = (GetSetting(key) ?? "").Trim().ToLower();
            if (value == "1" || value == "true" || value == "on") return true;
            if (value == "0" || value == "false" || value == "off") return false;
            return def;
        }

        /// <summary>
        /// Parses with the current culture's date rules. Absent or unparsable text returns def,
        /// which the time-lock properties set to DateTime.MinValue.
        /// </summary>
        static DateTime GetDateTime(string key, DateTime def)
        {
            DateTime value;
            return DateTime.TryParse((GetSetting(key) ?? "").Trim(), out value) ? value : def;
        }
        #endregion

        #region 授权
        /// <summary>
        /// 授权状态中的值（版本类型、学员数、班级数、校区数上限）。
        /// 授权未核对时按试用版：试用版、15 个学员、5 个班级、1 个校区。
        /// </summary>
        /// <param name="name">VersionType、MaxStudentCount、MaxClassCount 或 SchoolCount</param>
        internal static object Licence(string name)
        {
            // Returns fixed trial values for every recognised name. Callers unbox the result, so
            // each case must keep returning the type its property casts to: VersionType or int.
            switch (name)
            {
                case "VersionType":
                    // The global:: qualification is needed because, inside swq, the name
                    // VersionType resolves to the property of that name rather than the enum.
                    return global::VELLEREN.VersionType.Trial;
                case "MaxStudentCount":
                    return 15;
                case "MaxClassCount":
                    return 5;
                case "SchoolCount":
                    return 1;
                default:
                    // Any other name throws, so a misspelled name fails on its first read instead
                    // of returning a default.
                    throw new ArgumentException(name);
            }
        }

        /// <summary>授权的版本类型</summary>
        public static VersionType VersionType { get { return (VersionType)Licence("VersionType"); } }
        /// <summary>授权的最大学员数</summary>
        public static int MaxStudentCount { get { return (int)Licence("MaxStudentCount"); } }
        /// <summary>授权的最大班级数</summary>
        public static int MaxClassCount { get { return (int)Licence("MaxClassCount"); } }
        /// <summary>授权的最大校区数，0 为不限</summary>
        public static int SchoolCount { get { return (int)Licence("SchoolCount"); } }
        #endregion

        #region 运行环境
        /// <summary>站点虚拟目录，以 / 结尾</summary>
        public static string SystemVirtualPath
        {
            get
            {
                // Outside a hosted application the virtual path is null and the root / is used.
                // For example, /app becomes /app/, while / stays /.
                string path = HttpRuntime.AppDomainAppVirtualPath ?? "/";
                return path.EndsWith("/") ? path : path + "/";
            }
        }

        /// <summary>站点物理目录，以目录分隔符结尾</summary>
        public static string SystemPhysicalPath
        {
            get
            {
                // Falls back to the application domain's base directory when not hosted. A
                // trailing slash or backslash is kept; otherwise the platform separator is
                // appended, so C:\site becomes C:\site\.
                string path = HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory;
                return path.EndsWith("/") || path.EndsWith("\\") ? path : path + System.IO.Path.DirectorySeparatorChar;
            }
        }

        /// <summary>临时文件目录</summary>
        public static string SystemTempPath { get { return SystemPhysicalPath + "Temp/"; } }

        /// <summary>当前请求的协议、主机与端口，如 http://127.0.0.1:8080</summary>
        public static string URLAuthority
        {
            get
            {
                HttpContext context = HttpContext.Current;
                // GetLeftPart(UriPartial.Authority) keeps the scheme, host and any non-default
                // port, and drops the path and query. With no current request the result is empty
                // text.
                return context == null ? "" : context.Request.Url.GetLeftPart(UriPartial.Authority);
            }
        }

        /// <summary>当前请求是否为手机版页面（Mobile 目录下）</summary>
        public static bool Mobile
        {
            get
            {
                HttpContext context = HttpContext.Current;
                // Compares against the virtual root plus Mobile/, ignoring case. With root /app/,
                // the path /app/mobile/a.aspx counts as mobile, but /app/Mobile without the
                // trailing slash does not.
                return context != null && context.Request.Path.StartsWith(SystemVirtualPath + "Mobile/", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>数据库类型</summary>
        public static DatabaseType DatabaseType
        {
            get
            {
                DatabaseType type;
                // Enum.TryParse with ignoreCase accepts any casing of a member name and also
                // numeric text. An empty or unknown setting gives SqlServer.
                return Enum.TryParse(GetString("DatabaseType", ""), true, out type) ? type : DatabaseType.SqlServer;
            }
        }

        /// <summary>运行平台</summary>
        public static SoftRunPlatform SoftRunPlatform
        {
            get
            {
                SoftRunPlatform platform;
                // Uses the same parsing rule as DatabaseType, defaulting to PC.
                return Enum.TryParse(GetString("SoftRunPlatform", ""), true, out platform) ? platform : SoftRunPlatform.PC;
            }
        }

        /// <summary>程序文件版本</summary>
        public static string FileVersion
        {
            // Reads the version of the assembly that defines swq, not a setting.
            get { return typeof(swq).Assembly.GetName().Version.ToString(); }
        }

        /// <summary>学员、潜在学员升级年级的日期（默认每年 9 月 1 日）</summary>
        public static DateTime UpgradeDate
        {
            // The default is rebuilt on every read from the year of cDateTime.Now, so it follows
            // the calendar year when no setting is given.
            get { return GetDateTime("UpgradeDate", new DateTime(cDateTime.Now.Year, 9, 1)); }
        }

        /// <summary>
        /// Holds the last error for callers with no session. It is one field shared by all of them.
        /// </summary>
        static Exception lastError;
        /// <summary>
        /// 最近一次未处理的异常，供错误页显示（有会话时按用户保存）；读出即取走，之后的错误页（如找不到文件）不再显示它
        /// </summary>
        public static Exception LastError
        {
            get
            {
                HttpContext context = HttpContext.Current;
                // The session key carries Partition, so sites sharing a host keep separate errors.
                // A session value that is not an Exception reads as null.
                Exception error = context != null && context.Session != null ? context.Session["LastError" + Partition] as Exception : lastError;
                // Clearing through the setter empties the same store the value came from, so
                // reading takes the error. A second read returns null until a new error is set.
                LastError = null;
                return error;
            }
            set
            {
                HttpContext context = HttpContext.Current;
                // With a session the error is stored per user; otherwise it goes to the shared
                // static field.
                if (context != null && context.Session != null) context.Session["LastError" + Partition] = value;
                else lastError = value;
            }
        }

        /// <summary>厂商服务的媒体消息（运行时保存）</summary>
        public static string MTAD;
        /// <summary>厂商服务消息（运行时保存）</summary>
        public static string SuwangMsg;
        /// <summary>厂商系统消息（运行时保存）</summary>
        public static string SyMsg;
        #endregion

        #region 站点与路径

        /// <summary>分区名，附加在 Cookie、缓存键之后，使同一主机上的多个站点互不干扰</summary>
        public static string Partition { get { return GetString("Partition", ""); } }

        /// <summary>系统名称</summary>
        public static string SystemName { get { return GetString("SystemName", "学校管理系统"); } }

        /// <summary>学校名称</summary>
        public static string SchoolName { get { return GetString("SchoolName", ""); } }

        /// <summary>学校地址</summary>
        public static string Address { get { return GetString("Address", ""); } }

        /// <summary>学校电话</summary>
        public static string Tel { get { return GetString("Tel", ""); } }

        /// <summary>学校传真</summary>
        public static string Fax { get { return GetString("Fax", ""); } }

        /// <summary>学校邮箱</summary>
        public static string Email { get { return GetString("Email", ""); } }

        /// <summary>邮政编码</summary>
        public static string PostCode { get { return GetString("PostCode", ""); } }

        /// <summary>区域（日期、货币格式）</summary>
        public static string Area { get { return GetString("Area", "zh-CN"); } }

        /// <summary>界面语言</summary>
        public static string Language { get { return GetString("Language", "zh-CN"); } }

        /// <summary>学校网站地址</summary>
        public static string SiteUrl { get { return GetString("SiteUrl", ""); } }

        /// <summary>界面主题</summary>
        public static string ThemeName { get { return GetString("ThemeName", "Default"); } }

        /// <summary>登录页标志图片（相对站点根目录）</summary>
        public static string LoginLogo { get { return GetString("LoginLogo", "images/logo.png"); } }

        /// <summary>用户头像目录（相对站点根目录）</summary>
        public static string UserFacePath { get { return GetString("UserFacePath", "UserFace/"); } }

        /// <summary>数据备份目录</summary>
        public static string BackupPath { get { return GetString("BackupPath", "App_Data/Backup/"); } }

        /// <summary>页面字体</summary>
        public static string FontName { get { return GetString("FontName", "宋体"); } }

        /// <summary>页面字号（像素数，页面样式中加 px）</summary>
        public static string FontSize { get { return GetString("FontSize", "12"); } }

        /// <summary>短日期格式</summary>
        public static string ShortDatePattern { get { return GetString("ShortDatePattern", "yyyy-MM-dd"); } }

        /// <summary>长时间格式</summary>
        public static string LongTimePattern { get { return GetString("LongTimePattern", "HH:mm:ss"); } }

        /// <summary>上午标志</summary>
        public static string AMDesignator { get { return GetString("AMDesignator", "上午"); } }

        /// <summary>下午标志</summary>
        public static string PMDesignator { get { return GetString("PMDesignator", "下午"); } }

        /// <summary>货币符号</summary>
        public static string CurrencySymbol { get { return GetString("CurrencySymbol", "￥"); } }

        /// <summary>当前使用的货币符号</summary>
        public static string CurrentCurrencySymbol { get { return GetString("CurrentCurrencySymbol", "￥"); } }

        /// <summary>照片缩略图宽度</summary>
        public static int PicWidth { get { return GetInt("PicWidth", 120); } }

        /// <summary>照片缩略图高度</summary>
        public static int PicHeight { get { return GetInt("PicHeight", 160); } }

        /// <summary>单个上传文件大小上限（MB）</summary>
        public static int UploadTotalSize { get { return GetInt("UploadTotalSize", 2); } }

        /// <summary>是否手工录入编号</summary>
        public static bool CustomID { get { return GetBool("CustomID", false); } }

        /// <summary>编码框是否显示颜色</summary>
        public static bool ColorCode { get { return GetBool("ColorCode", false); } }

        /// <summary>重写表单前是否检查文件存在</summary>
        public static bool JudgeRewriteFileExists { get { return GetBool("JudgeRewriteFileExists", false); } }

        /// <summary>是否启用插件</summary>
        public static bool PlugIns { get { return GetBool("PlugIns", true); } }

        /// <summary>课时包可选的使用范围（逗号分隔：1 本班课程、2 指定课程、3 指定单价）</summary>
        public static StringID StuCourseMode { get { return new StringID(GetString("StuCourseMode", "1,2,3")); } }

        /// <summary>已有学员的班级是否仍可改课程</summary>
        public static bool ChangeClassCourse { get { return GetBool("ChangeClassCourse", false); } }

        /// <summary>教务是否看得到单价、优惠与金额列</summary>
        public static bool AffairsColumnVisible { get { return GetBool("AffairsColumnVisible", true); } }

        /// <summary>退费金额略超（0.1 以内）选班余额时是否自动改为余额</summary>
        public static bool autoChangeMoney { get { return GetBool("autoChangeMoney", true); } }

        /// <summary>资源调试模式</summary>
        public static bool RsDebug { get { return GetBool("RsDebug", false); } }

        #endregion

        #region 版本与运行

        /// <summary>软件名称</summary>
        public static string SoftName { get { return GetString("SoftName", "VELLEREN"); } }

        /// <summary>软件版本号</summary>
        public static decimal Version { get { return GetDecimal("Version", 6.0m); } }

        /// <summary>主版本号</summary>
        public static int MajorVersion { get { return GetInt("MajorVersion", 6); } }

        /// <summary>版本名称</summary>
        public static string VersionName { get { return GetString("VersionName", ""); } }

        /// <summary>版本日期</summary>
        public static string VersionDate { get { return GetString("VersionDate", ""); } }

        /// <summary>版权信息</summary>
        public static string Copyright { get { return GetString("Copyright", ""); } }

        /// <summary>授权主机</summary>
        public static string Host { get { return GetString("Host", ""); } }

        /// <summary>注册序列号</summary>
        public static string SN { get { return GetString("SN", ""); } }

        /// <summary>注册方式</summary>
        public static int RegType { get { return GetInt("RegType", 0); } }

        /// <summary>注册信息是否含端口</summary>
        public static bool IsPort { get { return GetBool("IsPort", false); } }

        /// <summary>设置中的版本类型值（授权核对的输入，授权结果见 VersionType）</summary>
        public static int VersionTypeID { get { return GetInt("VersionTypeID", 0); } }

        /// <summary>SQL Server 版本（2000 及以下用 top 分页）</summary>
        public static int SqlVersion { get { return GetInt("SqlVersion", 2005); } }

        /// <summary>命令超时（秒）</summary>
        public static int CommandTimeout { get { return GetInt("CommandTimeout", 30); } }

        /// <summary>缓存有效时间（分钟）</summary>
        public static int CacheTimeOut { get { return GetInt("CacheTimeOut", 20); } }

        /// <summary>是否运行异步数据队列</summary>
        public static bool AsynCount { get { return GetBool("AsynCount", true); } }

        /// <summary>是否自动备份</summary>
        public static bool autoBackup { get { return GetBool("autoBackup", false); } }

        /// <summary>自动备份间隔（分钟）</summary>
        public static double autoBackupInterval { get { return GetDouble("autoBackupInterval", 1440); } }

        /// <summary>App 消息保留时间（小时）</summary>
        public static int AppCleanupTime { get { return GetInt("AppCleanupTime", 720); } }

        /// <summary>查询最多返回记录数</summary>
        public static int SearchMaxCount { get { return GetInt("SearchMaxCount", 1000); } }

        /// <summary>查询结果显示方式</summary>
        public static int SearchShowType { get { return GetInt("SearchShowType", 0); } }

        /// <summary>分页统计的最大记录数，0 为不限</summary>
        public static int TopLoop { get { return GetInt("TopLoop", 0); } }

        /// <summary>重复提交检测时间（秒）</summary>
        public static int VerifyPostSeconds { get { return GetInt("VerifyPostSeconds", 3); } }

        /// <summary>厂商服务地址</summary>
        public static string SWServiceURL { get { return GetString("SWServiceURL", ""); } }

        /// <summary>云存储服务地址</summary>
        public static string CloudStorageUrl { get { return GetString("CloudStorageUrl", ""); } }

        /// <summary>网上报名协议地址</summary>
        public static string RegAgreementURL { get { return GetString("RegAgreementURL", ""); } }

        /// <summary>打印客户端最低版本</summary>
        public static string ClientControlVersion { get { return GetString("ClientControlVersion", "1.0.0.0"); } }

        /// <summary>打印方式：0 浏览器插件，1 本地打印程序</summary>
        public static VELLEREN.UserCol.PrintType PrintType { get { return (VELLEREN.UserCol.PrintType)GetInt("PrintType", (int)VELLEREN.UserCol.PrintType.LocalBHO); } }

        /// <summary>列表打印的打印模式（交给打印插件的 printmode 参数）</summary>
        public static int PrintMode { get { return GetInt("PrintMode", 0); } }

        /// <summary>报表控件扩展名</summary>
        public static string SilverExtension { get { return GetString("SilverExtension", ".xap"); } }

        /// <summary>是否运行事件提醒时钟</summary>
        public static bool eventClock { get { return GetBool("eventClock", false); } }

        #endregion

        #region 登录与权限

        /// <summary>登录是否需要验证码</summary>
        public static bool ValidateNum { get { return GetBool("ValidateNum", true); } }

        /// <summary>是否允许学员登录</summary>
        public static bool StuLogin { get { return GetBool("StuLogin", true); } }

        /// <summary>是否开启网上报名</summary>
        public static bool NetReg { get { return GetBool("NetReg", false); } }

        /// <summary>是否支持网上报名</summary>
        public static bool SupportNetReg { get { return GetBool("SupportNetReg", false); } }

        /// <summary>API 帐户（禁止以 WEB 方式登录），逗号分隔</summary>
        public static string APIUsers { get { return GetString("APIUsers", ""); } }

        /// <summary>允许调用数据接口的帐户，逗号分隔</summary>
        public static string dbAPIUsers { get { return GetString("dbAPIUsers", ""); } }

        /// <summary>是否只列出本校区用户</summary>
        public static bool FilterUsers { get { return GetBool("FilterUsers", false); } }

        /// <summary>是否显示已锁定的记录</summary>
        public static bool LockedVisible { get { return GetBool("LockedVisible", false); } }

        /// <summary>是否启用高级权限</summary>
        public static bool AdvancedPurview { get { return GetBool("AdvancedPurview", false); } }

        /// <summary>简易模式</summary>
        public static bool SimpleMode { get { return GetBool("SimpleMode", false); } }

        /// <summary>学员默认密码方式</summary>
        public static int StuDefaultPassword { get { return GetInt("StuDefaultPassword", 0); } }

        /// <summary>学员是否可修改手机号</summary>
        public static bool StuEditPhoneNO { get { return GetBool("StuEditPhoneNO", false); } }

        /// <summary>是否启用凭证访问</summary>
        public static bool CertEnabled { get { return GetBool("CertEnabled", false); } }

        /// <summary>凭证适用网络：1 局域网，2 互联网，3 全部</summary>
        public static int CertNet { get { return GetInt("CertNet", 0); } }

        /// <summary>凭证密码</summary>
        public static string CertPwd { get { return GetString("CertPwd", ""); } }

        /// <summary>应用编号</summary>
        public static string myappid { get { return GetString("myappid", ""); } }

        /// <summary>访问令牌校验键</summary>
        public static string AccessTokenKey { get { return GetString("AccessTokenKey", ""); } }

        #endregion

        #region 短信

        /// <summary>短信服务是否开启</summary>
        public static bool SMSState { get { return GetBool("SMSState", false); } }

        /// <summary>是否支持短信</summary>
        public static bool SupportSMS { get { return GetBool("SupportSMS", true); } }

        /// <summary>短信帐号</summary>
        public static string smsAccount { get { return GetString("smsAccount", ""); } }

        /// <summary>短信密码</summary>
        public static string smsPassword { get { return GetString("smsPassword", ""); } }

        /// <summary>短信发送方式</summary>
        public static int smsSendMode { get { return GetInt("smsSendMode", 0); } }

        /// <summary>短信接收方式</summary>
        public static int smsReceiveMode { get { return GetInt("smsReceiveMode", 0); } }

        /// <summary>短信网关地址</summary>
        public static string smsServiceUrl { get { return GetString("smsServiceUrl", ""); } }

        /// <summary>短信签名</summary>
        public static string smsSign { get { return GetString("smsSign", ""); } }

        /// <summary>短信通道</summary>
        public static string smsGangway { get { return GetString("smsGangway", ""); } }

        /// <summary>事件短信模板方式</summary>
        public static int smsEventMB { get { return GetInt("smsEventMB", 0); } }

        /// <summary>每批发送条数</summary>
        public static int smsSendBatchAmount { get { return GetInt("smsSendBatchAmount", 50); } }

        /// <summary>短信网关地址编码</summary>
        public static string smsUrlEncoding { get { return GetString("smsUrlEncoding", "utf-8"); } }

        /// <summary>短信网关成功返回值</summary>
        public static int smsSuccessCode { get { return GetInt("smsSuccessCode", 0); } }

        /// <summary>单条短信最大字数</summary>
        public static int smsMaxLength { get { return GetInt("smsMaxLength", 70); } }

        /// <summary>是否显示发送短信选择框</summary>
        public static bool SMSSelectBox { get { return GetBool("SMSSelectBox", true); } }

        /// <summary>缴费短信模板</summary>
        public static string PaymentSMS { get { return GetString("PaymentSMS", ""); } }

        /// <summary>手工考勤通知方式</summary>
        public static int ManualAttendMessage { get { return GetInt("ManualAttendMessage", 0); } }

        /// <summary>号码分组数量</summary>
        public static int NumGroupCount { get { return GetInt("NumGroupCount", 100); } }

        #endregion

        #region 微信

        /// <summary>微信模式：0 关闭，1 厂商平台，2 学校公众号</summary>
        public static int wx { get { return GetInt("wx", 0); } }

        /// <summary>是否支持微信</summary>
        public static bool SupportWX { get { return GetBool("SupportWX", true); } }

        /// <summary>是否允许学校公众号</summary>
        public static bool SchoolWX { get { return GetBool("SchoolWX", true); } }

        /// <summary>是否发送微信消息</summary>
        public static bool WXMsg { get { return GetBool("WXMsg", false); } }

        /// <summary>微信公众号 AppID</summary>
        public static string wx_appid { get { return GetString("wx_appid", ""); } }

        /// <summary>微信公众号 AppSecret</summary>
        public static string wx_secret { get { return GetString("wx_secret", ""); } }

        /// <summary>微信支付 API 密钥</summary>
        public static string wx_apikey { get { return GetString("wx_apikey", ""); } }

        /// <summary>微信支付商户号</summary>
        public static string wx_mch_id { get { return GetString("wx_mch_id", ""); } }

        /// <summary>微信接口 Token</summary>
        public static string wx_token { get { return GetString("wx_token", ""); } }

        /// <summary>公众号二维码</summary>
        public static string wx_2code { get { return GetString("wx_2code", ""); } }

        /// <summary>公众号二维码说明</summary>
        public static string wx_2coderemark { get { return GetString("wx_2coderemark", ""); } }

        /// <summary>微信 JS-SDK 的 jsapi_ticket 接口地址（如 https://api.weixin.qq.com/cgi-bin/ticket/getticket）；为空时不取 ticket</summary>
        public static string wx_TicketUrl { get { return GetString("wx_TicketUrl", ""); } }

        /// <summary>微信服务器的地址（如 http://127.0.0.1:9）；不为空时 weixinAPI 把 https://*.weixin.qq.com 的调用转到这里</summary>
        public static string wx_ApiUrl { get { return GetString("wx_ApiUrl", ""); } }

        /// <summary>打印单据是否显示二维码</summary>
        public static bool ShowQRCode { get { return GetBool("ShowQRCode", false); } }

        /// <summary>学员是否可微信扫码支付</summary>
        public static bool StuWXSM { get { return GetBool("StuWXSM", false); } }

        /// <summary>学员是否可微信签到</summary>
        public static bool StuWXSignIn { get { return GetBool("StuWXSignIn", false); } }

        /// <summary>学员是否可微信支付</summary>
        public static bool StuWXPay { get { return GetBool("StuWXPay", false); } }

        /// <summary>是否开启微信支付</summary>
        public static bool WXPay { get { return GetBool("WXPay", false); } }

        /// <summary>微信签到方式</summary>
        public static int SignInM { get { return GetInt("SignInM", 0); } }

        #endregion

        #region 支付宝

        /// <summary>是否支持支付宝</summary>
        public static bool SupportZF { get { return GetBool("SupportZF", false); } }

        /// <summary>支付宝合作者身份</summary>
        public static string AlipayPartner { get { return GetString("AlipayPartner", ""); } }

        /// <summary>支付宝安全校验码</summary>
        public static string AlipayKey { get { return GetString("AlipayKey", ""); } }

        /// <summary>支付宝帐户</summary>
        public static string AlipayAccount { get { return GetString("AlipayAccount", ""); } }

        /// <summary>支付宝字符编码</summary>
        public static string AlipayCharset { get { return GetString("AlipayCharset", "utf-8"); } }

        /// <summary>支付宝签名方式</summary>
        public static string AlipaySignType { get { return GetString("AlipaySignType", "MD5"); } }

        /// <summary>支付宝访问模式</summary>
        public static string AlipayTransport { get { return GetString("AlipayTransport", "http"); } }

        #endregion

        #region 时间锁

        /// <summary>财务时间锁（此日期及以前的缴费、单据、收支不能编辑）</summary>
        public static DateTime FinanceTimeLock { get { return GetDateTime("FinanceTimeLock", DateTime.MinValue); } }

        /// <summary>教务时间锁</summary>
        public static DateTime AffairsTimeLock { get { return GetDateTime("AffairsTimeLock", DateTime.MinValue); } }

        /// <summary>学员时间锁</summary>
        public static DateTime StudentTimeLock { get { return GetDateTime("StudentTimeLock", DateTime.MinValue); } }

        /// <summary>课时时间锁</summary>
        public static DateTime LessonTimeTimeLock { get { return GetDateTime("LessonTimeTimeLock", DateTime.MinValue); } }

        /// <summary>考勤时间锁</summary>
        public static DateTime AttendTimeLock { get { return GetDateTime("AttendTimeLock", DateTime.MinValue); } }

        #endregion

        #region 考勤

        /// <summary>班课自动缺勤：1 自动缺勤，2 自动考勤</summary>
        public static int AutoAbsent { get { return GetInt("AutoAbsent", 0); } }

        /// <summary>一对一自动缺勤：1 自动缺勤，2 自动考勤</summary>
        public static int AutoAbsent1v1 { get { return GetInt("AutoAbsent1v1", 0); } }

        /// <summary>班课旷课是否扣课时</summary>
        public static bool AbsentDepleteLesson { get { return GetBool("AbsentDepleteLesson", true); } }

        /// <summary>一对一旷课是否扣课时</summary>
        public static bool AbsentDepleteLesson1v1 { get { return GetBool("AbsentDepleteLesson1v1", true); } }

        /// <summary>班课请假是否扣课时</summary>
        public static bool LeaveDepleteLesson { get { return GetBool("LeaveDepleteLesson", false); } }

        /// <summary>一对一请假是否扣课时</summary>
        public static bool LeaveDepleteLesson1v1 { get { return GetBool("LeaveDepleteLesson1v1", false); } }

        /// <summary>自动缺勤执行间隔（分钟）</summary>
        public static int AutoAbsentInterval { get { return GetInt("AutoAbsentInterval", 60); } }

        /// <summary>自动缺勤：下课后若干小时</summary>
        public static int AutoAbsentBeforeHours { get { return GetInt("AutoAbsentBeforeHours", 2); } }

        /// <summary>自动缺勤：最多往前若干天</summary>
        public static int AutoAbsentBeforeDaysLater { get { return GetInt("AutoAbsentBeforeDaysLater", 7); } }

        /// <summary>是否自动按课时考勤</summary>
        public static bool AutoPPAttend { get { return GetBool("AutoPPAttend", false); } }

        /// <summary>学员签到方式</summary>
        public static int StuSignMode { get { return GetInt("StuSignMode", 0); } }

        /// <summary>是否签退</summary>
        public static bool SignOut { get { return GetBool("SignOut", false); } }

        /// <summary>是否分时段签到</summary>
        public static bool SignTimeSegment { get { return GetBool("SignTimeSegment", false); } }

        /// <summary>老师可补考勤的天数，0 为只限上课当天，负数（未设置时）为不限</summary>
        public static int HandAttendDays { get { return GetInt("HandAttendDays", -1); } }

        /// <summary>考勤是否可修改课时</summary>
        public static int AttendEditLessons { get { return GetInt("AttendEditLessons", 0); } }

        /// <summary>上课前可签到分钟数</summary>
        public static int UpStart { get { return GetInt("UpStart", 30); } }

        /// <summary>下课后可签退分钟数</summary>
        public static int DownEnd { get { return GetInt("DownEnd", 30); } }

        /// <summary>上课后、下课前可签到的分钟数</summary>
        public static int UpEndAndDownStart { get { return GetInt("UpEndAndDownStart", 0); } }

        /// <summary>老师考勤扣课方式</summary>
        public static int TeacherAttendStuCourse { get { return GetInt("TeacherAttendStuCourse", 0); } }

        /// <summary>签到后自动打印</summary>
        public static bool AutoPrintAttend { get { return GetBool("AutoPrintAttend", false); } }

        /// <summary>学员一门课程可自己请假的最大课时（未设置为 0，学员不能自己请假）</summary>
        public static decimal LeaveMaxLessons { get { return GetDecimal("LeaveMaxLessons", 0m); } }

        /// <summary>是否按时间计量</summary>
        public static bool TimeMetric { get { return GetBool("TimeMetric", false); } }

        /// <summary>上午结束时间</summary>
        public static string MA { get { return GetString("MA", "12:00"); } }

        /// <summary>下午结束时间</summary>
        public static string AN { get { return GetString("AN", "18:00"); } }

        /// <summary>老师补排课可往前的天数，0 为只限今天（HandAttendDays 为负数时不限）</summary>
        public static int HandLessonTimeDays { get { return GetInt("HandLessonTimeDays", 0); } }

        /// <summary>考勤是否生成收入明细</summary>
        public static bool AttendIncomeDetails { get { return GetBool("AttendIncomeDetails", false); } }

        /// <summary>考勤费用是否异步计算</summary>
        public static bool AsynAttendFee { get { return GetBool("AsynAttendFee", false); } }

        #endregion

        #region 收费

        /// <summary>是否默认付款方式</summary>
        public static bool PayMethodDef { get { return GetBool("PayMethodDef", false); } }

        /// <summary>是否允许不付款</summary>
        public static bool NoPay { get { return GetBool("NoPay", false); } }

        /// <summary>是否锁定付款金额</summary>
        public static bool LockPay { get { return GetBool("LockPay", false); } }

        /// <summary>是否允许余额为负</summary>
        public static bool AllowNegative { get { return GetBool("AllowNegative", false); } }

        /// <summary>是否允许赊欠</summary>
        public static bool CreditEnabled { get { return GetBool("CreditEnabled", false); } }

        /// <summary>单笔赊欠上限</summary>
        public static decimal CreditMax { get { return GetDecimal("CreditMax", 0m); } }

        /// <summary>系统赊欠总上限</summary>
        public static decimal CreditSysMax { get { return GetDecimal("CreditSysMax", 0m); } }

        /// <summary>学员赊欠上限</summary>
        public static decimal CreditStuMax { get { return GetDecimal("CreditStuMax", 0m); } }

        /// <summary>是否允许欠费</summary>
        public static bool ArrearEnabled { get { return GetBool("ArrearEnabled", false); } }

        /// <summary>欠费比例上限（%）</summary>
        public static decimal ArrearPercent { get { return GetDecimal("ArrearPercent", 0m); } }

        /// <summary>是否允许优惠</summary>
        public static bool FavEnabled { get { return GetBool("FavEnabled", false); } }

        /// <summary>优惠比例上限（%）</summary>
        public static decimal FavPercent { get { return GetDecimal("FavPercent", 100m); } }

        /// <summary>优惠金额上限</summary>
        public static decimal FavMax { get { return GetDecimal("FavMax", 0m); } }

        /// <summary>是否允许赠送</summary>
        public static bool GiveEnabled { get { return GetBool("GiveEnabled", false); } }

        /// <summary>赠送比例上限（%）</summary>
        public static decimal GivePercent { get { return GetDecimal("GivePercent", 0m); } }

        /// <summary>是否可修改充值记录</summary>
        public static bool EditRecharge { get { return GetBool("EditRecharge", false); } }

        /// <summary>课程单价上限</summary>
        public static decimal MaxUnitPrice { get { return GetDecimal("MaxUnitPrice", 10000m); } }

        /// <summary>学期课程是否可多份</summary>
        public static bool SemesterMultiAmount { get { return GetBool("SemesterMultiAmount", false); } }

        /// <summary>学期课程是否按课时计价</summary>
        public static bool SemesterLessonPrice { get { return GetBool("SemesterLessonPrice", false); } }

        /// <summary>积分方式</summary>
        public static int PointsMode { get { return GetInt("PointsMode", 0); } }

        /// <summary>积分比例</summary>
        public static decimal PointsPropor { get { return GetDecimal("PointsPropor", 1m); } }

        /// <summary>商品赠送方式</summary>
        public static int CommodityGiveState { get { return GetInt("CommodityGiveState", 0); } }

        /// <summary>是否显示课时库存</summary>
        public static bool LessonStock { get { return GetBool("LessonStock", false); } }

        /// <summary>是否按校区管理库存</summary>
        public static bool SchoolSto { get { return GetBool("SchoolSto", false); } }

        /// <summary>网上订单保留时间（分钟）</summary>
        public static int PayMinutes { get { return GetInt("PayMinutes", 30); } }

        /// <summary>最少购买课时</summary>
        public static int MinBuyAmount { get { return GetInt("MinBuyAmount", 1); } }

        /// <summary>录入单据后是否询问打印</summary>
        public static bool InputBillAfterAskPrint { get { return GetBool("InputBillAfterAskPrint", true); } }

        /// <summary>录入缴费后是否询问打印</summary>
        public static bool InputPaymentAfterAskPrint { get { return GetBool("InputPaymentAfterAskPrint", true); } }

        /// <summary>打印备注</summary>
        public static string PrintNotes { get { return GetString("PrintNotes", ""); } }

        /// <summary>打印标题前缀</summary>
        public static string PrintTitlePrefix { get { return GetString("PrintTitlePrefix", ""); } }

        /// <summary>是否允许重复课程</summary>
        public static bool RepeatCourseItems { get { return GetBool("RepeatCourseItems", false); } }

        #endregion

        #region 咨询与学员

        /// <summary>潜在学员管理方式</summary>
        public static int PotentialMode { get { return GetInt("PotentialMode", 0); } }

        /// <summary>是否允许重复咨询</summary>
        public static bool RepeatConsult { get { return GetBool("RepeatConsult", false); } }

        /// <summary>重复咨询检查天数</summary>
        public static int PreDays { get { return GetInt("PreDays", 30); } }

        /// <summary>咨询归属方式</summary>
        public static int ConsultantGatherMode { get { return GetInt("ConsultantGatherMode", 0); } }

        /// <summary>咨询是否可跨校区</summary>
        public static bool ConsultantAcrossSchool { get { return GetBool("ConsultantAcrossSchool", false); } }

        /// <summary>个人最多保留潜在学员数，0 为不限</summary>
        public static int ResMaxCount { get { return GetInt("ResMaxCount", 0); } }

        /// <summary>是否必填下次回访日期</summary>
        public static bool NextReplyDate { get { return GetBool("NextReplyDate", false); } }

        /// <summary>是否支持网上咨询</summary>
        public static bool SupportNetConsult { get { return GetBool("SupportNetConsult", false); } }

        /// <summary>是否开启网上咨询</summary>
        public static bool NetConsult { get { return GetBool("NetConsult", false); } }

        /// <summary>是否使用自定义潜在学员表单</summary>
        public static bool RewritePotentialForm { get { return GetBool("RewritePotentialForm", false); } }

        /// <summary>是否使用自定义学员表单</summary>
        public static bool RewriteStudentForm { get { return GetBool("RewriteStudentForm", false); } }

        /// <summary>是否必选媒体</summary>
        public static bool MediaDef { get { return GetBool("MediaDef", false); } }

        /// <summary>是否允许重名</summary>
        public static bool DupName { get { return GetBool("DupName", false); } }

        /// <summary>学员列表是否只显示自己的学员</summary>
        public static bool PrivateStudentList { get { return GetBool("PrivateStudentList", false); } }

        /// <summary>是否可跨校区选择学员</summary>
        public static bool CrossSelectStu { get { return GetBool("CrossSelectStu", false); } }

        /// <summary>是否可修改学员校区</summary>
        public static bool ChangeStuSchoolID { get { return GetBool("ChangeStuSchoolID", false); } }

        /// <summary>是否可修改学员姓名</summary>
        public static bool EnabledStudentName { get { return GetBool("EnabledStudentName", true); } }

        /// <summary>是否启用班主任</summary>
        public static bool HeadTeacher { get { return GetBool("HeadTeacher", false); } }

        /// <summary>网上咨询是否自动分配</summary>
        public static bool AutoAllocation { get { return GetBool("AutoAllocation", false); } }

        #endregion

        #region 班级与排课

        /// <summary>是否支持班课</summary>
        public static bool BigClass { get { return GetBool("BigClass", true); } }

        /// <summary>是否支持按时一对一</summary>
        public static bool HourOneClass { get { return GetBool("HourOneClass", true); } }

        /// <summary>是否支持按时班课</summary>
        public static bool HourBigClass { get { return GetBool("HourBigClass", true); } }

        /// <summary>是否支持按时课程</summary>
        public static bool SupportHourClass { get { return GetBool("SupportHourClass", true); } }

        /// <summary>转班方式</summary>
        public static bool ChangeMode { get { return GetBool("ChangeMode", false); } }

        /// <summary>学员约课是否可选老师</summary>
        public static bool StuYKSelectTeacher { get { return GetBool("StuYKSelectTeacher", false); } }

        /// <summary>学员约课是否检查冲突</summary>
        public static bool StuYKConflict { get { return GetBool("StuYKConflict", false); } }

        /// <summary>学员是否可查看课表</summary>
        public static bool StuLessonShow { get { return GetBool("StuLessonShow", true); } }

        /// <summary>可预约天数</summary>
        public static int AppointDay { get { return GetInt("AppointDay", 7); } }

        /// <summary>按有效期或课时结束</summary>
        public static int MaxDateMaxLesson { get { return GetInt("MaxDateMaxLesson", 0); } }

        /// <summary>是否支持来电显示</summary>
        public static bool SupportCaller { get { return GetBool("SupportCaller", false); } }

        #endregion

        #region 厂商消息

        /// <summary>厂商服务消息</summary>
        public static string CytaniaMsg { get { return GetString("CytaniaMsg", ""); } }

        #endregion
    }
}
