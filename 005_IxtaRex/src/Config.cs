/*
 * Loads the installer's settings once, from the XML file Setup.ini, into static fields that
 * read-only static properties expose. The static constructor runs before any member is first used.
 * It asks AppConfig for an empty typed table named Config and fills it with ReadXml. It then reads
 * only the first row, substituting a default for each blank value and deriving some names from
 * others. Any failure here, such as a missing file or an empty table, escapes the static
 * constructor, so the runtime reports it as a TypeInitializationException on that first use.
 */
using System;
using System.Data;
using UnInstall;
namespace IxtaRex
{
    /// <summary>
    /// 默认值
    /// </summary>
    class Config
    {
        /// <summary>
        /// Only the static constructor writes these fields, so their values are fixed for the rest
        /// of the process and every property simply returns one of them.
        /// </summary>
        private static string _SoftName;
        private static string _ChineseName;
        private static string _EnglishName;
        private static string _AttachedName;
        private static string _DeskTopText;
        private static string _ProgramsText;
        private static string _TargetFolder;
        private static string _VersionID;
        private static string _VersionYear;
        private static string _TypeName;
        private static string _Port;
        private static string _VirtualPath;
        private static DatabaseType _DatabaseType;
        private static ConnectType _ConnectType;
        private static RunEnvionment _RunEnvionment;
        private static int _Item_ReadMe;
        private static int _Item_DeskTop;
        private static int _Item_Update;
        private static string _ProgramsUpdate;
        private static string _ProgramsNetwork;
        private static string _ProgramsHelp;
        private static string _ProgramsUnInstall;
        private static string _ProgramsCassini;
        private static string _ServiceName;
        private static int _DesktopShortcutType;
        private static string _DesktopShortcutFileName;
        private static string _MdbName;
        private static int _SelectPath;
       
