/*
 * Tests three parts of NetworkHelper: TestPort against an open and a closed loopback port,
 * GetSoftInfo reading a port through a registry key and the install log it names, and the Default
 * form's wait window shown on its own thread. Private members are reached through reflection.
 * Registry keys, temporary folders, listeners and windows are removed in finally blocks.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using NetworkHelper;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 008：端口探测、已安装软件的端口与启动时的“请稍候”窗口。
    /// </summary>
    public class NetworkHelperTests
    {
        [Fact]
        public void TestPort_is_true_for_a_listening_port_and_false_for_a_closed_one()
        {
            MethodInfo testPort = typeof(Default.TestPortClass).GetMethod("TestPort", BindingFlags.NonPublic | BindingFlags.Instance);
            Default.TestPortClass tpc = new Default.TestPortClass();
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int open = ((IPEndPoint)listener.LocalEndpoint).Port;
            // A second listener is started and stopped, so its port number is known to have
            // nothing listening.
            TcpListener closedListener = new TcpListener(IPAddress.Loopback, 0);
            closedListener.Start();
            int closed = ((IPEndPoint)closedListener.LocalEndpoint).Port;
            closedListener.Stop();
            try
            {
                Assert.True((bool)testPort.Invoke(tpc, new object[] { "127.0.0.1", open }));
                Assert.False((bool)testPort.Invoke(tpc, new object[] { "127.0.0.1", closed }));
                // 取不到公网 IP 时的 "未知" 不去连接
                Assert.False((bool)testPort.Invoke(tpc, new object[] { "未知", open }));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void GetSoftInfo_reads_the_port_from_the_install_log_that_the_installer_registers()
        {
            // 如 005 的 WriteRegistryKey 与 UnInstallData.Save：HKCU\Software\软件名+版本号，UnXmlPath 指向 Install_Log.config
            string dir = Path.Combine(Path.GetTempPath(), "Tests008_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string log = Path.Combine(dir, "Install_Log.config");
            // The log is DataSet XML with a Base table holding SoftName, VersionID and
            // ServicePort, plus an empty Files table.
            DataSet ds = new DataSet();
            DataTable dt = ds.Tables.Add("Base");
            dt.Columns.Add("SoftName", typeof(string));
            dt.Columns.Add("VersionID", typeof(string));
            dt.Columns.Add("ServicePort", typeof(int));
            dt.Rows.Add("Tests008Soft", "5", 8086);
            ds.Tables.Add("Files").Columns.Add("Path", typeof(string));
            ds.WriteXml(log);
            // The key name is the software name followed by its version, Tests008Soft + 5.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Tests008Soft5");
            key.SetValue("Version", "5");
            key.SetValue("UnXmlPath", log);
            key.SetValue("UpdateMinute", 120);
            key.Close();
            // 没有安装日志的键不列出
            Registry.CurrentUser.CreateSubKey(@"Software\Tests008SoftOld").Close();
            try
            {
                // Names are separated by semicolons; Tests008None has no key, and Tests008SoftOld
                // has no UnXmlPath, so exactly one row is expected.
                DataTable soft = RegistryInfo.GetSoftInfo("Tests008None;Tests008Soft");

                DataRow row = Assert.Single(soft.Select());
                Assert.Equal("Tests008Soft5", row["Name"]);
                Assert.Equal(8086, row["Port"]);
            }
            finally
            {
                // Passing false means no exception is thrown if the key is already gone.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Tests008Soft5", false);
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Tests008SoftOld", false);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void A_wait_window_closed_by_CloseMsg_before_its_thread_shows_it_closes_itself_once_shown_instead_of_throwing_ObjectDisposedException()
        {
            CyvaTorTests.StartDisplay();
            // Saved here and restored in finally, so whatever the form code sets does not reach
            // other tests.
            bool crossThreadCheck = Control.CheckForIllegalCrossThreadCalls;
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            Default form = new Default();
            // The form's private wait window, kept to check its visibility and to close it if the
            // thread hangs.
            CyvaTor.Msg msg = (CyvaTor.Msg)typeof(Default).GetField("msg", flags).GetValue(form);
            Exception error = null;
            // 消息线程的工作（_ShowMsg）：未处理的异常在程序中会结束进程，这里记下
            Thread m = new Thread(delegate ()
            {
                try { typeof(Default).GetMethod("_ShowMsg", flags).Invoke(form, null); }
                catch (TargetInvocationException e) { error = e.InnerException; }
            });
            // A background thread, so one stuck in ShowDialog cannot keep the test process alive.
            m.IsBackground = true;
            try
            {
                // 验证先于消息线程建出窗口结束：Default_Load 已调用 CloseMsg
                typeof(Default).GetMethod("CloseMsg", flags).Invoke(form, null);
                // The thread starts only after CloseMsg, so the close request is issued before the
                // window exists.
                m.Start();

                // 窗口显示后自行关闭，ShowDialog 返回
                Assert.True(m.Join(20000), "等待窗口没有关闭，消息线程仍停在 ShowDialog");
                Assert.Null(error);
                Assert.False(msg.Visible);
            }
            finally
            {
                // 超时时在窗口自己的线程上关闭它，不留窗口与线程
                if (m.IsAlive && msg.IsHandleCreated)
                {
                    // IsClose is set, and then Close is queued on the window's own thread through
                    // BeginInvoke, which needs the handle checked above.
                    msg.IsClose = true;
                    msg.BeginInvoke(new MethodInvoker(msg.Close));
                    m.Join(5000);
                }
                msg.Dispose();
                form.Dispose();
                Control.CheckForIllegalCrossThreadCalls = crossThreadCheck;
            }
        }
    }
}
