using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Win32;
using NetworkHelper;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 008：端口探测与已安装软件的端口。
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
            DataSet ds = new DataSet();
            DataTable dt = ds.Tables.Add("Base");
            dt.Columns.Add("SoftName", typeof(string));
            dt.Columns.Add("VersionID", typeof(string));
            dt.Columns.Add("ServicePort", typeof(int));
            dt.Rows.Add("Tests008Soft", "5", 8086);
            ds.Tables.Add("Files").Columns.Add("Path", typeof(string));
            ds.WriteXml(log);
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Tests008Soft5");
            key.SetValue("Version", "5");
            key.SetValue("UnXmlPath", log);
            key.SetValue("UpdateMinute", 120);
            key.Close();
            // 没有安装日志的键不列出
            Registry.CurrentUser.CreateSubKey(@"Software\Tests008SoftOld").Close();
            try
            {
                DataTable soft = RegistryInfo.GetSoftInfo("Tests008None;Tests008Soft");

                DataRow row = Assert.Single(soft.Select());
                Assert.Equal("Tests008Soft5", row["Name"]);
                Assert.Equal(8086, row["Port"]);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Tests008Soft5", false);
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Tests008SoftOld", false);
                Directory.Delete(dir, true);
            }
        }
    }
}
