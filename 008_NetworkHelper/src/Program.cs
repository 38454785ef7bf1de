/*
 * Starts the Windows Forms application with visual styles and GDI text rendering as the default,
 * then runs the Default form until it closes.
 */
using System;
using System.Windows.Forms;

namespace NetworkHelper
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // 网络诊断
            Application.Run(new Default());
        }
    }
}
