/*
 * Main window of the updater. When it is first shown, it displays the installed version and opens
 * an UpdateForm owned by this form; the button and timer1 open one again later. The public
 * UpdateWindow flag allows only one UpdateForm at a time: ShowUpdateForm sets it and clears it
 * only when opening fails.
 */
using System;
using System.Windows.Forms;

namespace CyvaTor
{
    /// <summary>
    /// 更新程序主窗口：显示当前版本与最新版本，打开并拥有更新窗口（UpdateForm），
    /// 更新窗口关闭后由 timer1 定时再次检查
    /// </summary>
    public partial class Default : Form
    {
        /// <summary>
        /// 更新窗口已打开
        /// </summary>
        public bool UpdateWindow;

        public Default()
        {
            InitializeComponent();
        }

        #region 版本显示

        /// <summary>
        /// 显示已安装的版本
        /// </summary>
        public void SetVersion()
        {
            try
            {
                // swq.Version reads the main assembly's file version from disk. If that file is
                // missing or its version cannot be parsed, the label shows the exception text
                // instead.
                SetVersion(swq.Version);
            }
            catch (Exception ex)
            {
                labVersion.Text = "当前版本：" + ex.Message;
            }
        }

        public void SetVersion(decimal version)
        {
            labVersion.Text = "当前版本：" + version.ToString();
        }

        /// <summary>
        /// 显示服务器上的最新版本
        /// </summary>
        public void SetNewVersion(decimal version)
        {
            labNewVersion.Text = "最新版本：" + version.ToString();
        }

        #endregion

        #region 窗体 btn事件

        private void Default_Shown(object sender, EventArgs e)
        {
            SetVersion();
            ShowUpdateForm();
        }

        private void btnCheck_Click(object sender, EventArgs e)
        {
            ShowUpdateForm();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            ShowUpdateForm();
        }

        #endregion

        /// <summary>
        /// 打开更新窗口（同时只开一个）；打开失败时由 timer1 稍后再试
        /// </summary>
        private void ShowUpdateForm()
        {
            if (UpdateWindow)
            {
                return;
            }
            // timer1, whose interval of 3600000 ms is one hour, is stopped so that no tick arrives
            // while a window is open.
            timer1.Stop();
            UpdateWindow = true;
            try
            {
                new UpdateForm().Show(this);
            }
            catch (Exception ex)
            {
                // Clearing the flag and restarting the timer allow a new attempt on the next
                // button click or an hour later.
                UpdateWindow = false;
                labNewVersion.Text = "最新版本：-";
                MessageBox.Show(ex.Message, "提示：", MessageBoxButtons.OK, MessageBoxIcon.Information);
                timer1.Start();
            }
        }
    }
}
