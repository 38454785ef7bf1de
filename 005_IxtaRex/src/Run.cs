using System.Collections.Generic;
using System.Windows.Forms;

namespace IxtaRex
{
    /// <summary>
    /// Process-wide install state shared by the setup forms: user choices plus the lists of
    /// everything created, which UnInstallData.Save writes out.
    /// </summary>
    class Run
    {
        /// <summary>
        /// Closes a form and then each owner up the chain, so a nested wizard page can end the
        /// whole dialog stack; null does nothing.
        /// </summary>
        public static void CloseOwner(Form f)
        {
            if (f != null)
            {
                Form pf = f.Owner;
                // The owner is read before Close, so the chain is still walked after this form is
                // gone.
                f.Close();
                if (pf != null)
                {
                    CloseOwner(pf);
                }
            }
        }

        private static string _TargetPath = "";
        private static string _VirtualPath = "";
        /// <summary>
        /// Defaults to the standard HTTP port until the user picks another.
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
        private static long _SiteID = 0;
        private static VirtualPathType _VirtualPathType;

        /// <summary>
        /// These lists only grow during setup; each entry is a full path later removed on
        /// uninstall.
        /// </summary>
        private static List<string> _InstallFiles = new List<string>();
        private static List<string> _InstallDirs = new List<string>();
        private static List<string> _DesktopShortcuts = new List<string>();
        private static List<string> _ProgramsShortcuts = new List<string>();
        private static List<RegistryKeyInfo> _RegistryKeys = new List<RegistryKeyInfo>();
        private static string _ProgramsPath = "";

        private static RunEnvionment _RunEnvionment;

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
        /// Relative folder with a trailing backslash, so callers append file names directly.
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
    }
}
