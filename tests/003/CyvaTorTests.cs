/*
 * Tests the update program in three ways: a TELBENIA pack round trip, the updater assembly's file
 * name, and a full download run. The download test prepares the updater's startup folder with
 * bin\VELLEREN.dll, a minimal web.config and an Update folder. It builds pack files in a temp
 * folder, serves them with UpdateServer.Server on a free loopback port, and saves a copy of the
 * test configuration whose DefaultUrl points at that server. It then runs DownloadJob in a new
 * AppDomain that reads that copy. DownloadJob drives UpdateForm through reflection and returns the
 * texts the test asserts on. Creating windows needs an X display, so StartDisplay starts Xvfb when
 * DISPLAY is unset. Cleanup removes bin and Update only if they did not exist before the test.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using CyvaTor;
using TELBENIA;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 003：更新程序的补丁包格式与“下载更新”（对更新服务器的替身 stubs/UpdateServer）。
    /// </summary>
    public class CyvaTorTests
    {
        static string NewDir(string name)
        {
            // The GUID suffix gives every call its own folder, so repeated runs do not share
            // files.
            string dir = Path.Combine(Path.GetTempPath(), name + "_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// 一个两层的目录，作为补丁包的内容
        /// </summary>
        static void MakeTree(string dir, string sub)
        {
            // The bytes 0 and 255 in a.dll check that binary content survives packing, not just
            // text.
            Directory.CreateDirectory(Path.Combine(dir, sub, "bin"));
            File.WriteAllText(Path.Combine(dir, sub, "readme.txt"), "补丁说明");
            File.WriteAllBytes(Path.Combine(dir, sub, "bin", "a.dll"), new byte[] { 0, 1, 2, 255 });
        }

        static void AssertSameFile(string expected, string actual)
        {
            // The missing path is used as the failure message.
            Assert.True(File.Exists(actual), actual);
            Assert.Equal(File.ReadAllBytes(expected), File.ReadAllBytes(actual));
        }

        [Fact]
        public void Telbenia_pack_unpacks_the_same_tree_into_a_folder()
        {
            string src = NewDir("Tests003_src");
            string dest = NewDir("Tests003_dest");
            string pack = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".telbenia");
            try
            {
                MakeTree(src, "sp");

                // Both paths end with a separator. The tree is expected back under dest/sp,
                // matching its place under src.
                TELBENIACompress.Compress(src + Path.DirectorySeparatorChar, pack);
                TELBENIACompress.DeCompress(pack, dest + Path.DirectorySeparatorChar);

                AssertSameFile(Path.Combine(src, "sp", "readme.txt"), Path.Combine(dest, "sp", "readme.txt"));
                AssertSameFile(Path.Combine(src, "sp", "bin", "a.dll"), Path.Combine(dest, "sp", "bin", "a.dll"));
            }
            finally
            {
                // Deletes the temp folders and the pack even when an assertion fails.
                Directory.Delete(src, true);
                Directory.Delete(dest, true);
                File.Delete(pack);
            }
        }

        [Fact]
        public void Updater_is_the_update_exe_that_the_installers_start_menu_shortcut_opens()
        {
            // 005、006 的“升级”快捷方式指向 update.exe，Update 的自我更新也先把 update.exe 移开
            Assert.Equal("update.exe", Path.GetFileName(typeof(CyvaTor.Default).Assembly.Location));
        }

        [Fact]
        public void Download_job_fetches_pack_from_server_and_unpacks_it_into_the_program_folder()
        {
            // 更新程序的目录（Application.StartupPath）须有 bin\VELLEREN.dll 与 web.config
            string root = Application.StartupPath;
            string sub = "Tests003_" + Guid.NewGuid().ToString("N");
            string packs = NewDir("Tests003_packs");
            string src = NewDir("Tests003_src");
            string webConfig = Path.Combine(root, "web.config");
            string binDir = Path.Combine(root, "bin");
            // The test records whether bin and Update already existed, so the finally block
            // removes only folders this test created.
            bool hadBin = Directory.Exists(binDir);
            bool hadUpdate = Directory.Exists(Path.Combine(root, "Update"));
            // The version in the pack's file name (9.5) is what the first grid row and the main
            // window are expected to report.
            string packName = "VELLEREN_9.5.telbenia";
            string downloaded = Path.Combine(root, "Update", packName);
            // The damaged 9.6 pack may also be downloaded into Update; the finally block deletes
            // it.
            string damaged = Path.Combine(root, "Update", "VELLEREN_9.6.telbenia");
            string configFile = Path.Combine(packs, "Tests003.config");
            UpdateServer.Server server = null;
            StartDisplay();
            try
            {
                Directory.CreateDirectory(binDir);
                File.Copy(Path.Combine(root, "VELLEREN.dll"), Path.Combine(binDir, "VELLEREN.dll"), true);
                File.WriteAllText(webConfig, "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"RegType\" value=\"0\" /></appSettings></configuration>");
                MakeTree(src, sub);
                TELBENIACompress.Compress(src + Path.DirectorySeparatorChar, Path.Combine(packs, packName));
                // This last-write time is what later appears as LastVersionDate in web.config.
                File.SetLastWriteTime(Path.Combine(packs, packName), new DateTime(2020, 1, 1, 8, 0, 0));
                // 9.6 是解不开的坏包；9.7 在服务器上没有下载地址（由 DownloadJob 置空）
                File.WriteAllBytes(Path.Combine(packs, "VELLEREN_9.6.telbenia"), new byte[] { 1, 2, 3 });
                // The damaged pack gets a later time. LastVersionDate still ending up as 9.5's
                // time shows that a failed pack's date is not recorded.
                File.SetLastWriteTime(Path.Combine(packs, "VELLEREN_9.6.telbenia"), new DateTime(2020, 2, 1, 8, 0, 0));
                File.WriteAllBytes(Path.Combine(packs, "VELLEREN_9.7.telbenia"), new byte[] { 1, 2, 3 });
                // 上次留下的、更长的同名文件须被整个覆盖
                Directory.CreateDirectory(Path.GetDirectoryName(downloaded));
                // The existing file is 100 bytes longer than the pack. The later byte-for-byte
                // comparison therefore only passes if the download truncates it.
                File.WriteAllBytes(downloaded, new byte[new FileInfo(Path.Combine(packs, packName)).Length + 100]);

                // The server listens on a port FreePort found unused a moment earlier.
                server = new UpdateServer.Server(FreePort(), packs);
                server.Start();

                // 更新程序从配置项 DefaultUrl 读服务地址：在一个读入指向替身的配置文件的应用程序域中运行
                XmlDocument cfg = new XmlDocument();
                cfg.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
                // The test reuses the config's appSettings node or prepends one when the file has
                // none, then appends DefaultUrl with the server's address.
                XmlNode settings = cfg.SelectSingleNode("/configuration/appSettings") ?? cfg.DocumentElement.PrependChild(cfg.CreateElement("appSettings"));
                XmlElement add = cfg.CreateElement("add");
                add.SetAttribute("key", "DefaultUrl");
                add.SetAttribute("value", server.Url);
                settings.AppendChild(add);
                cfg.Save(configFile);
                // ApplicationBase is the startup folder and ConfigurationFile is the edited copy,
                // so code in the new domain reads DefaultUrl from it.
                AppDomain domain = AppDomain.CreateDomain("Tests003", null, new AppDomainSetup { ApplicationBase = root, ConfigurationFile = configFile });
                string[] result;
                try
                {
                    // DownloadJob derives from MarshalByRefObject, so the unwrapped object is a
                    // proxy and Run executes inside the new domain.
                    DownloadJob job = (DownloadJob)domain.CreateInstanceAndUnwrap(typeof(DownloadJob).Assembly.FullName, typeof(DownloadJob).FullName);
                    result = job.Run();
                }
                finally
                {
                    // The domain is unloaded in finally, even if Run throws.
                    AppDomain.Unload(domain);
                }

                // 授权服务器（替身）不认此机器：未注册
                Assert.EndsWith("(未注册用户)", result[0]);
                // result[3] is the grid's row count: the three packs 9.5, 9.6 and 9.7.
                Assert.Equal("3", result[3]);
                Assert.Equal("9.5", result[1]);
                Assert.Equal("更新成功", result[2]);
                // 坏包：不记为成功，也不记下它的版本与发布时间；没有地址的补丁包：未提供
                Assert.Equal("更新失败", result[4]);
                Assert.Equal("未提供", result[5]);
                Assert.Equal("当前版本：9.5", result[6]);
                AssertSameFile(Path.Combine(packs, packName), downloaded);
                AssertSameFile(Path.Combine(src, sub, "readme.txt"), Path.Combine(root, sub, "readme.txt"));
                AssertSameFile(Path.Combine(src, sub, "bin", "a.dll"), Path.Combine(root, sub, "bin", "a.dll"));
                // The contents land under root/sub, and no folder named by joining root and sub
                // without a separator exists.
                Assert.False(Directory.Exists(root + sub));
                // 未注册：授权码为空，写入默认值
                XmlDocument wc = new XmlDocument();
                wc.Load(webConfig);
                // With no registration code, SN is written as its all-zero default.
                Assert.Equal("0000-0000-0000-0000", wc.SelectSingleNode("/configuration/appSettings/add[@key='SN']/@value").Value);
                Assert.Equal("2020-01-01 08:00:00", wc.SelectSingleNode("/configuration/appSettings/add[@key='LastVersionDate']/@value").Value);
            }
            finally
            {
                // The server is null when setup failed before it was created.
                if (server != null)
                {
                    server.Stop();
                }
                File.Delete(configFile);
                File.Delete(webConfig);
                File.Delete(downloaded);
                File.Delete(damaged);
                if (Directory.Exists(Path.Combine(root, sub)))
                {
                    Directory.Delete(Path.Combine(root, sub), true);
                }
                if (!hadBin)
                {
                    Directory.Delete(binDir, true);
                }
                if (!hadUpdate)
                {
                    Directory.Delete(Path.Combine(root, "Update"), true);
                }
                Directory.Delete(packs, true);
                Directory.Delete(src, true);
            }
        }

        static int FreePort()
        {
            // Port 0 lets the system choose a free port. The listener is stopped right away so the
            // server can bind it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// 窗体需要 X 显示：没有 DISPLAY 时启动一个 Xvfb，它在测试进程结束后退出
        /// </summary>
        internal static void StartDisplay()
        {
            // An existing display is reused.
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                return;
            }
            // Display numbers from 90 upward are tried until one has no lock file in /tmp.
            int n = 90;
            while (File.Exists("/tmp/.X" + n + "-lock"))
            {
                n++;
            }
            // The shell starts Xvfb and polls the test process ID with kill -0 once a second. When
            // that process is gone, it kills Xvfb.
            string script = string.Format("Xvfb :{0} -nolisten tcp & x=$!; while kill -0 {1} 2>/dev/null; do sleep 1; done; kill $x", n, Process.GetCurrentProcess().Id);
            Process.Start(new ProcessStartInfo("/bin/sh", "-c \"" + script + "\"") { UseShellExecute = false });
            // Waits for the display's socket for at most 100 × 100 ms, that is 10 seconds.
            for (int i = 0; i < 100 && !File.Exists("/tmp/.X11-unix/X" + n); i++)
            {
                Thread.Sleep(100);
            }
            // Setting DISPLAY in this process covers every AppDomain that later opens windows in
            // it.
            Environment.SetEnvironmentVariable("DISPLAY", ":" + n);
        }
    }

    /// <summary>
    /// 在另一应用程序域中打开更新窗口，运行下载任务（最后一个补丁包没有下载地址，弹出的提示框随即关掉）；
    /// 返回标题、第一个补丁包的版本与状态、列出的补丁包数、第二与第三个补丁包的状态、主窗口显示的当前版本
    /// </summary>
    public class DownloadJob : MarshalByRefObject
    {
        public string[] Run()
        {
            // UpdateForm is shown with a Default window as owner. That owner's labVersion label is
            // read at the end for result[6].
            Default d = new Default();
            UpdateForm f = new UpdateForm();
            f.Owner = d;
            f.Show();
            // Pending window messages are processed after Show, before the grid's data table is
            // read.
            Application.DoEvents();
            // The private grid field is read by reflection; its DataSource is the table whose
            // Version, State and Path columns the job reads and changes.
            DataTable dt = (DataTable)((DataGridView)typeof(UpdateForm).GetField("dataGridView1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f)).DataSource;
            // Clearing the last row's Path leaves that pack without a download address, which the
            // test expects to be reported as not provided.
            dt.Rows[dt.Rows.Count - 1]["Path"] = DBNull.Value;
            // A Windows Forms timer ticks on the UI thread while messages are pumped, for example
            // inside a message box's modal loop. Every 200 ms it closes each open form other than
            // the update form and its owner.
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };
            closer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (open != f && open != d)
                    {
                        open.Close();
                    }
                }
            };
            closer.Start();
            // DownFiles is private and runs synchronously through reflection; the timer is stopped
            // once it returns.
            typeof(UpdateForm).GetMethod("DownFiles", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, null);
            closer.Stop();
            DataRow row = dt.Rows[0];
            // The order here fixes the indices the test checks: 0 title, 1 first version, 2 first
            // state, 3 row count, 4 and 5 second and third states, 6 main-window version text.
            string[] result = new string[] { f.Text, row["Version"].ToString(), row["State"].ToString(), dt.Rows.Count.ToString(),
                dt.Rows[1]["State"].ToString(), dt.Rows[2]["State"].ToString(), ((Label)typeof(Default).GetField("labVersion", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(d)).Text };
            f.Dispose();
            d.Dispose();
            return result;
        }
    }
}