        /// <summary>
        /// Builds the schema ReadXml fills: one table with a typed column per setting. Because the
        /// constructor reads with IgnoreSchema, data that does not match this schema is discarded,
        /// so a setting added to Setup.ini must also get a column here before the constructor can
        /// read it.
        /// </summary>
        private static DataSet AppConfig()
        {
            //Ini文件的结构。
            DataSet dsWeather = new DataSet();// 新的数据集
            // The table name must match the XML element that holds each row, and the constructor
            // looks the table up by this same name.
            DataTable dtWeather = new DataTable("Config");  // 新的数据表
            dtWeather.Columns.Add("SoftName", System.Type.GetType("System.String")); //默认：””；软件主名
            dtWeather.Columns.Add("ChineseName", System.Type.GetType("System.String"));//默认：””；IIS 虚拟目录 格式为: ChineseName + VersionYear + TypeName 必须为字母数字
            dtWeather.Columns.Add("EnglishName", System.Type.GetType("System.String"));//默认：””；软件英文名称
            dtWeather.Columns.Add("AttachedName", System.Type.GetType("System.String"));//默认：””； 1-7版功能标识（学）
            dtWeather.Columns.Add("DeskTopText", System.Type.GetType("System.String"));//默认：””；桌面显示的名字
            dtWeather.Columns.Add("ProgramsText", System.Type.GetType("System.String"));//默认：””；开始菜单软件文件夹名称
            dtWeather.Columns.Add("TargetFolder", System.Type.GetType("System.String"));//默认：””；安装目录
            dtWeather.Columns.Add("VersionID", System.Type.GetType("System.String"));//默认：””；软件版本编号
            dtWeather.Columns.Add("VersionYear", System.Type.GetType("System.String"));//默认：””；软件年份
            dtWeather.Columns.Add("TypeName", System.Type.GetType("System.String"));//默认：””；软件版本标识
            // Port is typed Int32 here, so the file's text is converted to a number on load even
            // though the constructor keeps it as a string.
            dtWeather.Columns.Add("Port", System.Type.GetType("System.Int32"));//软件 IIS 端口
            dtWeather.Columns.Add("VirtualPath", System.Type.GetType("System.String"));//默认：””；软件 IIS 虚拟路径
            dtWeather.Columns.Add("DatabaseType", System.Type.GetType("System.String"));//SqlServer    Access
            dtWeather.Columns.Add("ConnectType", System.Type.GetType("System.String"));//默认：””；连接类型 ( attach\accounts )
            dtWeather.Columns.Add("RunEnvionment", System.Type.GetType("System.String"));//默认：””；运行环境 ( iis\cassini )
            dtWeather.Columns.Add("Item_ReadMe", System.Type.GetType("System.Int32")); //默认：0；安装 ReadMe.htm　安装状态
            dtWeather.Columns.Add("Item_DeskTop", System.Type.GetType("System.Int32")); //默认：1；安装 DeskTop 安装状态
            dtWeather.Columns.Add("Item_Update", System.Type.GetType("System.Int32")); //默认：1；安装 Programs \  Update.exe　安装状态
            dtWeather.Columns.Add("ProgramsUpdate", System.Type.GetType("System.String"));//默认：””；开始菜单 升级文件名
            dtWeather.Columns.Add("ProgramsNetwork", System.Type.GetType("System.String"));//默认：””；开始菜单 网站连接文件名
            dtWeather.Columns.Add("ProgramsHelp", System.Type.GetType("System.String"));//默认：””；开始菜单 帮助文件名
            dtWeather.Columns.Add("ProgramsUnInstall", System.Type.GetType("System.String"));//默认："UnInstall"；开始菜单 卸载菜单名
            dtWeather.Columns.Add("ProgramsCassini", System.Type.GetType("System.String"));//默认："WebServer"；开始菜单 Cassini 菜单名
            dtWeather.Columns.Add("ServiceName", System.Type.GetType("System.String"));//默认：”WebService” + VersionID；服务名
            dtWeather.Columns.Add("DesktopShortcutType", System.Type.GetType("System.Int32"));//默认：0；桌面快捷方式 指向 0、Host.exe 1、IE 地址 2、无
            dtWeather.Columns.Add("DesktopShortcutFileName", System.Type.GetType("System.String"));//默认："Host.exe"；桌面快捷方式名 
            dtWeather.Columns.Add("MdbName", System.Type.GetType("System.String"));//Access 数据库文件名
            // SelectPath, the Item_ columns and DesktopShortcutType are Int32, which lets the
            // constructor unbox them directly with (int).
            dtWeather.Columns.Add("SelectPath", System.Type.GetType("System.Int32"));//默认：1；Access 数据库路径
            dsWeather.Tables.Add(dtWeather); //将新创建的数据表 添加到数据集中
            return dsWeather;
        }//Fun_End

