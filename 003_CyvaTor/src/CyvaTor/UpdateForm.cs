/*
 * Runs the program's update window: at construction it makes sure the main assembly and web.config
 * are present, checks that the update server answers, and asks the update web service for this
 * machine's license rows and the list of pending service packs. Load puts the packs in the grid
 * and reports the newest version to the owning Default form. The download button logs the machine
 * with the service, applies the adapter and registration checks, then starts a background thread.
 * That thread downloads each pack into the Update folder, extracts it into the startup folder, and
 * writes license fields and the last release date into web.config. Closing the form can abort that
 * thread and always hands control back to the owner form, whose timer is restarted. A wait dialog
 * runs on its own thread between ShowMsg and CloseMsg.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using CyvaTor;

namespace CyvaTor
{
    public partial class UpdateForm : Form
    {
        /// <summary>
        /// Wait dialog created once for the form's life; _ShowMsg shows it on a separate thread and
        /// CloseMsg shuts it.
        /// </summary>
        Msg msg = new Msg();
        GetSysInfo sys;
        /// <summary>
        /// Web service proxy created in the constructor and reused later by autoSet for a second
        /// license query.
        /// </summary>
        CyvaTor.softreg.UpdateService2012 ud;
        /// <summary>
        /// Service pack table from GetServicePack2; it stays null if the constructor never reaches
        /// that call, and Load and DownFiles then return early.
        /// </summary>
        private DataSet dsUpdates = null;
        /// <summary>
        /// True when GetLicenseInfo returned at least one row; it picks the title suffix, the
        /// messages shown and the flag sent with the update log.
        /// </summary>
        bool IsRegUser = true;
        Thread m;
        Thread down;
        string binPath = "";
        string updatePath = "";
        /// <summary>
        /// Session of the last row whose Path is a string, set in DownFiles and copied into the
        /// license row in autoSet.
        /// </summary>
        string session = "";

        /// <summary>
        /// Owner form, assigned in Load; DownFile and FormClosing call it, so the form has to be
        /// shown with a Default owner.
        /// </summary>
        Default d;

        public const Int32 WS_SHOWNORMAL = 1;
 
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        public UpdateForm()
        {
            // With cross-thread checks off, DownFiles on the download thread and CloseMsg can
            // touch controls directly without Invoke.
            Control.CheckForIllegalCrossThreadCalls = false;
            
            InitializeComponent();
            dataGridView1.AutoGenerateColumns = false;
            string name = swq.SoftName;

            if (name.StartsWith("SWTraining", StringComparison.CurrentCultureIgnoreCase))
            {
                name = "QuameTia Training";
            }

            if (name.StartsWith("VELLEREN", StringComparison.CurrentCultureIgnoreCase))
            {
                name = "QuameTia VELLEREN";
            }
            else
            {
                name = "QuameTia School";
            }

            this.Text = string.Format("{0} 更新程序",name);
            // The wait dialog covers the slow file and network checks below; the finally block
            // closes it whether they succeed or throw.
            ShowMsg();
            binPath = Application.StartupPath + "\\bin\\";
            updatePath = Application.StartupPath + "\\Update\\";
            // If the assembly is missing from bin, it is restored from the "~" backup that
            // btnDownload_Click writes; with no backup either, construction fails and the form
            // never opens.
            if (!File.Exists(binPath + swq.DllName))
            {
                if (File.Exists(updatePath + "~" + swq.DllName))
                {
                    File.Copy(updatePath + "~" + swq.DllName, binPath + swq.DllName);
                }
                else
                {
                    throw new Exception(string.Format("没有找到程序集{0}。", swq.DllName));
                }
            }
            if (!File.Exists(Application.StartupPath + "\\web.config"))
            {
                throw new Exception("没有找到配置文件web.config。");
            }
            sys = new GetSysInfo();
            try
            {

                // A 30 second reachability probe runs before any service call, so an offline
                // machine gets a plain connection error.
                if (!WebState(swq.DefaultUrl, 30))
                {
                    CloseMsg();
                    throw new Exception("连接官方网站失败，请检查网络连接或稍候再试。");
                }
                ud = new CyvaTor.softreg.UpdateService2012();
                ud.Url = swq.DefaultUrl;
                // This local variable hides the field; it only decides IsRegUser, and the field is
                // filled at 110.
                DataSet dsUpdates = ud.GetLicenseInfo(swq.SoftName, swq.GetMostlyVersion, swq.Version, swq.GetHashCode(sys.Adapter.MacAddress));//识别碼哈希值
                if (dsUpdates != null && dsUpdates.Tables[0] != null && dsUpdates.Tables[0].Rows.Count > 0)
                {
                    IsRegUser = true;
                }
                else
                {
                    IsRegUser = false;
                }

                decimal Version = swq.Version;
                int Mhc = swq.GetHashCode(sys.Adapter.MacAddress);

                // LastVersionDate is written by DownFile after each installed pack and passed to
                // GetServicePack2; if reading fails the empty string is sent.
                string lastVersionDate = "";
                try
                {
                    WebConfig webConfig = new WebConfig(Application.StartupPath + "\\web.config");
                    lastVersionDate = webConfig.GetAppSettings("LastVersionDate");
                }
                catch 
                { 
                }

                this.dsUpdates = ud.GetServicePack2(swq.SoftName, swq.GetMostlyVersion, sys.VersionTypeID, Version, Mhc, lastVersionDate);//识别碼哈希值

                // A missing, empty or unparsable RegType leaves 0; any other number gives the
                // domain-authorization title instead of the registered or unregistered one.
                int regtype = 0;
                try
                {
                    WebConfig webConfig = new WebConfig(Application.StartupPath + "\\web.config");
                    string _regtype = webConfig.GetAppSettings("RegType");
                    if (!string.IsNullOrEmpty(_regtype))
                    {
                        regtype = int.Parse(_regtype.Trim());
                    }
                }
                catch 
                { 
                }
                if (regtype == 0)
                {
                    this.Text += IsRegUser ? "(已注册用户)" : "(未注册用户)";
                }
                else
                {
                    this.Text += "(域名授权)";
                }

         }
            catch (Exception ex)
            { throw ex; }
            finally
            {
                CloseMsg();
            }
        }

        private void UpdateForm_Load(object sender, EventArgs e)
        {
            // The cast throws if the owner is another form type and yields null when there is no
            // owner.
            d = (Default)Owner;

            if (dsUpdates == null) return;
            labCurrentVersion.Text = "当前版本：" + swq.Version.ToString();
            if (dsUpdates != null)
            {
                if (dsUpdates.Tables[0].Rows.Count > 0)
                {
                    // The aggregate filter returns the rows equal to the largest Version; with
                    // packs 3.1 and 3.2 it yields the 3.2 row, which becomes the displayed and
                    // reported newest version.
                    DataRow[] rows = dsUpdates.Tables[0].Select("Version = max(Version)");
                    decimal lastVersion = decimal.Parse(rows[0]["Version"].ToString());
                    labNewVersion.Text = "最新版本：" + lastVersion;
                    if (d != null)
                        d.SetNewVersion(lastVersion);
                }
                else
                {
                    labNewVersion.Text = "最新版本：" + swq.Version.ToString();
                    d.SetNewVersion(swq.Version);
                }

            }

            if (dsUpdates != null)
            {
                DataTable dtUpdates = dsUpdates.Tables[0];
                // State is added here so the grid and DownFile can show per-row progress; every
                // row starts with the same ready text.
                dtUpdates.Columns.Add("State");

                for (int i = 0; i < dtUpdates.Rows.Count; i++)
                {
                    dtUpdates.Rows[i]["State"] = "准备";
                }

                dataGridView1.DataSource = dtUpdates;

                Activate();
            }

            // When the verification returns 1, the Update dialog opens modally; cancelling it
            // closes this form too.
            if (VerifySoft.Verify() == 1)
            {
                CloseMsg(); //关闭之前的消息
                Update u = new Update();
                u.Exit = true;
                u.StartPosition = FormStartPosition.CenterScreen;
                u.WindowState = FormWindowState.Normal;
                u.Activate();
                DialogResult dr = u.ShowDialog();
                if (dr == DialogResult.OK)
                {
                }
                else if (dr == DialogResult.Cancel)
                {
                    Close();
                }
            }
            CloseMsg();
        }

        //升级补丁包
        private void DownFiles()
        {
            // Runs on the download thread; rows are handled in table order, and each DownFile call
            // blocks until that row ends or its retries succeed.
            if (dsUpdates == null) return;
            DataTable dtUpdates = dsUpdates.Tables[0];
            for (int i = 0; i < dtUpdates.Rows.Count; i++)
            {
                Application.DoEvents();
                downfilename.Text = "正在下载：" + System.IO.Path.GetFileName(dtUpdates.Rows[i]["Path"].ToString());
                string downloadURL = null;
                // A Path that is not a string, such as DBNull, leaves the URL null so DownFile
                // marks the row as not provided; session is only taken from rows with a string
                // path.
                if (dtUpdates.Rows[i]["Path"] is String)
                {
                    downloadURL = dtUpdates.Rows[i]["Path"].ToString();
                    session = dtUpdates.Rows[i]["Session"].ToString();
                }
                DownFile(downloadURL, dtUpdates.Rows[i]["Version"].ToString(), dtUpdates.Rows[i]["Session"].ToString(), Convert.ToInt16(dtUpdates.Rows[i]["VersionTypeID"]), dtUpdates.Rows[i]["SN"].ToString(), i);
            }

            // With at least one pack processed, autoSet(false) writes the license fields without
            // asking; with none, unregistered users just get the up-to-date message and registered
            // ones go through autoSet(true), which compares and may prompt.
            if (dtUpdates.Rows.Count > 0)
            {
                MessageBox.Show("成功完成更新。", "提示：", MessageBoxButtons.OK, MessageBoxIcon.Information);
                progressBar1.Visible = false;
                downfilename.Visible = false;
                FileSize.Visible = false;

                this.autoSet(false);
            }
            else
            {
                if (!IsRegUser)
                {
                    MessageBox.Show("您的版本已是最新版本。", "提示：", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    this.autoSet(true);
                }

              
            }
        }

        /// <summary>
        /// 升级补丁包前请先备份数据库
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="ver"></param>
        /// <param name="Session"></param>
        /// <param name="VersionTypeID"></param>
        /// <param name="SN"></param>
        /// <param name="Index"></param>
        private void DownFile(string Url, string ver, string Session, int VersionTypeID, string SN, int Index)
        {
            // Packs are saved under the Update folder, which is created if needed, before
            // extraction into the startup folder.
            string ssss = Application.StartupPath + "\\Update";
            Directory.CreateDirectory(ssss);
            WebClient myWebClient = new WebClient();

            DataTable dt = dsUpdates.Tables[0];
            if (string.IsNullOrEmpty(Url))
            {
                dt.Rows[Index]["State"] = "未提供";
                return;
            }

            // This first request only reads ContentLength; a zero or negative length, such as -1
            // when the server sends none, marks the row and skips the download.
            WebRequest webReq = WebRequest.Create(Url);
            long lg;
            using (WebResponse webRes = webReq.GetResponse())
            {
                lg = webRes.ContentLength;
                if (lg <= 0)
                {
                    dt.Rows[Index]["State"] = "文件不可用…";
                    webRes.Close();
                    return;
                }
            }

            this.progressBar1.Minimum = 0;
            // The header length becomes the progress bar range, one unit per byte.
            this.progressBar1.Maximum = (int)lg; //显示组件的最大值 
            this.progressBar1.Step = 1; //每次增加的数值

            int dSize = 0;//已下载大小
            dt.Rows[Index]["State"] = "下载中…";
            Stream s = myWebClient.OpenRead(Url);
            StreamReader sr = new StreamReader(s);
            // The buffer is sized from the header; the loop fills it until the remaining count
            // reaches 0, and a read of 0 bytes before that marks the download incomplete.
            byte[] btContent = new byte[lg];
            int totalSize = btContent.Length;
            int downLoadSize = 0;
            bool bComplete = true;
            while (totalSize > 0)
            {
                int currSize = s.Read(btContent, downLoadSize, totalSize);
                if (currSize == 0)
                {
                    bComplete = false;
                    break;
                }

                downLoadSize += currSize;
                totalSize -= currSize;
                dSize += currSize;
                if (dSize <= lg)
                    this.progressBar1.Value = dSize;

                // Sizes are shown in whole kilobytes by integer division, e.g. 1536 of 204800
                // bytes shows "1/200Kb".
                this.FileSize.Text = (downLoadSize / 1024).ToString()
                    + "/" + (lg / 1024).ToString() + "Kb";
            }
            if (bComplete)
            {
                //内存复制到本地
                try
                {
                    // The file keeps the URL's file name; the extension chooses the extractor, and
                    // any other extension is only saved.
                    FileStream fs = new FileStream(ssss + "\\" + System.IO.Path.GetFileName(Url), FileMode.Create, FileAccess.Write);
                    fs.Write(btContent, 0, downLoadSize);
                    s.Close();
                    fs.Close();

                    if (System.IO.Path.GetExtension(Url).ToLower() == ".telbenia")
                    {
                        TELBENIA.TELBENIACompress.DeCompress(ssss + "\\" + System.IO.Path.GetFileName(Url), Application.StartupPath + "\\");
                    }
                    else if (System.IO.Path.GetExtension(Url).ToLower() == ".rar")
                    {
                        CyvaTor.RAR.WinRAR(ssss + "\\" + System.IO.Path.GetFileName(Url), Application.StartupPath);
                    }
                }
                catch (Exception ex)
                {
                    // A write or extraction error marks the row failed and returns before any
                    // license, version or date change for this row.
                    MessageBox.Show("覆盖文件时出错：" + ex.Message);
                    dt.Rows[Index]["State"] = "更新失败";
                    return;
                }

                try
                {
                    WebConfig webConfig = new WebConfig(Application.StartupPath + "\\web.config");
                    int regtype = 0;
                    string _regtype = webConfig.GetAppSettings("RegType");
                    if (!string.IsNullOrEmpty(_regtype))
                    {
                        regtype = int.Parse(_regtype.Trim());
                    }
                    // Only for RegType 0: empty Session is stored as empty and empty SN as the
                    // zero placeholder.
                    if (regtype == 0)
                    {
                        webConfig.SetAppSettingsNode("Session", (string.IsNullOrEmpty(Session)) ? "" : Session);
                        webConfig.SetAppSettingsNode("VersionType", VersionTypeID.ToString());
                        webConfig.SetAppSettingsNode("SN", (string.IsNullOrEmpty(SN) ? "0000-0000-0000-0000" : SN));
                        webConfig.Save();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("清理授权时出错：" + ex.Message);
                }

                // On success the row, label and owner form all move to this pack's version;
                // decimal.Parse throws if the Version text is not a decimal.
                this.progressBar1.Value = this.progressBar1.Maximum;
                dt.Rows[Index]["State"] = "更新成功";
                labCurrentVersion.Text = "当前版本：" + ver;
                d.SetVersion(decimal.Parse(ver));
                try
                {
                    //发布时间存入
                    WebConfig webConfig = new WebConfig(Application.StartupPath + "\\web.config");
                    // Storing the row's DateAndTime as LastVersionDate is what the constructor
                    // sends to GetServicePack2 next time.
                    webConfig.SetAppSettingsNode("LastVersionDate", Convert.ToDateTime(dsUpdates.Tables[0].Rows[Index]["DateAndTime"]).ToString("yyyy-MM-dd HH:mm:ss"));
                    webConfig.Save();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("设置更新日期时出错：" + ex.Message);
                }
            }
            else
            {
                // After an early end of stream the row shows failure, then retry, over 1 and 2
                // second pauses, and DownFile calls itself with the same arguments, starting again
                // from the header request.
                try
                {
                    s.Close();
                }
                catch
                {
                    
                }
                dt.Rows[Index]["State"] = "下载失败";
                Thread.Sleep(1000);
                dt.Rows[Index]["State"] = "准备重试";
                Thread.Sleep(2000);
                DownFile(Url, ver, Session, VersionTypeID, SN, Index);
            }
        }

        /// <summary>
        /// Re-reads the license rows and syncs SN, VersionType, Session and SchoolCount into
        /// web.config; Tip true means the user asked with no packs pending, false means updates
        /// were just installed.
        /// </summary>
        void autoSet(bool Tip)
        {
            try
            {
                DataSet dsUpdates = ud.GetLicenseInfo(swq.SoftName, swq.GetMostlyVersion, swq.Version, swq.GetHashCode(sys.Adapter.MacAddress));
                if (dsUpdates != null && dsUpdates.Tables[0] != null && dsUpdates.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dsUpdates.Tables[0];
                    // The server row's Session is replaced by the one from the last downloaded
                    // pack, so comparison and saving both use that value.
                    dt.Rows[0]["Session"] = session;
                    WebConfig webConfig = new WebConfig(Application.StartupPath + "\\web.config");
                    int regtype = 0;
                    string _regtype = webConfig.GetAppSettings("RegType");
                    if (!string.IsNullOrEmpty(_regtype))
                    {
                        regtype = int.Parse(_regtype.Trim());
                    }
                    // An empty SN becomes the zero placeholder and a DBNull SchoolCount becomes
                    // "0", matching what DownFile writes.
                    string newSN = (string.IsNullOrEmpty(dt.Rows[0]["SN"].ToString() ) ? "0000-0000-0000-0000" : dt.Rows[0]["SN"].ToString().Trim() );
                    string newVersionTypeID = dt.Rows[0]["VersionTypeID"].ToString().Trim();
                    string newSession = (string.IsNullOrEmpty(dt.Rows[0]["Session"].ToString()) ? "" : dt.Rows[0]["Session"].ToString().Trim());
                    string newSchoolCount = dt.Rows[0]["SchoolCount"] == DBNull.Value ? "0" : dt.Rows[0]["SchoolCount"].ToString();

                    string oldSN = webConfig.GetAppSettings("SN").Trim();
                    string oldVersionType = webConfig.GetAppSettings("VersionType").Trim();
                    string oldSession = webConfig.GetAppSettings("Session");
                    string oldSchoolCount = webConfig.GetAppSettings("SchoolCount");

                    if (Tip)
                    {
                        // Only when all four values already match is the user told the version is
                        // current, and nothing is written.
                        if (newSN == oldSN && newVersionTypeID == oldVersionType && newSession == oldSession && newSchoolCount == oldSchoolCount)
                        {
                            MessageBox.Show("您的版本已是最新版本。", "提示：", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }

                        // Differing values with RegType 0 are written only if the user answers
                        // Yes; with another RegType nothing is written.
                        if (regtype == 0)
                        {


                            if (MessageBox.Show("您是正式用户，但并没有配置注册信息，是否现在配置？", "提示：", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                            {
                                webConfig.SetAppSettingsNode("Session", newSession);
                                webConfig.SetAppSettingsNode("VersionType", newVersionTypeID);
                                webConfig.SetAppSettingsNode("SN", newSN);
                                if (!string.IsNullOrEmpty(newSchoolCount))
                                {
                                    webConfig.SetAppSettingsNode("SchoolCount", newSchoolCount);
                                }
                                webConfig.Save();
                                MessageBox.Show("配置完成。", "提示：", MessageBoxButtons.OK);
                            }


                        }
                    }
                    else
                    {
                        // After an update, RegType 0 values are written without asking.
                        if (regtype == 0)
                        {
                            webConfig.SetAppSettingsNode("Session", newSession);
                            webConfig.SetAppSettingsNode("VersionType", newVersionTypeID);
                            webConfig.SetAppSettingsNode("SN", newSN);
                            if (!string.IsNullOrEmpty(newSchoolCount))
                            {
                                webConfig.SetAppSettingsNode("SchoolCount", newSchoolCount);
                            }
                            webConfig.Save();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the web service call or a bad RegType, is reported in a
                // message box rather than thrown.
                MessageBox.Show(ex.Message);
            }
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            // Disabling the button keeps a second download thread from starting; the bin assembly
            // is backed up with a "~" prefix, overwriting older backups, and the constructor
            // restores it from there.
            btnDownload.Enabled = false;
            Directory.CreateDirectory(updatePath);
            File.Copy(binPath + swq.DllName, updatePath + "~" + swq.DllName, true);

            try
            {
                CyvaTor.softreg.UpdateService2012 s = new CyvaTor.softreg.UpdateService2012();
                s.Url = swq.DefaultUrl;
                // Logging errors are swallowed so a failed log call never stops the update.
                s.InsertUpdateLog(sys.SystemName, sys.Adapter.Name,
                    sys.Adapter.MacAddress + "{" + sys.Adapter.Physical.ToString() + "}",
                    swq.GetHashCode(sys.Adapter.MacAddress),
                    sys.Adapter.PNPDeviceID, sys.Adapter.NetConnectionID, sys.Adapter.Index,
                    sys.SoftName, sys.VersionID, sys.VersionTypeID.ToString(), sys.CpuID, sys.CpuName, (IsRegUser ? 1 : 0));
            }
            catch
            {

            }

            int regtype = 0;
            WebConfig webConfig = new WebConfig(Application.StartupPath + "\\web.config");
            string _regtype = webConfig.GetAppSettings("RegType");
            if (!string.IsNullOrEmpty(_regtype))
            {
                regtype = int.Parse(_regtype.Trim());
            }
            if (regtype == 0)
            {
                // With RegType 0, a non-physical adapter ends the click before any download
                // starts.
                if (!sys.Adapter.Physical)
                {
                    MessageBox.Show(string.Format("发现不合法的配置，请与{0}官方联系！", swq.SoftName), "提示：", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }

            if (regtype == 0)
            {
                if (!IsRegUser)
                {
                    MessageBox.Show("亲爱的试用用户，感谢您关注我们的共享软件！", "提示：", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }     
            }

            try
            {
                // Downloads run off the UI thread so the form keeps repainting; FormClosing checks
                // this thread.
                down = new Thread(DownFiles);
                down.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "出错：", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void UpdateForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While a download runs, the thread is suspended during the question; Yes resumes it
            // so the abort can take effect, No resumes it and cancels the close.
            if (down != null && down.IsAlive)
            {
                down.Suspend();
                if (MessageBox.Show("正在下载更新，确定关闭？", "提示：", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    try
                    {
                        down.Resume();
                        down.Abort();
                    }
                    catch
                    {
                    }
                    // Both close paths hand control back the same way: refresh the owner's
                    // version, clear its UpdateWindow flag and restart its timer.
                    d.SetVersion();
                    d.UpdateWindow = false;
                    d.timer1.Start();
                }
                else
                {
                    down.Resume();
                    e.Cancel = true;
                }
            }
            else
            {
                d.SetVersion();
                d.UpdateWindow = false;
                d.timer1.Start();
            }
        }

        private void dataGridView1_RowHeightChanged(object sender, DataGridViewRowEventArgs e)
        {
            // Remark text wraps only when the row is taller than the template height, so shrinking
            // a row back turns wrapping off.
            DataGridViewCell dc = dataGridView1.Rows[e.Row.Index].Cells["Remark"];
            if (dataGridView1.Rows[e.Row.Index].Height > dataGridView1.RowTemplate.Height)
            {
                dc.Style.WrapMode = DataGridViewTriState.True;
            }
            else
            {
                dc.Style.WrapMode = DataGridViewTriState.False;
            }
        }


        /// <summary>
        /// Returns true only for a 200 response; any exception, including a timeout or an error
        /// status thrown by GetResponse, gives false. Timeout is in seconds, so 30 becomes 30000
        /// ms.
        /// </summary>
        public bool WebState(string Url, int Timeout)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Timeout = Timeout * 1000;
                request.CookieContainer = new CookieContainer();
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    response.Close();
                    return true;
                }
                else
                {
                    response.Close();
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        private void ShowMsg()
        {
            // The dialog runs on its own thread so the constructor can keep working while it is
            // shown.
            m = new Thread(_ShowMsg);
            m.Start();
        }
        private void _ShowMsg()
        {
            // ShowDialog blocks this thread until the dialog closes, so the lines after it run
            // only after CloseMsg.
            msg.ShowDialog();
            msg.WindowState = FormWindowState.Normal;
            ShowWindowAsync(msg.Handle, WS_SHOWNORMAL);//显示
            SetForegroundWindow(msg.Handle);//放到前端
            this.Activate();
        }

        /// <summary>
        /// IsClose is set first; Close is called only once the dialog's handle exists, otherwise
        /// only the flag is set.
        /// </summary>
        private void CloseMsg()
        {
            if (msg != null)
            {
                msg.IsClose = true;
                if (msg.IsHandleCreated) msg.Close();
            }
        }
    }
}
