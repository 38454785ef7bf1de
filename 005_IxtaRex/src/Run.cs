/*
 * Holds the installer's shared state as static fields: the chosen paths, the database login, flags
 * for which install steps ran, and lists of the files, folders, shortcuts and registry keys that
 * were created. Shortcut reads TargetPath, RunEnvionment, SiteID and VirtualPath, and appends each
 * shortcut it makes to the shortcut lists. UnInstallData.Save writes these values into
 * Install_Log.config. Initialize reads that log back into the same properties. The
 * software-identity properties return the Config value until Initialize sets them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using UnInstall;

namespace IxtaRex
{
    class Run
    {
        /// <summary>
        /// Closes the given form and then, recursively, each form up its Owner chain. Owner is read
        /// before Close so the parent is still known afterwards. A null form does nothing, and the
        /// recursion stops at the first form that has no owner.
        /// </summary>
        public static void CloseOwner(Form f)
        {
            if (f != null)
            {
                Form pf = f.Owner;
                f.Close();
                if (pf != null)
                {
                    CloseOwner(pf);
                }
            }
        }

        /// <summary>
        /// Other code appends names such as "bin\\..." and "Install_Log.config" straight onto this
        /// value, so those concatenations only form valid paths when it ends with a backslash.
        /// </summary>
        private static string _TargetPath = "";
        private static string _VirtualPath = "";
        /// <summary>
        /// Starts at 80. Initialize overwrites it with the logged port.
        /// </summary>
        private static int _ServicePort = 80;
        private static string _Server = "";
        private static string _UserName = "";
        private static string _Password = "";
        private static string _Database = "";
        private static bool _IsCreateVirtualPath=false;
        private static bool _IsCreateTargetPath = false;
        private static bool _IsCreateDatabase = false;
        private static bool _IsCreateService = false;
        private static bool _IsCreateDesktopShortcut = false;
        private static bool _IsCreateProgramsShortcut = false;
        private static bool _IsWriteRegistry = false;
        private static string _SiteRootPath = "";
        /// <summary>
        /// Shortcut.CreateShortcut passes this to the ServerManager constructor in the IIS case.
        /// Save stores it in an Int64 column.
        /// </summary>
        private static long _SiteID = 0;
        private static VirtualPathType _VirtualPathType;

        /// <summary>
        /// Setters replace each whole list, as Initialize does. A caller still holding the old list
        /// reference will not see entries added to the new one.
        /// </summary>
        private static List<string> _InstallFiles = new List<string>();
        /// <summary>
        /// Save writes one Dirs row per entry, in list order.
        /// </summary>
        private static List<string> _InstallDirs = new List<string>();
        /// <summary>
        /// Shortcut.CreateDesktopShortcut appends here, and Save logs one row per entry.
        /// </summary>
        private static List<string> _DesktopShortcuts = new List<string>();
        private static List<string> _ProgramsShortcuts = new List<string>();
        private static List<RegistryKeyInfo> _RegistryKeys = new List<RegistryKeyInfo>();
        /// <summary>
        /// CreateProgramsShortcut sets this to the Start-menu folder it creates.
        /// DeleteProgramsShortcut removes that folder only if it is empty; an empty string makes
        /// Directory.Exists false, so nothing is removed.
        /// </summary>
        private static string _ProgramsPath = "";

        /// <summary>
        /// Until it is set, this holds the enum's default (zero) value.
        /// </summary>
        private static RunEnvionment _RunEnvionment;

        /// <summary>
        /// Set only through the public property; neither Save nor Initialize touches it.
        /// </summary>
        private static InsallerSqlType _InsallerSqlType;

        /// <summary>
        /// 数据库服务器。
        /// </summary>
        public static string Server
        {
            get { return _Server; }
            set { _Server = value; }
        }

        /// <summary>
        /// 用户名。
        /// </summary>
        public static string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        /// <summary>
        /// 密码。
        /// </summary>
        public static string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        /// <summary>
        /// 数据库名称。
        /// </summary>
        public static string Database
        {
            get { return _Database; }
            set { _Database = value; }
        }

        /// <summary>
        /// SiteID值 对于Cassini来说表示端口。
        /// </summary>
        public static long SiteID
        {
            get { return _SiteID; }
            set { _SiteID = value; }
        }

        public static string TargetPath
        {
            get { return _TargetPath; }
            set { _TargetPath = value; }
        }

        public static string VirtualPath
        {
            get { return _VirtualPath; }
            set { _VirtualPath = value; }
        }

        public static int ServicePort
        {
            get { return Run._ServicePort; }
            set { Run._ServicePort = value; }
        }

        /// <summary>
        /// Fixed relative folder. Save records it in the log's InstallSourcePath column.
        /// </summary>
        public static string InstallSourcePath
        {
            get { return "SourceFiles\\"; }
        }

        public static string WebHostPath
        {
            get { return "WebHost\\"; }
        }

        public static string AccPath
        {
            get { return "Acc\\"; }
        }

        public static InsallerSqlType InsallerSqlType
        {
            get { return Run._InsallerSqlType; }
            set { Run._InsallerSqlType = value; }
        }

        /// <summary>
        /// 是否建立虚拟目录
        /// </summary>
        public static bool IsCreateVirtualPath
        {
            get { return _IsCreateVirtualPath; }
            set { _IsCreateVirtualPath = value; }
        }

        /// <summary>
        /// 是否建立虚拟目标文件夹
        /// </summary>
        public static bool IsCreateTargetPath
        {
            get { return _IsCreateTargetPath; }
            set { _IsCreateTargetPath = value; }
        }

        /// <summary>
        /// 是否创建数据库
        /// </summary>
        public static bool IsCreateDatabase
        {
            get { return _IsCreateDatabase; }
            set { _IsCreateDatabase = value; }
        }

        /// <summary>
        /// 是否创建服务
        /// </summary>
        public static bool IsCreateService
        {
            get { return _IsCreateService; }
            set { _IsCreateService = value; }
        }

        /// <summary>
        /// 是否创建桌面快捷方式
        /// </summary>
        public static bool IsCreateDesktopShortcut
        {
            get { return _IsCreateDesktopShortcut; }
            set { _IsCreateDesktopShortcut = value; }
        }

        /// <summary>
        /// 是否创建程序菜单
        /// </summary>
        public static bool IsCreateProgramsShortcut
        {
            get { return _IsCreateProgramsShortcut; }
            set { _IsCreateProgramsShortcut = value; }
        }

        public static VirtualPathType VirtualPathType
        {
            get { return _VirtualPathType; }
            set { _VirtualPathType = value; }
        }

        public static bool IsWriteRegistry
        {
            get { return _IsWriteRegistry; }
            set { _IsWriteRegistry = value; }
        }

        public static string SiteRootPath
        {
            get { return _SiteRootPath; }
            set { _SiteRootPath = value; }
        }

        public static List<string> InstallFiles
        {
            get { return _InstallFiles; }
            set { _InstallFiles = value; }
        }

         public static List<string> InstallDirs
        {
            get { return _InstallDirs; }
            set { _InstallDirs = value; }
        }

        public static List<string> DesktopShortcuts
        {
            get { return _DesktopShortcuts; }
            set { _DesktopShortcuts = value; }
        }

        public static List<string> ProgramsShortcuts
        {
            get { return _ProgramsShortcuts; }
            set { _ProgramsShortcuts = value; }
        }

        public static List<RegistryKeyInfo> RegistryKeys
        {
            get { return _RegistryKeys; }
            set { _RegistryKeys = value; }
        }

        public static string ProgramsPath
        {
            get { return _ProgramsPath; }
            set { _ProgramsPath = value; }
        }

        public static RunEnvionment RunEnvionment
        {
            get { return _RunEnvionment; }
            set { _RunEnvionment = value; }
        }

        #region 恢复时由安装日志读出的软件信息
        /// <summary>
        /// A null backing field means "not set", so the getter falls back to Config. Initialize
        /// stores ToString() results, which are never null, so after Initialize runs, Config is no
        /// longer consulted, even when the logged value is an empty string.
        /// </summary>
        private static string _SoftName;
        private static string _ChineseName;
        private static string _DeskTopText;
        private static string _ProgramsText;
        private static string _VersionID;
        private static string _ServiceName;
        /// <summary>
        /// Nullable so that the getter can fall back to Config.DatabaseType until a value has been
        /// read or assigned.
        /// </summary>
        private static DatabaseType? _DatabaseType;

        /// <summary>
        /// 软件主名。Initialize 读过安装日志后取日志中的值，否则取 Setup.ini（Config）的值。
        /// </summary>
        public static string SoftName
        {
            get { return _SoftName ?? Config.SoftName; }
            set { _SoftName = value; }
        }

        /// <summary>
        /// 软件中文名称。
        /// </summary>
        public static string ChineseName
        {
            get { return _ChineseName ?? Config.ChineseName; }
            set { _ChineseName = value; }
        }

        /// <summary>
        /// 桌面快捷方式显示的名称。
        /// </summary>
        public static string DeskTopText
        {
            get { return _DeskTopText ?? Config.DeskTopText; }
            set { _DeskTopText = value; }
        }

        /// <summary>
        /// 开始菜单软件文件夹名称。
        /// </summary>
        public static string ProgramsText
        {
            get { return _ProgramsText ?? Config.ProgramsText; }
            set { _ProgramsText = value; }
        }

        /// <summary>
        /// 软件版本编号。
        /// </summary>
        public static string VersionID
        {
            get { return _VersionID ?? Config.VersionID; }
            set { _VersionID = value; }
        }

        /// <summary>
        /// 服务名。
        /// </summary>
        public static string ServiceName
        {
            get { return _ServiceName ?? Config.ServiceName; }
            set { _ServiceName = value; }
        }

        /// <summary>
        /// 软件连接的数据库。
        /// </summary>
        public static DatabaseType DatabaseType
        {
            get { return _DatabaseType ?? Config.DatabaseType; }
            set { _DatabaseType = value; }
        }
        #endregion

        /// <summary>
        /// 从程序目录下的安装日志 Install_Log.config（UnInstallData.Save 所写）读回安装时的选择和
        /// 建立的文件、目录、快捷方式、注册表项。
        /// </summary>
        public static void Initialize()
        {
            // GetDataSet provides the same typed tables that Save wrote. With IgnoreSchema,
            // ReadXml fills only matching tables and columns and converts the text back to Int32,
            // Boolean and Int64. Elements that don't match the schema are dropped. The file is
            // read from the folder of the running executable, while Save writes to TargetPath. A
            // missing file makes ReadXml throw.
            DataSet ds = UnInstallData.GetDataSet();
            ds.ReadXml(Application.StartupPath + "\\Install_Log.config", XmlReadMode.IgnoreSchema);
            // Only the first Base row is used. An empty Base table throws here.
            DataRow dr = ds.Tables["Base"].Rows[0];
            SoftName = dr["SoftName"].ToString();
            ChineseName = dr["ChineseName"].ToString();
            DeskTopText = dr["DeskTopText"].ToString();
            ProgramsText = dr["ProgramsText"].ToString();
            VersionID = dr["VersionID"].ToString();
            ServiceName = dr["ServiceName"].ToString();
            // Enum.Parse is case-sensitive and accepts the member names that Save wrote with
            // ToString(). An unknown or empty name throws ArgumentException and stops the rest of
            // the restore.
            DatabaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), dr["DatabaseType"].ToString());
            RunEnvionment = (RunEnvionment)Enum.Parse(typeof(RunEnvionment), dr["RunEnvionment"].ToString());
            VirtualPathType = (VirtualPathType)Enum.Parse(typeof(VirtualPathType), dr["VirtualPathType"].ToString());
            TargetPath = dr["TargetPath"].ToString();
            VirtualPath = dr["VirtualPath"].ToString();
            // Convert on a missing (DBNull) cell throws InvalidCastException. So every numeric and
            // boolean column must be present in the log.
            ServicePort = Convert.ToInt32(dr["ServicePort"]);
            IsCreateVirtualPath = Convert.ToBoolean(dr["IsCreateVirtualPath"]);
            IsCreateTargetPath = Convert.ToBoolean(dr["IsCreateTargetPath"]);
            IsCreateDatabase = Convert.ToBoolean(dr["IsCreateDatabase"]);
            IsCreateService = Convert.ToBoolean(dr["IsCreateService"]);
            IsCreateDesktopShortcut = Convert.ToBoolean(dr["IsCreateDesktopShortcut"]);
            IsCreateProgramsShortcut = Convert.ToBoolean(dr["IsCreateProgramsShortcut"]);
            IsWriteRegistry = Convert.ToBoolean(dr["IsWriteRegistry"]);
            SiteRootPath = dr["SiteRootPath"].ToString();
            SiteID = Convert.ToInt64(dr["SiteID"]);
            ProgramsPath = dr["ProgramsPath"].ToString();

            // Each path list is rebuilt from its table in row order, replacing whatever the
            // property held before.
            InstallFiles = ReadPaths(ds.Tables["Files"]);
            InstallDirs = ReadPaths(ds.Tables["Dirs"]);
            DesktopShortcuts = ReadPaths(ds.Tables["DesktopShortcuts"]);
            ProgramsShortcuts = ReadPaths(ds.Tables["ProgramsShortcuts"]);
            // Replaced rather than cleared, so any keys added before Initialize are dropped.
            RegistryKeys = new List<RegistryKeyInfo>();
            foreach (DataRow row in ds.Tables["RegistryKeys"].Rows)
            {
                RegistryKeyInfo info = new RegistryKeyInfo();
                // Type holds a hive name written by UnInstallData.GetRegistryTypeString. Those
                // names equal the RegistryType member names, so Parse maps them straight back.
                info.Type = (RegistryType)Enum.Parse(typeof(RegistryType), row["Type"].ToString());
                info.ParentPath = row["ParentPath"].ToString();
                info.Key = row["Key"].ToString();
                // Mirrors Save: true in the Value column restores KeyOrValue.Value, and false
                // restores SubKey.
                info.KeyOrValue = Convert.ToBoolean(row["Value"]) ? KeyOrValue.Value : KeyOrValue.SubKey;
                RegistryKeys.Add(info);
            }
        }

        /// <summary>
        /// 取出日志中一张路径表的 Path 列。
        /// </summary>
        private static List<string> ReadPaths(DataTable dt)
        {
            // An empty table gives an empty list. A DBNull Path becomes "" rather than being
            // skipped, so the list keeps one entry per row.
            List<string> paths = new List<string>();
            foreach (DataRow row in dt.Rows)
            {
                paths.Add(row["Path"].ToString());
            }
            return paths;
        }
    }
}