        static Config()
        {
            /*****************默认***********************/
            DataSet dsWeather = AppConfig();
            // The path is relative, so Setup.ini is looked for in the process's current working
            // directory.
            dsWeather.ReadXml("Setup.ini", System.Data.XmlReadMode.IgnoreSchema);

            // Only row 0 is used. If the file has no Config element the table has no rows and
            // Rows[0] throws. Any extra rows are ignored.
            DataTable dtWeather = dsWeather.Tables["Config"];
            //数据库名根
            _SoftName = dtWeather.Rows[0]["SoftName"].ToString();
            //虚拟目录名 格式为:ChineseName,VersionYear,TypeName 必须为字母数字
            _ChineseName = dtWeather.Rows[0]["ChineseName"].ToString();
            //软件英文名称 
            _EnglishName = dtWeather.Rows[0]["EnglishName"].ToString();
            //1-7版功能标识（学）
            _AttachedName = dtWeather.Rows[0]["AttachedName"].ToString();
            _DeskTopText = dtWeather.Rows[0]["DeskTopText"].ToString();//软件在桌面显示的名字
            _ProgramsText = dtWeather.Rows[0]["ProgramsText"].ToString();//开始菜单软件文件夹名称
            _TargetFolder = dtWeather.Rows[0]["TargetFolder"].ToString();//安装目录
            _VersionID = dtWeather.Rows[0]["VersionID"].ToString();//默认：””；软件版本编号
            _VersionYear = dtWeather.Rows[0]["VersionYear"].ToString();//默认：””；软件年份
            _TypeName = dtWeather.Rows[0]["TypeName"].ToString();//默认：””；软件版本标识
            // An Int32 value turns into its digits, for example 8080 becomes "8080". A missing
            // value is DBNull, whose ToString is "", so Port is then empty.
            _Port = dtWeather.Rows[0]["Port"].ToString();//软件IIS端口
            _VirtualPath = dtWeather.Rows[0]["VirtualPath"].ToString();//默认：””；软件IIS虚拟路径
            // MdbName has no fallback and is "" when absent.
            _MdbName = dtWeather.Rows[0]["MdbName"].ToString();
            // A missing SelectPath stays DBNull in the typed column, so the code tests for DBNull
            // and uses 1 in that case.
            _SelectPath = dtWeather.Rows[0]["SelectPath"] is DBNull ? 1 : (int)dtWeather.Rows[0]["SelectPath"];
            //数据库类型
            switch (dtWeather.Rows[0]["DatabaseType"].ToString().Trim().ToLower())
            {
                // The value was trimmed and lower-cased first, so "Access" and " ACCESS " both
                // match here.
                case "access":
                    _DatabaseType = DatabaseType.Access;
                    break;
                case "sqlserver":
                    _DatabaseType = DatabaseType.SqlServer;
                    break;
                // An empty or unrecognised DatabaseType, for example "Oracle", falls back to
                // SqlServer.
                default:
                    _DatabaseType = DatabaseType.SqlServer;
                    break;
            }

            //连接类型
            switch (dtWeather.Rows[0]["ConnectType"].ToString().Trim().ToLower())
            {
                // Matching is case-insensitive as above, so "Attach" and "attach" give the same
                // result.
                case "attach":
                    _ConnectType = ConnectType.Attach;
                    break;
                case "accounts":
                    _ConnectType = ConnectType.Accounts;
                    break;
                default: //if access must be attach
                    // This default reads the DatabaseType property, which returns _DatabaseType,
                    // so the database switch above must run before this one. Example: DatabaseType
                    // "access" with a blank ConnectType gives Attach, while a blank or unknown
                    // DatabaseType gives SqlServer and so Accounts.
                    if (DatabaseType == DatabaseType.Access)
                        _ConnectType = ConnectType.Attach;
                    else
                        _ConnectType = ConnectType.Accounts;
                    break;
            }

            //运行环境
            switch (dtWeather.Rows[0]["RunEnvionment"].ToString().Trim().ToLower())
            {
                case "iis":
                    _RunEnvionment = RunEnvionment.IIS;
                    break;
                case "cassini":
                    _RunEnvionment = RunEnvionment.Cassini;
                    break;
                // Any RunEnvionment other than iis, including a blank one, selects Cassini.
                default:
                    _RunEnvionment = RunEnvionment.Cassini;
                    break;
            }

            // A missing cell is DBNull and its ToString is "", so IsNullOrEmpty detects it and the
            // default applies. Otherwise the typed Int32 column lets (int) unbox the value
            // directly. The defaults are 0 for ReadMe and 1 for DeskTop and Update.
            _Item_ReadMe = string.IsNullOrEmpty(dtWeather.Rows[0]["Item_ReadMe"].ToString()) ? 0 : (int)dtWeather.Rows[0]["Item_ReadMe"]; //是否安装帮助文档
            _Item_DeskTop = string.IsNullOrEmpty(dtWeather.Rows[0]["Item_DeskTop"].ToString()) ? 1 : (int)dtWeather.Rows[0]["Item_DeskTop"];//是否安装桌面快捷方式
            _Item_Update = string.IsNullOrEmpty(dtWeather.Rows[0]["Item_Update"].ToString()) ? 1 : (int)dtWeather.Rows[0]["Item_Update"];//是否安装升级文件
            // The string settings use the same test. An empty element and a missing one both
            // produce the fallback.
            _ProgramsUpdate = string.IsNullOrEmpty(dtWeather.Rows[0]["ProgramsUpdate"].ToString()) ? "" : (string)dtWeather.Rows[0]["ProgramsUpdate"];//开始菜单升级文件名
            _ProgramsNetwork = string.IsNullOrEmpty(dtWeather.Rows[0]["ProgramsNetwork"].ToString()) ? "" : (string)dtWeather.Rows[0]["ProgramsNetwork"];
            _ProgramsHelp = string.IsNullOrEmpty(dtWeather.Rows[0]["ProgramsHelp"].ToString()) ? "" : (string)dtWeather.Rows[0]["ProgramsHelp"];//开始菜单帮助文件名
            // A blank ProgramsUnInstall becomes "UnInstall", and a blank ProgramsCassini becomes
            // "WebServer".
            _ProgramsUnInstall = string.IsNullOrEmpty(dtWeather.Rows[0]["ProgramsUnInstall"].ToString()) ? "UnInstall" : (string)dtWeather.Rows[0]["ProgramsUnInstall"];//开始菜单卸载菜单名
            _ProgramsCassini = string.IsNullOrEmpty(dtWeather.Rows[0]["ProgramsCassini"].ToString()) ? "WebServer" : (string)dtWeather.Rows[0]["ProgramsCassini"];//开始菜单Cassini菜单名
            // This needs _VersionID to be read first, so this line must stay after it. Example:
            // VersionID "3" with a blank ServiceName gives "WebService3". A blank VersionID gives
            // just "WebService".
            _ServiceName = string.IsNullOrEmpty(dtWeather.Rows[0]["ServiceName"].ToString()) ? "WebService" + _VersionID : (string)dtWeather.Rows[0]["ServiceName"];//默认：”WebService” + VersionID
            // A blank DesktopShortcutType becomes 0, and a blank DesktopShortcutFileName becomes
            // "Host.exe".
            _DesktopShortcutType = string.IsNullOrEmpty(dtWeather.Rows[0]["DesktopShortcutType"].ToString()) ? 0 : (int)dtWeather.Rows[0]["DesktopShortcutType"];//桌面快捷方式0、 指向Host.exe 1、IE 地址 2、无
            _DesktopShortcutFileName = string.IsNullOrEmpty(dtWeather.Rows[0]["DesktopShortcutFileName"].ToString()) ? "Host.exe" : (string)dtWeather.Rows[0]["DesktopShortcutFileName"]; //桌面快捷方式名 
            if (string.IsNullOrEmpty(_DeskTopText))
            {
                // Builds SoftName, then a space-padded AttachedName or a single space, then
                // VersionYear and TypeName. Example: SoftName "Abc", AttachedName "", VersionYear
                // "2010", TypeName "Pro" gives "Abc 2010Pro". With AttachedName "X" it gives "Abc
                // X 2010Pro".
                _DeskTopText = string.Format("{0}{1}{2}{3}", _SoftName, string.IsNullOrEmpty(_AttachedName) ? " " : " " + _AttachedName + " ", _VersionYear, _TypeName);
            }
            if (string.IsNullOrEmpty(_ProgramsText))
            {
                // This falls back to DeskTopText after that text may have been derived above, so
                // the two blocks must stay in this order.
                _ProgramsText = _DeskTopText;
            }
            // Every setting has already been copied into a string or int field, so the data set is
            // no longer needed.
            dsWeather.Dispose();
        }//Fun_End

