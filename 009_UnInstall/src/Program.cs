/*
 * Starts the Windows Forms runtime and creates the uninstall form, whose constructor does the
 * whole uninstall.
 */
using System;
using System.Windows.Forms;

namespace UnInstall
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
            

            // 卸载
            Application.Run(new UnInstall());
        }
    }
}
