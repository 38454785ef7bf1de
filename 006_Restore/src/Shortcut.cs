/*
 * Builds, creates and removes the .lnk files for the Start-menu program folder and the desktop.
 * GetPath is the one source of link locations, so create and delete agree as long as
 * Run.ProgramsText and Run.DeskTopText stay the same. Created paths are added to
 * Run.ProgramsShortcuts or Run.DesktopShortcuts. CreateProgramsShortcut also stores the folder in
 * Run.ProgramsPath, which DeleteProgramsShortcut reads later. Links are written by the
 * four-argument CreateShortcut, which swallows every exception.
 */
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using IxtaRex;
using UnInstall;


namespace Restore
{
    class Shortcut
    {
        #region 获取快捷方式
        /// <summary>
        /// Returns null for the two entries named by Run.DeskTopText when it is empty, and for any
        /// enum value not listed. Callers test the result with IsNullOrEmpty or File.Exists, which
        /// returns false for null. For example, with ProgramsText "App", the menu links go under
        /// &lt;Programs&gt;\App\ with their fixed file names.
        /// </summary>
        public static string GetPath(ShortcutType ps)
        {
            string ConnText = null;
            string PText = Run.ProgramsText;
            switch (ps)
            {
                case ShortcutType.DesktopText:
                    if (!string.IsNullOrEmpty(Run.DeskTopText))
                        ConnText = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\" + Run.DeskTopText + ".lnk";
                    break;
                case ShortcutType.ProgramsText:
                    // The program-menu entry uses Run.DeskTopText as its link name and depends on
                    // it, not on PText.
                    if (!string.IsNullOrEmpty(Run.DeskTopText))
                        ConnText = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + PText + "\\" + Run.DeskTopText + ".lnk";
                    break;
                case ShortcutType.ProgramsUpdate:
                    ConnText = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + PText + "\\更新升级.lnk";
                    break;
                case ShortcutType.ProgramsNetwork:
                    ConnText = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + PText + "\\网络设置.lnk";
                    break;
                case ShortcutType.ProgramsManger:
                    ConnText = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + PText + "\\Web服务器.lnk";
                    break;
                case ShortcutType.ProgramsHelp:
                    ConnText = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + PText + "\\使用帮助.lnk";
                    break;
                case ShortcutType.ProgramsUnInstall:
                    ConnText = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + PText + "\\卸载.lnk";
                    break;
            }
            return ConnText;
        }
        #endregion
        /// <summary>
        /// The WebServer table is declared first so that ReadXml with IgnoreSchema loads only Port,
        /// VirtualPath and Path into typed columns, with Port as Int32.
        /// </summary>
        private static DataSet AppConfig()
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable("WebServer");
            dt.Columns.Add("Port", Type.GetType("System.Int32"));
            dt.Columns.Add("VirtualPath", Type.GetType("System.String"));
            dt.Columns.Add("Path", Type.GetType("System.String"));
            ds.Tables.Add(dt);
            return ds;
        }
        #region 创建程序菜单快捷方式
        public static void CreateProgramsShortcut()
        {
            #region 创建程序菜单链接
            string ss = Run.ProgramsText;
            // The folder is created before any link is saved inside it. Its path is kept for the
            // empty-folder cleanup on delete.
            string s = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + ss;//程序菜单路径
            Directory.CreateDirectory(s);//创建目录
            Run.ProgramsPath = s;

            string sc = "";
            // The web server manager link is made only under Cassini. The other four links are
            // made in every environment.
            if (Run.RunEnvionment == RunEnvionment.Cassini)//Cassini
            {
                #region 创建WEB服务器
                sc = GetPath(ShortcutType.ProgramsManger);
                if (!string.IsNullOrEmpty(sc))
                {
                    Shortcut.CreateShortcut(sc, Run.TargetPath + "bin\\MTSManger.exe", Run.TargetPath + "bin\\MTSManger.exe", "");
                    Run.ProgramsShortcuts.Add(sc);
                }
                #endregion
            }

            #region 更新升级
            // Each path is recorded once CreateShortcut returns, even if writing failed silently.
            sc = GetPath(ShortcutType.ProgramsUpdate);
            if (!string.IsNullOrEmpty(sc))
            {
                Shortcut.CreateShortcut(sc, Run.TargetPath + "update.exe", Run.TargetPath + "update.exe", "");
                Run.ProgramsShortcuts.Add(sc);
            }
            #endregion

            #region 网络设置
            sc = GetPath(ShortcutType.ProgramsNetwork);
            if (!string.IsNullOrEmpty(sc))
            {
                Shortcut.CreateShortcut(sc, Run.TargetPath + "NetHelper.exe", Run.TargetPath + "NetHelper.exe", "");
                Run.ProgramsShortcuts.Add(sc);
            }
            #endregion

            #region 使用帮助
            // The help link targets the .chm file, so its icon comes from a separate .ico.
            sc = GetPath(ShortcutType.ProgramsHelp);
            if (!string.IsNullOrEmpty(sc))
            {
                Shortcut.CreateShortcut(sc, Run.TargetPath + "Help.chm", Run.TargetPath + "Images\\Help.ico", "");
                Run.ProgramsShortcuts.Add(sc);
            }
            #endregion

            #region 卸载
            sc = GetPath(ShortcutType.ProgramsUnInstall);
            if (!string.IsNullOrEmpty(sc))
            {
                Shortcut.CreateShortcut(sc, Run.TargetPath + "UnInstall.exe", Run.TargetPath + "UnInstall.exe", "");
                Run.ProgramsShortcuts.Add(sc);
            }
            #endregion

            #endregion
        }
        #endregion
        #region 创建桌面快捷方式
        /// <summary>
        /// The one-argument overload writes a link only under Cassini. Even so, the path goes into
        /// Run.DesktopShortcuts whenever GetPath returns one.
        /// </summary>
        public static void CreateDesktopShortcut()
        {
            string sc = GetPath(ShortcutType.DesktopText);
            if (!string.IsNullOrEmpty(sc))
            {
                Shortcut.CreateShortcut(sc);
                Run.DesktopShortcuts.Add(sc);
            }
        }
        #endregion
        #region 删除程序菜单快捷方式
        /// <summary>
        /// Removes all six program-folder locations GetPath defines, including the ProgramsText
        /// link that CreateProgramsShortcut never writes.
        /// </summary>
        public static void DeleteProgramsShortcut()
        {
            //删除快捷方式文件
            string sc = GetPath(ShortcutType.ProgramsText);
            if (File.Exists(sc))
            {
                File.Delete(sc);
            }
            sc = GetPath(ShortcutType.ProgramsUpdate);
            if (File.Exists(sc))
            {
                File.Delete(sc);
            }
            sc = GetPath(ShortcutType.ProgramsNetwork);
            if (File.Exists(sc))
            {
                File.Delete(sc);
            }
            sc = GetPath(ShortcutType.ProgramsManger);
            if (File.Exists(sc))
            {
                File.Delete(sc);
            }
            sc = GetPath(ShortcutType.ProgramsHelp);
            if (File.Exists(sc))
            {
                File.Delete(sc);
            }
            sc = GetPath(ShortcutType.ProgramsUnInstall);
            if (File.Exists(sc))
            {
                File.Delete(sc);
            }
            //删除空的程序菜单文件夹
            string s = Run.ProgramsPath;
            // The folder is deleted only when it has no files and no subfolders, so anything else
            // placed there keeps it.
            if (Directory.Exists(s))
            {
                if (Directory.GetFiles(s).Length == 0 && Directory.GetDirectories(s).Length == 0)
                {
                    Directory.Delete(s, true);
                }
            }
        }
        #endregion
        #region 删除桌面快捷方式
        public static void DeleteDesktopShortcut()
        {
            string sc = GetPath(ShortcutType.DesktopText);
            if (File.Exists(sc))
            {
                File.Delete(sc);
            }
        }
        #endregion
        #region 创建快捷方式文件,传入文件保存路径
        /// <summary>
        /// 创建快捷方式文件
        /// </summary>
        public static void CreateShortcut(string SavePath)
        {
            // Outside Cassini nothing is written. Under Cassini, a missing app.config, an empty
            // WebServer table or any other error is swallowed, and no link is made.
            try
            {
                if (Run.RunEnvionment == RunEnvionment.Cassini)//Cassini
                {
                    //web服务器端口配置
                    DataSet ds = AppConfig();
                    ds.ReadXml((Run.TargetPath + "bin\\app.config"), XmlReadMode.IgnoreSchema);
                    string port = "80";
                    string path = "/";
                    DataTable dt = ds.Tables["WebServer"];
                    // Only the first WebServer row is used.
                    port = dt.Rows[0]["Port"].ToString();
                    path = dt.Rows[0]["VirtualPath"].ToString();
                    string isPort = (port == "80") ? "" : ":" + port;
                    string url = string.Format("{0}://127.0.0.1{1}{2}", "http", isPort, (string.IsNullOrEmpty(path)) ? "/Default.aspx" : path + "Default.aspx");
                    CreateShortcut(SavePath, url, Run.TargetPath + "Images\\ICO.ico", "");
                }
            }
            catch { }
        }
        #endregion

        #region 创建快捷方式文件,传入文件保存路径
        /// <summary>
        /// 创建快捷方式文件,快捷方式的写入由WindowsShortcut.Shortcut类完成.
        /// </summary>
        public static void CreateShortcut(string SavePath, string Target, string IcoPath, string Description)
        {
            // Arguments is always blank, and the working directory is the target's directory part.
            try
            {
                WindowsShortcut.Shortcut lnksc = new WindowsShortcut.Shortcut();
                lnksc.Path = Target;
                lnksc.Arguments = "";
                lnksc.WorkingDirectory = Path.GetDirectoryName(Target);
                lnksc.IconLocation = IcoPath;
                lnksc.Description = Description;
                lnksc.Save(SavePath);
            }
            catch { }
        }
        #endregion
    }
}