        /// <summary>
        /// 软件主名
        /// </summary>
        public static string SoftName { get { return _SoftName; } }

        /// <summary>
        /// IIS虚拟目录格式为ChineseName+VersionYear+TypeName必须为字母数字
        /// </summary>
        public static string ChineseName { get { return _ChineseName; } }

        /// <summary>
        /// 软件英文名称
        /// </summary>
        public static string EnglishName { get { return _EnglishName; } }

        /// <summary>
        /// 1-7版功能标识（学）
        /// </summary>
        public static string AttachedName { get { return _AttachedName; } }

        /// <summary>
        /// 桌面快捷方式显示的名称
        /// </summary>
        public static string DeskTopText { get { return _DeskTopText; } }

        /// <summary>
        /// 开始菜单软件文件夹名称
        /// </summary>
        public static string ProgramsText { get { return _ProgramsText; } }

        /// <summary>
        /// 软件使用的默认安装目录名
        /// </summary>
        public static string TargetFolder { get { return _TargetFolder; } }

        /// <summary>
        /// 软件版本编号
        /// </summary>
        public static string VersionID { get { return _VersionID; } }

        /// <summary>
        /// 软件年份
        /// </summary>
        public static string VersionYear { get { return _VersionYear; } }

        /// <summary>
        /// 软件版本标识
        /// ０　初级 ／　１　高级　／　２　专业版／　３　高维度
        /// </summary>
        public static string TypeName { get { return _TypeName; } }

