/*
 * Builds and removes Windows .lnk shortcuts for the installed program, on the desktop and in a
 * Start-menu folder named by Config.ProgramsText. GetPath turns each ShortcutType into a full .lnk
 * path, or null when the matching Config name is empty; callers skip nulls. The create methods
 * pick each shortcut's target from Config.DesktopShortcutType and Run.RunEnvionment, write it
 * through WindowsShortcut.Shortcut, and append its path to Run's lists so UnInstallData.Save can
 * log it. The delete methods rebuild the paths from Config instead of reading those lists. Both
 * CreateShortcut overloads catch every exception, so a failed shortcut never stops the caller.
 */
using System;
using System.IO;
using System.Windows.Forms;
using WindowsShortcut;
using System.Data;
using UnInstall;
namespace IxtaRex
{
    class Shortcut
    {
        /// <summary>
        /// 获取路径
        /// </summary>
        /// <param name="ps"></param>
        /// <returns></returns>
        public static string GetPath(ShortcutType ps)
        {
            // Stays null when the chosen Config name is empty or the type has no case.
            // File.Exists(null) returns false, so the delete methods skip it.
            string result = null;
            string programsText = Config.ProgramsText;
            switch (ps)
            {
                case ShortcutType.DesktopText:
                    // Example: DeskTopText "App" gives "<Desktop folder>\App.lnk".
                    if (!string.IsNullOrEmpty(Config.DeskTopText)) result = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\" + Config.DeskTopText + ".lnk";
                    break;
                case ShortcutType.ProgramsText:
                    // This entry is both checked against and named after Config.DeskTopText,
                    // inside the ProgramsText folder. Example: ProgramsText "Suite" and
                    // DeskTopText "App" give "<Programs>\Suite\App.lnk".
                    if (!string.IsNullOrEmpty(Config.DeskTopText)) result = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + programsText + "\\" + Config.DeskTopText + ".lnk";
                    break;
                case ShortcutType.ProgramsUpdate:
                    if (!string.IsNullOrEmpty(Config.ProgramsUpdate)) result = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + programsText + "\\" + Config.ProgramsUpdate + ".lnk";
                    break;
                case ShortcutType.ProgramsNetwork:
                    if (!string.IsNullOrEmpty(Config.ProgramsNetwork)) result = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + programsText + "\\" + Config.ProgramsNetwork + ".lnk";
                    break;
                case ShortcutType.ProgramsManger:
                    // The ProgramsManger type takes its file name from Config.ProgramsCassini.
                    if (!string.IsNullOrEmpty(Config.ProgramsCassini)) result = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + programsText + "\\" + Config.ProgramsCassini + ".lnk";
                    break;
                case ShortcutType.ProgramsHelp:
                    if (!string.IsNullOrEmpty(Config.ProgramsHelp)) result = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + programsText + "\\" + Config.ProgramsHelp + ".lnk";
                    break;
                case ShortcutType.ProgramsUnInstall:
                    if (!string.IsNullOrEmpty(Config.ProgramsUnInstall)) result = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + programsText + "\\" + Config.ProgramsUnInstall + ".lnk";
                    break;
            }
            return result;
        }

