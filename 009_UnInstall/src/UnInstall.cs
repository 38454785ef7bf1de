/*
 * Uninstalls the client for the current user, all from the form's constructor. GetClientKey picks
 * the registry key name, and GetInstallerPath turns it into the install folder. UnInstallClient
 * then unregisters the COM dll with RegAsm, deletes it, empties the folder, removes the shortcuts
 * and finally deletes the registry keys. The key name and the folder are the only values passed
 * between steps. An exception that escapes any step reaches the constructor's catch, which shows
 * the message and exits, so later steps are skipped.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;
using System.Threading;

namespace UnInstall
{
    public class UnInstall : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 打印客户端记录安装目录（InstallerPath）的注册表键，在 HKEY_CURRENT_USER\Software 下；
        /// 与 NorvoVio 的 ClientPrintSet 读取的键相同，先找第一个，再找第二个。
        /// </summary>
        private static readonly string[] ClientKeys = { "NorvoVio5.0", "CytaniaClient5.0" };

        /// <summary>
        /// Every path ends in Environment.Exit(0), so the process stops before Application.Run in
        /// Main ever shows this form.
        /// </summary>
        public UnInstall()
        {
            try
            {
                // A false result means the user cancelled the dll deletion; the program then exits
                // without a message.
                if (UnInstallClient(GetClientKey()))
                {
                    MessageBox.Show("卸载完成。");
                    Environment.Exit(0);
                }
                else
                {
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                // For example, a file in the install folder that cannot be deleted lands here, and
                // shortcut and registry removal are skipped.
                MessageBox.Show(ex.Message);

                Environment.Exit(0);
            }
        }

        /// <summary>
        /// 卸载打印客户端：注销并删除 NorvoVio.dll，再删除安装目录（保留卸载程序与配置文件）、
        /// 快捷方式和注册表键。用户放弃删除 NorvoVio.dll 时返回 false，其余各步不做。
        /// </summary>
        /// <param name="keyName">HKEY_CURRENT_USER\Software 下记录安装目录的键名</param>
        internal static bool UnInstallClient(string keyName)
        {
            // The install folder is InstallerPath itself, which ends with a backslash because
            // DeleteDll appends the file name directly.
            string path = GetInstallerPath(keyName);

            // 先注销 COM 控件，再删除它的 dll
            RegAsm(path, 32);
            // On 64-bit systems the dll is unregistered again with the Framework64 RegAsm; both
            // runs come before DeleteDll, so the file still exists for RegAsm.
            if (Environment.Is64BitOperatingSystem) RegAsm(path, 64);

            if (DeleteDll(path))
            {
                // DeleteDir keeps the uninstaller and config files, so the install folder itself
                // survives when any of them are there.
                DeleteDir(path);
                DeleteProgramsShortcut();
                DeleteRegistryKey(keyName);
                return true;
            }
            return false;
        }

        /// <summary>
        ///注销
        /// </summary>
        /// <param name="path">工作目录</param>
        /// <param name="target">版本</param>
        private static void RegAsm(string path, int target)
        {
            // A failure here, such as no RegAsm.exe at the built path, is only shown in a message;
            // UnInstallClient still goes on to DeleteDll.
            try
            {
                Process pro = new Process();
                // windir is the parent of the system folder on Windows; on Mono, which has no system
                // folder, it points at the RegAsm stand-in (stubs/RegAsm).
                string WinPath = Environment.GetEnvironmentVariable("windir");
                if (string.IsNullOrEmpty(WinPath))
                {
                    DirectoryInfo theDirSys = new DirectoryInfo(Environment.SystemDirectory);
                    WinPath = theDirSys.Parent.FullName;
                }
                //使用RegAsm.exe 程序去注销NorvoVio.dll
                pro.StartInfo.FileName = WinPath + @"\Microsoft.NET\Framework" + (target == 64 ? "64" : "") + @"\v2.0.50727\RegAsm.exe";
                // With target 64 the program is
                // ...\Microsoft.NET\Framework64\v2.0.50727\RegAsm.exe, run with /u and the dll
                // path in quotes so that a path with spaces stays one argument.
                pro.StartInfo.Arguments = string.Format(@"/u ""{0}NorvoVio.dll""", path);
                //定义创建的进程不启动win窗口
                pro.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                pro.Start();
                pro.WaitForExit();
                pro.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }


        // 删除文件夹
        public static void DeleteDir(string path)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(path);
            foreach (FileSystemInfo fInfo in dirInfo.GetFileSystemInfos())
            {
                if (fInfo is FileInfo)
                {
                    // Kept names are matched by EndsWith ignoring case, so Uninstall.exe or any
                    // name ending in app.config stays; a delete that fails throws out of the whole
                    // uninstall.
                    if (!fInfo.Name.EndsWith("uninstall.exe", StringComparison.InvariantCultureIgnoreCase) && !fInfo.Name.EndsWith("app.config", StringComparison.InvariantCultureIgnoreCase) && !fInfo.Name.EndsWith("print.config", StringComparison.InvariantCultureIgnoreCase))
                    {
                        KillProcess(fInfo.FullName);
                        fInfo.Delete();
                    }
                }
                else
                {
                    if (fInfo is DirectoryInfo) DeleteDir(fInfo.FullName);
                }
            }

            // A folder still holding kept files is left in place; the recursive delete only runs
            // once it is empty.
            if (dirInfo.GetFileSystemInfos().Length <= 0)
                Directory.Delete(dirInfo.FullName, true);
        }

        public static bool DeleteDll(string targetPath)
        {
            string dllName = targetPath + "NorvoVio.dll";
            try
            {
                // File.Delete does not throw for a missing file, so an already removed dll counts
                // as success.
                File.Delete(dllName);
                return true;
            }
            catch
            {
                DialogResult dr = MessageBox.Show("无法删除NorvoVio.dll。", "", MessageBoxButtons.RetryCancel);
                if (dr == DialogResult.Retry)
                {
                    // The dialog repeats through recursion until the delete succeeds or the user
                    // picks Cancel.
                    return DeleteDll(targetPath);
                }
                else
                {
                    return false;
                }
            }
        }

        // 删除快捷方式
        public static void DeleteProgramsShortcut()
        {
            // The same shortcut name is removed from the current user's desktop and Programs menu;
            // File.Exists skips whichever is absent.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\麦田打印服务器.lnk";
            if (File.Exists(path)) File.Delete(path);
            path = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\麦田打印服务器.lnk";
            if (File.Exists(path)) File.Delete(path);
            
        }

        // 删除注册表
        public static void DeleteRegistryKey(string keyName)
        {
            RegistryKey key = Registry.CurrentUser;
            // This must run after GetInstallerPath, which reads this key. CreateSubKey opens or
            // creates the parent. With false, a missing subkey is not an error, but DeleteSubKey
            // fails if the subkey has child keys.
            key = Registry.CurrentUser.CreateSubKey("Software");
            key.DeleteSubKey(keyName, false);
            key.Close();

            key = Registry.LocalMachine;
            // The same key name is also removed from the machine-wide uninstall list; CreateSubKey
            // opens it for writing, so an error here surfaces after the files are already gone.
            key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall");
            key.DeleteSubKey(keyName, false);
            key.Close();
        }

        public static void KillProcess(string path)
        {
            // Reading MainModule throws for processes whose modules cannot be read; the empty
            // catch skips those and moves on.
            Process[] pros = Process.GetProcesses();

            foreach (Process pro in pros)
            {
                try
                {
                    // Paths are compared after ToLower, so C:\App\X.EXE matches c:\app\x.exe; only
                    // the first match is killed, then the loop stops after a two-second pause.
                    if (pro.MainModule.FileName.ToLower() == path.ToLower())
                    {
                        pro.Kill();
                        pro.WaitForExit();
                        pro.Close();

                        Thread.Sleep(2000);
                        break;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// 第一个存在的打印客户端注册表键名；都不存在时为第一个。
        /// </summary>
        private static string GetClientKey()
        {
            foreach (string name in ClientKeys)
            {
                RegistryKey regTree = Registry.CurrentUser.OpenSubKey(@"Software\" + name);
                if (regTree != null)
                {
                    regTree.Close();
                    return name;
                }
            }
            // A missing key still yields ClientKeys[0], so GetInstallerPath uses its default
            // folder and DeleteRegistryKey removes nothing for it.
            return ClientKeys[0];
        }

        /// <summary>
        /// Returns InstallerPath of the key, or the default install folder on drive C when the key
        /// or value is absent.
        /// </summary>
        private static string GetInstallerPath(string keyName)
        {
            string regTreePath = string.Format(@"Software\{0}", keyName);

            //查询内部版本信息
            RegistryKey skey = Registry.CurrentUser;
            RegistryKey regTree = skey.OpenSubKey(regTreePath);
            object regKeyValue = null;
            string path = "C:\\Program Files\\QuameTia\\JalleFen\\";

            if (regTree != null)
            {
                regKeyValue = regTree.GetValue("InstallerPath", null);
                regTree.Close();
                skey.Close();
            }
            if (regKeyValue != null)
            {
                // A value of any registry type is turned into text with ToString and used
                // unchanged.
                path = regKeyValue.ToString();
            }
            return path;
        }

        /// <summary>
        /// 清理资源
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // UnInstall
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(291, 37);
            this.Name = "UnInstall";
            this.Text = "UnInstall";
            this.ResumeLayout(false);
        }
    }
}