        /// <summary>
        /// 软件主名 + 空格 + 软件年份
        /// </summary>
        public static string NameAndYear { get { return SoftName + " " + VersionYear; } }

        /// <summary>
        /// 软件默认使用的IIS端口
        /// </summary>
        public static string Port { get { return _Port; } }

        /// <summary>
        /// 软件默认使用的虚拟目录名称
        /// </summary>
        public static string VirtualPath { get { return _VirtualPath; } }

        /// <summary>
        /// 软件使用　Access　默认　mdb
        /// </summary>
        public static string MdbName { get { return _MdbName; } }

        /// <summary>
        /// 软件使用　Access　默认路径
        /// </summary>
        public static int SelectPath { get { return _SelectPath; } }


        /// <summary>
        /// 软件默认连接的数据库
        /// </summary>
        public static DatabaseType DatabaseType { get { return _DatabaseType; } }

        /// <summary>
        /// 软件默认连接数据库的方式
        /// </summary>
        public static ConnectType ConnectType { get { return _ConnectType; } }

        /// <summary>
        /// 软件运行环境
        /// </summary>
        public static RunEnvionment RunEnvionment { get { return _RunEnvionment; } }

        /// <summary>
        /// 是否安装帮助
        /// </summary>
        public static int Item_ReadMe { get { return _Item_ReadMe; } }

        /// <summary>
        /// 桌面快捷方式
        /// </summary>
        public static int Item_DeskTop { get { return _Item_DeskTop; } }
        /// <summary>
        /// 是否安装升级文件
        /// </summary>
        public static int Item_Update { get { return _Item_Update; } }

        /// <summary>
        /// 开始菜单升级文件名
        /// </summary>
        public static string ProgramsUpdate { get { return _ProgramsUpdate; } }

        /// <summary>
        /// 开始菜单网站连接文件名
        /// </summary>
        public static string ProgramsNetwork { get { return _ProgramsNetwork; } }

        /// <summary>
        /// 开始菜单帮助文件名
        /// </summary>
        public static string ProgramsHelp { get { return _ProgramsHelp; } }

        /// <summary>
        /// 开始菜单卸载名
        /// </summary>
        public static string ProgramsUnInstall { get { return _ProgramsUnInstall; } }

        /// <summary>
        /// 开始菜单Cassini名
        /// </summary>
        public static string ProgramsCassini { get { return _ProgramsCassini; } }

        /// <summary>
        /// 服务名
        /// </summary>
        public static string ServiceName { get { return _ServiceName; } }

        /// <summary>
        /// 桌面快捷方式 指向 0、Host.exe 1、IE 地址 2、无
        /// </summary>
        public static int DesktopShortcutType { get { return _DesktopShortcutType; } }

        /// <summary>
        /// 桌面快捷方式名 
        /// </summary>
        public static string DesktopShortcutFileName { get { return _DesktopShortcutFileName; } }

    }//CLASS
}
