/*
 * A wait window that refuses to close until IsClose is true. If IsClose was set before the window
 * appeared, it closes itself as soon as it is shown.
 */
using System;
using System.Windows.Forms;

namespace CyvaTor
{
    /// <summary>
    /// “请稍候”窗口：在另一线程上以 ShowDialog 显示，只有置 IsClose 后才能关闭
    /// </summary>
    public partial class Msg : Form
    {
        /// <summary>
        /// 允许关闭
        /// </summary>
        public bool IsClose;

        public Msg()
        {
            InitializeComponent();
        }

        private void Msg_Shown(object sender, EventArgs e)
        {
            // 显示之前已要求关闭
            if (IsClose)
            {
                Close();
            }
        }

        private void Msg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!IsClose)
            {
                // Cancelling here keeps the window open until IsClose is set.
                e.Cancel = true;
            }
        }
    }
}