        /// <summary>
        /// 结构数据
        /// </summary>
        /// <returns></returns>
        private static System.Data.DataSet AppConfig()
        {
            // Gives ReadXml a WebServer table with a typed Port column, so that, with
            // IgnoreSchema, only these three columns are kept from bin\app.config.
            System.Data.DataSet ds = new System.Data.DataSet();

            DataTable dt = new DataTable("WebServer");
            dt.Columns.Add("Port", System.Type.GetType("System.Int32"));
            dt.Columns.Add("VirtualPath", System.Type.GetType("System.String"));
            dt.Columns.Add("Path", System.Type.GetType("System.String"));
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// 生成程序菜单快捷方式
        /// </summary>
        public static void CreateProgramsShortcut()
        {
            string programsText = Config.ProgramsText;
            // Must exist before any .lnk is saved inside it. CreateDirectory does nothing if the
            // folder is already there.
            string programsPath = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + programsText;
            Directory.CreateDirectory(programsPath);
            // Recorded so that DeleteProgramsShortcut can later remove the folder.
            Run.ProgramsPath = programsPath;
            string path = "";
            // Mode 0 makes the main entry open a local URL through the single-argument
            // CreateShortcut. Any other mode points the shortcut at TargetPath +
            // Config.DesktopShortcutFileName.
            if (Config.DesktopShortcutType == 0)//使用IE默认
            {
                if (Run.RunEnvionment == RunEnvionment.Cassini)
                {
                    //由于在程序菜单的程序组显然不合适，所以这里直接转入
                    path = GetPath(ShortcutType.ProgramsManger);
                    if (!string.IsNullOrEmpty(path))
                    {
                        // In mode 0 under Cassini, no ProgramsText entry is made; only the
                        // bin\MTSManger.exe shortcut is created.
                        CreateShortcut(path, Run.TargetPath + "bin\\MTSManger.exe", Run.TargetPath + "bin\\MTSManger.exe", "");
                        Run.ProgramsShortcuts.Add(path);
                    }
                }
                else if (Run.RunEnvionment == RunEnvionment.IIS)
                {
                    path = GetPath(ShortcutType.ProgramsText);
                    if (!string.IsNullOrEmpty(path))
                    {
                        // Under IIS the single-argument overload builds the URL from the IIS
                        // site's protocol and port.
                        CreateShortcut(path);
                        Run.ProgramsShortcuts.Add(path);
                    }
                }
            }
            else//桌面文件
            {
                if (Run.RunEnvionment == RunEnvionment.Cassini)
                {
                    // Under Cassini in file mode, both the program-file shortcut and the manager
                    // shortcut are created.
                    path = GetPath(ShortcutType.ProgramsText);
                    if (!string.IsNullOrEmpty(path))
                    {
                        CreateShortcut(path, Run.TargetPath + Config.DesktopShortcutFileName, Run.TargetPath + Config.DesktopShortcutFileName, "");
                        Run.ProgramsShortcuts.Add(path);
                    }
                    path=GetPath(ShortcutType.ProgramsManger);
                    if (!string.IsNullOrEmpty(path))
                    {
                        CreateShortcut(path, Run.TargetPath + "bin\\MTSManger.exe", Run.TargetPath + "bin\\MTSManger.exe", "");
                        Run.ProgramsShortcuts.Add(path);
                    }
                }
                else
                {
                    path = GetPath(ShortcutType.ProgramsText);
                    if (!string.IsNullOrEmpty(path))
                    {
                        CreateShortcut(path, Run.TargetPath + Config.DesktopShortcutFileName, Run.TargetPath + Config.DesktopShortcutFileName, "");
                        Run.ProgramsShortcuts.Add(path);
                    }
                }
            }
            // The update, network, help and uninstall shortcuts are created in every mode, each
            // only when its Config name is set, and each points at a fixed file under TargetPath.
            path = GetPath(ShortcutType.ProgramsUpdate);
            if (!string.IsNullOrEmpty(path))
            {
                CreateShortcut(path, Run.TargetPath + "update.exe", Run.TargetPath + "update.exe", "");
                Run.ProgramsShortcuts.Add(path);
            }
            path = GetPath(ShortcutType.ProgramsNetwork);
            if (!string.IsNullOrEmpty(path))
            {
                CreateShortcut(path, Run.TargetPath + "NetHelper.exe", Run.TargetPath + "NetHelper.exe", "");
                Run.ProgramsShortcuts.Add(path);
            }
            path = GetPath(ShortcutType.ProgramsHelp);
            if (!string.IsNullOrEmpty(path))
            {
                // The target is Help.chm, but the icon comes from Images\Help.ico.
                CreateShortcut(path, Run.TargetPath + "Help.chm", Run.TargetPath + "Images\\Help.ico", "");
                Run.ProgramsShortcuts.Add(path);
            }
            path = GetPath(ShortcutType.ProgramsUnInstall);
            if (!string.IsNullOrEmpty(path))
            {
                CreateShortcut(path, Run.TargetPath + "UnInstall.exe", Run.TargetPath + "UnInstall.exe", "");
                Run.ProgramsShortcuts.Add(path);
            }
        }

        /// <summary>
        /// 生成桌面快捷方式，通过IE打开
        /// </summary>
        public static void CreateDesktopShortcut()
        {
            // The single-argument overload decides the target, so the desktop entry is a URL or a
            // file shortcut depending on DesktopShortcutType and RunEnvionment.
            string path = GetPath(ShortcutType.DesktopText);
            if (!string.IsNullOrEmpty(path))
            {
                CreateShortcut(path);
                Run.DesktopShortcuts.Add(path);
            }
        }

        /// <summary>
        /// 删除程序菜单快捷方式
        /// </summary>
        public static void DeleteProgramsShortcut()
        {
            // Paths are rebuilt from the current Config, not taken from Run.ProgramsShortcuts.
            // Each file is deleted only if it exists.
            string path = GetPath(ShortcutType.ProgramsText);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            path = GetPath(ShortcutType.ProgramsUpdate);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            path = GetPath(ShortcutType.ProgramsNetwork);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            path = GetPath(ShortcutType.ProgramsManger);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            path = GetPath(ShortcutType.ProgramsHelp);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            path = GetPath(ShortcutType.ProgramsUnInstall);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            // The folder is removed only when it holds no files and no subfolders, so the
            // recursive delete never removes user content.
            string programsPath = Run.ProgramsPath;
            if (Directory.Exists(programsPath))
            {
                string[] fs = Directory.GetFiles(programsPath);
                string[] ds = Directory.GetDirectories(programsPath);
                if (fs.Length == 0 && ds.Length == 0)
                {
                    Directory.Delete(programsPath, true);
                }
            }
        }

        /// <summary>
        /// 删除桌面快捷方式
        /// </summary>
        public static void DeleteDesktopShortcut()
        {
            string path = GetPath(ShortcutType.DesktopText);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 创建快捷方式
        /// </summary>
        public static void CreateShortcut(string SavePath)
        {
            try
            {
                if (Config.DesktopShortcutType == 0)//IE
                {
                    if (Run.RunEnvionment == RunEnvionment.Cassini)
                    {
                        DataSet ds = AppConfig();
                        // Reads the Cassini settings from TargetPath\bin\app.config. A missing
                        // file or an empty WebServer table throws, and the outer catch leaves no
                        // shortcut at all.
                        ds.ReadXml(Run.TargetPath + "bin\\app.config", System.Data.XmlReadMode.IgnoreSchema);
                        // These defaults are always overwritten by the row values on the next
                        // lines.
                        string port = "80";
                        string virtualPath = "/";
                        DataTable dt = ds.Tables["WebServer"];
                        port = dt.Rows[0]["Port"].ToString();
                        virtualPath = dt.Rows[0]["VirtualPath"].ToString();
                        CreateShortcut(SavePath, string.Format("{0}://127.0.0.1{1}{2}", "http", port == "80" ? "" : ":" + port, string.IsNullOrEmpty(virtualPath) ? "/Default.aspx" : virtualPath + "Default.aspx"), Run.TargetPath + "Images\\ICO.ico", "");
                    }
                    else if (Run.RunEnvionment == RunEnvionment.IIS)
                    {
                        ServerManager sm = new ServerManager(Run.SiteID);
                        CreateShortcut(SavePath, string.Format("{0}://127.0.0.1{1}/{2}", sm.Protocol, sm.Port == 80 ? "" : ":" + sm.Port, Run.VirtualPath), Run.TargetPath + "Images\\ICO.ico", "");
                    }
                }
                else
                {
                    // Same target as the file-mode shortcuts in CreateProgramsShortcut: the
                    // program file, which also supplies the icon.
                    CreateShortcut(SavePath, Run.TargetPath + Config.DesktopShortcutFileName, Run.TargetPath + Config.DesktopShortcutFileName, "");
                }
            }
            catch { }
        }

        /// <summary>
        /// 创建快捷方式
        /// </summary>
        public static void CreateShortcut(string SavePath, string Target, string IcoPath, string Description)
        {
            try
            {
                // Arguments are always empty, and the working directory is the target's folder.
                // Any error, including in Save, is caught and not reported.
                WindowsShortcut.Shortcut objShortcut = new WindowsShortcut.Shortcut();
                objShortcut.Path = Target;
                objShortcut.Arguments = "";
                objShortcut.WorkingDirectory = Path.GetDirectoryName(Target);
                objShortcut.IconLocation = IcoPath;
                objShortcut.Description = Description;
                objShortcut.Save(SavePath);
            }
            catch { }
        }
    }
}
