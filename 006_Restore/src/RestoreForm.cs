/*
 * Restores an installed web application after Windows is reinstalled or the program is moved to
 * another machine, driven from a small form. Loading the form shows a wait dialog on its own
 * thread and runs a check that can open an update dialog. The start button checks that the install
 * log and web-service config exist, that the program runs from the recorded target folder, and
 * that this version is not already registered. It then rewrites the config and starts StartRestore
 * on a worker thread. StartRestore recreates services, permissions, shortcuts and registry
 * entries, saves the new paths back to the log, and removes the service if a later step fails.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using CyvaTor;
using IxtaRex;
using UnInstall;

namespace Restore
{
    public partial class RestoreForm : Form
    {
        public RestoreForm()
        {
            InitializeComponent();
            // StartRestore runs on a worker thread and writes to StateText and lbxInstallerInfo
            // directly, so the cross-thread check is turned off for every control of this form.
            CheckForIllegalCrossThreadCalls = false;
        }        

        /// <summary>
        /// Runs every check on the UI thread and returns after the first one that fails, showing a
        /// message. Only the Cassini environment is handled, and the restore itself starts on a new
        /// thread so the form keeps repainting.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            string logFile = Application.StartupPath + "\\Install_Log.config";
            string appConfig = Application.StartupPath + "\\bin\\app.config";

            if (!File.Exists(logFile))
            {
                MessageBox.Show("安装日志文件不存在。");
                return;
            }
            if (!File.Exists(appConfig))
            {
                MessageBox.Show("Web服务配置文件不存在。");
                return;
            }

            // Run.Initialize must come before any use of Run.RunEnvionment, TargetPath,
            // DatabaseType or VersionID below.
            Run.Initialize();
            if (Run.RunEnvionment == RunEnvionment.Cassini)
            {
                // The startup path gets a trailing backslash before the case-insensitive compare,
                // so TargetPath must end with one. For example, "D:\App" becomes "d:\app\" and
                // matches a TargetPath of "D:\APP\".
                bool isEqualsPath = (Application.StartupPath + "\\").ToLower() == Run.TargetPath.ToLower();
                if (!isEqualsPath)
                {
                    MessageBox.Show("安装目录不匹配，请先将文件复制到目录：" + Run.TargetPath);
                    try
                    {
                        // The target folder is created so the user can copy the files there. A
                        // failure is ignored because the method returns either way.
                        Directory.CreateDirectory(Run.TargetPath);
                    }
                    catch
                    { }
                    return;
                }
                if (TestVersion())
                {
                    MessageBox.Show("已经恢复。");
                    return;
                }
                // With SQL Server, web.config must already exist and the connection dialog must
                // end with OK before anything is changed. Any other result leaves the files as
                // they were and starts no thread.
                if (Run.DatabaseType == DatabaseType.SqlServer)
                {
                    System.IO.FileInfo f = new System.IO.FileInfo(Run.TargetPath + "web.config");
                    if (!f.Exists)
                    {
                        System.Windows.Forms.MessageBox.Show("配置文件web.config不存在。");
                        return;
                    }

                    SQLManger dbConnection = new SQLManger();
                    if (dbConnection.ShowDialog() == DialogResult.OK)
                    {
                        // The WebServer schema from AppConfig is loaded first so that IgnoreSchema
                        // reads Port as Int32 and keeps only the four known columns. Port and
                        // VirtualPath go into Run, and Path is replaced with the current target
                        // folder before the file is written back.
                        DataSet webServer = AppConfig();
                        webServer.ReadXml(Run.TargetPath + "bin\\app.config", XmlReadMode.IgnoreSchema);
                        DataTable webServerTable = webServer.Tables["WebServer"];
                        Run.ServicePort = Convert.ToInt32(webServerTable.Rows[0]["Port"]);
                        Run.VirtualPath = webServerTable.Rows[0]["VirtualPath"].ToString();
                        webServerTable.Rows[0]["Path"] = Run.TargetPath;
                        webServer.WriteXml(Run.TargetPath + "bin\\app.config");

                        Thread thread = new Thread(new ThreadStart(StartRestore));
                        thread.Start();
                    }
                }
                else
                {
                    DataSet webServer = AppConfig();
                    webServer.ReadXml(Run.TargetPath + "bin\\app.config", XmlReadMode.IgnoreSchema);
                    DataTable webServerTable = webServer.Tables["WebServer"];
                    Run.ServicePort = Convert.ToInt32(webServerTable.Rows[0]["Port"]);
                    Run.VirtualPath = webServerTable.Rows[0]["VirtualPath"].ToString();
                    webServerTable.Rows[0]["Path"] = Run.TargetPath;
                    webServer.WriteXml(Run.TargetPath + "bin\\app.config");

                    Thread thread = new Thread(new ThreadStart(StartRestore));
                    thread.Start();
                }
            }
            else
            {
                MessageBox.Show("此工具不支持安装在IIS里的用户。");
            }
        }

        /// <summary>
        /// Returns true only when the registry holds a Version value equal to Run.VersionID. A
        /// missing key or value counts as not yet restored.
        /// </summary>
        private bool TestVersion()
        {
            object installFirstVersionID = SearchVersion();
            if (installFirstVersionID != null)
            {
                if (installFirstVersionID.ToString() == Run.VersionID)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        private object SearchVersion()
        {
            // The key name joins SoftName and VersionID with no separator, under
            // HKEY_CURRENT_USER\Software.
            string keyName = string.Format(@"Software\{0}{1}", Run.SoftName, Run.VersionID);
            RegistryKey unkown = Registry.CurrentUser;
            RegistryKey key = unkown.OpenSubKey(keyName);
            object value = null;
            if (key != null)
            {
                // GetValue returns null here when the key exists but has no Version value, so the
                // caller sees the same result as for a missing key.
                value = key.GetValue("Version", null);
                key.Close();
                unkown.Close();
            }
            return value;
        }

        /// <summary>
        /// Steps run in a fixed order, each shown in the status label and added to the top of the
        /// list. Any exception ends the remaining steps and goes to the catch below.
        /// </summary>
        public void StartRestore()
        {
            try
            {
                if (Run.RunEnvionment == RunEnvionment.Cassini)
                {
                    StateText.Text = "正在创建服务…";
                    lbxInstallerInfo.Items.Insert(0, "正在创建服务…");
                    Thread.Sleep(2000);
                    try
                    {
                        // The web service and, when its file exists, the monitor service are
                        // installed. Errors from the monitor are swallowed so they cannot stop the
                        // restore.
                        ServiceInstaller serviceInstaller = new ServiceInstaller();
                        serviceInstaller.InstallService(Run.TargetPath + "bin\\WebService.exe", Run.ServiceName, "蓝桥Web服务器(" + Run.ServiceName + ")");
                        InstallerTools.SetService(Run.ServiceName, 0x110, 2);

                        try
                        {
                            //安装服务保护器
                            string monitorFile = Run.TargetPath + "bin\\MonitorService.exe";
                            if (File.Exists(monitorFile))
                            {
                                string fs = Run.ServiceName + "_Monitor";
                                ServiceInstaller monitorServiceInstaller = new ServiceInstaller();
                                monitorServiceInstaller.InstallService(monitorFile, fs, "蓝桥Web服务保护器(" + fs + ")");
                                InstallerTools.SetService(fs, 0x110, 2);
                            }
                        }
                        catch
                        { }
                    }
                    finally
                    {
                        // This flag is set in finally, so it becomes true even when installing the
                        // main service throws. The catch block below then tries to remove it.
                        Run.IsCreateService = true;
                    }
                    lbxInstallerInfo.Items.Insert(0, "服务创建完成。");
                }

                // App_Data, Log, Temp and Xml folders and web.config get their permissions set
                // here. Setting them is not limited to Cassini.
                InstallerTools.AddDirectorySecurity(Run.TargetPath + "App_Data");
                InstallerTools.AddFileSecurity(Run.TargetPath + "web.config");
                InstallerTools.AddDirectorySecurity(Run.TargetPath + "Log");
                InstallerTools.AddDirectorySecurity(Run.TargetPath + "Temp");
                InstallerTools.AddDirectorySecurity(Run.TargetPath + "Xml");

                //创建临时文件夹:C:\WINDOWS\Microsoft.NET\Framework\v2.0.50727\Temporary ASP.NET Files
                try
                {
                    string system = Environment.GetFolderPath(Environment.SpecialFolder.System);
                    // This takes the parent of the system folder. For example,
                    // "C:\Windows\System32" gives "C:\Windows". A failure here is ignored and does
                    // not stop the restore.
                    string upSystem = system.Substring(0, system.LastIndexOf("\\"));
                    string dir = upSystem + @"\Microsoft.NET\Framework\v2.0.50727\Temporary ASP.NET Files";
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                }
                catch
                { }

                if (Run.IsCreateProgramsShortcut || Run.IsCreateDesktopShortcut)
                {
                    StateText.Text = "正在创建程序快捷方式…";
                    lbxInstallerInfo.Items.Insert(0, StateText.Text);
                    Thread.Sleep(1000);

                    if (Run.IsCreateProgramsShortcut)
                    {
                        // Each list is cleared before its shortcuts are created. The save step
                        // further down reads these lists to fill the shortcut paths in
                        // Install_Log.config.
                        Run.ProgramsShortcuts.Clear();
                        Shortcut.CreateProgramsShortcut();
                    }
                    if (Run.IsCreateDesktopShortcut)
                    {
                        Run.DesktopShortcuts.Clear();
                        Shortcut.CreateDesktopShortcut();
                    }
                }

                StateText.Text = "正在写入注册表…";
                lbxInstallerInfo.Items.Insert(0, StateText.Text);
                Thread.Sleep(1000);
                InstallerTools.WriteRegistryKey();
                lbxInstallerInfo.Items.Insert(0, "注册表写入完成。");

                StateText.Text = "保存参数…";
                lbxInstallerInfo.Items.Insert(0, StateText.Text);
                Thread.Sleep(1000);
                DataSet installParaDataSet = new DataSet("NewDataSet");
                installParaDataSet.ReadXml(Run.TargetPath + "Install_Log.config");

                string currProgramsText = Run.ProgramsText;
                string currProgrameString = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                // The Programs menu path is rebuilt for the current user. For example, the
                // Programs folder plus "\" plus ProgramsText gives the folder name, which is
                // stored both in Run and in the Base table.
                string currProgramsPath = currProgrameString + @"\" + currProgramsText;
                Run.ProgramsPath = currProgramsPath;
                installParaDataSet.Tables["Base"].Rows[0]["ProgramsPath"] = currProgramsPath;

                if (Run.IsCreateDesktopShortcut)
                {
                    // Only the first DesktopShortcuts row is overwritten, using the first desktop
                    // entry in Run. The ProgramsShortcuts table, by contrast, is emptied and
                    // refilled with one row per path.
                    installParaDataSet.Tables["DesktopShortcuts"].Rows[0]["Path"] = Run.DesktopShortcuts[0];
                }
                if (Run.IsCreateProgramsShortcut)
                {
                    DataTable table = installParaDataSet.Tables["ProgramsShortcuts"];
                    table.Rows.Clear();
                    foreach (string item in Run.ProgramsShortcuts)
                    {
                        DataRow newRow = table.NewRow();
                        newRow["Path"] = item;
                        table.Rows.Add(newRow);
                    }
                }

                installParaDataSet.WriteXml(Run.TargetPath + "Install_Log.config");
                lbxInstallerInfo.Items.Insert(0, "参数保存完成。");

                StateText.Text = "";
                MessageBox.Show("软件恢复成功。");
            }
            catch(Exception ex)
            {
                // After the error is shown, only the main web service is uninstalled and its
                // executable's process ended. A failure while doing so is listed with its full
                // text, and the four-second pause keeps it on screen before the thread ends.
                MessageBox.Show(ex.Message, "出错：", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                if (Run.IsCreateService)
                {
                    try
                    {
                        StateText.Text = "正在移除服务…";
                        lbxInstallerInfo.Items.Insert(0, StateText.Text);
                        Thread.Sleep(2000);
                        ServiceInstaller serviceInstaller = new ServiceInstaller();
                        serviceInstaller.UnInstallService(Run.ServiceName);
                        InstallerTools.KillProcess(Run.TargetPath + @"bin\WebService.exe");
                        lbxInstallerInfo.Items.Insert(0, "服务移除成功。");
                    }
                    catch (Exception eee)
                    {
                        StateText.Text = "清除服务失败…";
                        lbxInstallerInfo.Items.Insert(0, "清除服务失败。原因：" + eee.ToString());
                        Thread.Sleep(4000);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an empty DataSet whose only table, WebServer, fixes the column names and types
        /// that ReadXml maps app.config into.
        /// </summary>
        private static DataSet AppConfig()
        {
            DataSet dataSet = new DataSet();
            DataTable table = new DataTable("WebServer");
            table.Columns.Add("Port", Type.GetType("System.Int32"));
            table.Columns.Add("VirtualPath", Type.GetType("System.String"));
            table.Columns.Add("Path", Type.GetType("System.String"));
            table.Columns.Add("ServiceName", Type.GetType("System.String"));
            dataSet.Tables.Add(table);
            return dataSet;
        }

        private void RestoreForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Ends the whole process, including the restore worker thread and the wait-dialog
            // thread, which would otherwise keep it running after the form closes.
            Environment.Exit(0);
        }

        private void RestoreForm_Load(object sender, EventArgs e)
        {
            // The wait dialog is shown first so it stays visible while the file cleanup and the
            // check below run.
            ShowMsg();
            try
            {
                // Removes a leftover ~Restore.exe next to the program. Errors such as the file
                // being in use are ignored.
                if (File.Exists(Application.StartupPath + "\\~Restore.exe"))
                {
                    File.Delete(Application.StartupPath + "\\~Restore.exe");
                }
            }
            catch
            { }

            // A result of 1 opens the Update dialog modally, after the wait dialog is closed.
            // Cancel closes this form, which exits the process through RestoreForm_FormClosed. Any
            // other result keeps the form open.
            int flag = VerifySoft.Verify();
            if (flag == 1)
            {
                CloseMsg();
                Update form2 = new Update();
                form2.Exit = true;

                form2.StartPosition = FormStartPosition.CenterScreen;
                form2.WindowState = FormWindowState.Normal;
                form2.Activate();
                if (form2.ShowDialog() == DialogResult.Cancel)
                {
                    Close();
                }
            }
            CloseMsg();
        }

        #region 显示WAIT
        public const int WS_SHOWNORMAL = 1;
        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// The wait dialog is created together with the form and shown on the thread held in m.
        /// </summary>
        Msg msg = new Msg();
        Thread m = null;
        /// <summary>
        /// 展示等待界面
        /// </summary>
        private void ShowMsg()
        {
            m = new Thread(new ThreadStart(_ShowMsg));
            m.Start();
        }

        private void _ShowMsg()
        {
            this.msg.ShowDialog();
            this.msg.WindowState = FormWindowState.Normal;
            ShowWindowAsync(this.msg.Handle, RestoreForm.WS_SHOWNORMAL);
            SetForegroundWindow(this.msg.Handle);
            this.Activate();
        }

        /// <summary>
        /// 关闭等待界面
        /// </summary>
        private void CloseMsg()
        {
            if (msg != null)
            {
                // IsClose is set before Close, and Close is called only once the dialog's window
                // handle exists. Calling this method a second time, as RestoreForm_Load can do,
                // just repeats both steps.
                msg.IsClose = true;
                if (msg.IsHandleCreated) msg.Close();
            }
        }
        #endregion
    }
}
