/*
 * Runs the main window of a network check. On load it shows a waiting window on its own thread,
 * runs VerifySoft and may offer an Update dialog, then starts a background scan. The scan in
 * TestPortClass.Down reads each product's port from the registry and asks a web service for the
 * public IP. For every product and adapter IP it then probes the port on loopback, the LAN address
 * and the public address, rewriting the embedded browser's HTML after each probe. The flags from
 * the last probe pick the advice written at the end, and the rescan button repeats the whole scan
 * with a fresh TestPortClass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Management;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using NetFwTypeLib;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;
using CyvaTor;

namespace NetworkHelper
{
    public partial class Default : Form
    {
        /// <summary>
        /// Latest scan thread; starting a scan replaces it without waiting for the previous one.
        /// </summary>
        Thread t = null;
        /// <summary>
        /// Scan worker built on the UI thread and run on a background thread. It builds one HTML
        /// report in a StringBuilder and replaces the browser body with the whole report after each
        /// probe, so the page grows as results arrive.
        /// </summary>
        public class TestPortClass
        {
            /// <summary>
            /// Document whose body is overwritten; the form sets it before Down starts, and it is
            /// read only inside SetHtml.
            /// </summary>
            public HtmlDocument webBrowser;
            /// <summary>
            /// Product name to port, filled by Down from the registry table; Add throws if a Name
            /// repeats.
            /// </summary>
            Dictionary<string, int> softports = new Dictionary<string, int>();
            // Captured when the instance is built on the UI thread; the document is only touched there.
            SynchronizationContext ui = SynchronizationContext.Current;

            /// <summary>
            /// With no captured context the body is set on the calling thread. Otherwise Send
            /// blocks the worker until the UI thread has applied the HTML, which keeps probes and
            /// display in step.
            /// </summary>
            private void SetHtml(string html)
            {
                if (ui == null) webBrowser.Body.InnerHtml = html;
                else ui.Send(delegate { webBrowser.Body.InnerHtml = html; }, null);
            }

            #region 任意端口访问测试

            /// <summary>
            /// Entry point of the scan thread. It returns early with a message box when the
            /// registry lists none of the three names, so testrs is read only after at least one
            /// ShowSoft call.
            /// </summary>
            public void Down()
            {
                // Asks the registry helper for the three semicolon-separated names; the rows must
                // carry Name and Port columns.
                DataTable dt = RegistryInfo.GetSoftInfo("SWSchool;SWTraining;VELLEREN");

                foreach (DataRow dr in dt.Rows)
                {
                    // Port goes through Convert.ToInt32, so a non-numeric value throws on this
                    // thread.
                    softports.Add((string)dr["Name"], Convert.ToInt32(dr["Port"]));
                }

                // 如果一个软件都没发现，提示
                if (dt.Rows.Count == 0)
                {
                    MessageBox.Show("软件检测到当前计算机没有安装远帆软件！");
                    return;
                }

                List<Network> list = Networks.GetNetworks();

                // 得到公网IP
                // 服务地址取自设置 MyIpUrl（NetHelper.exe.config），没有时用厂商的服务
                string internetIP = GetIP(System.Configuration.ConfigurationManager.AppSettings["MyIpUrl"] ?? "http://service.quametia.example:3366/webapi/myip.aspx", "utf-8");
                // A failed lookup becomes "未知"; TestPort treats that value as unreachable, and the
                // final advice checks for it.
                if (string.IsNullOrEmpty(internetIP)) internetIP = "未知";

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<span style='font-size:10pt'>");

                sb.AppendLine("<b>您的当前互联网IP为：" + System.Net.WebUtility.HtmlEncode(internetIP) + "</b><br />");
                sb.AppendLine("<br />");
                // The first render shows only the public IP line, before the slower port probes
                // begin.
                SetHtml(sb.ToString());
                string[] testrs = null;

                // 显示
                foreach (string softname in softports.Keys)
                {
                    // testrs is overwritten for each product, so the summary below reflects only
                    // the last product in dictionary order.
                    testrs = ShowSoft(list, sb, softname, internetIP);
                    sb.AppendLine("<br />");
                }
                sb.AppendLine("<br />");

                // All three flags at "1" (loopback, LAN, internet) give the no-fault message. With
                // no adapters the array stays all null, and neither this test nor any diagnosis
                // below fires.
                if (testrs[0] == "1" && testrs[1] == "1" && testrs[2] == "1")
                {
                    sb.AppendLine("扫描完成，没发现任何故障。");
                }
                else
                {
                    sb.AppendLine("扫描完成。");
                }
                
                sb.AppendLine("<br />");
                sb.AppendLine("<br />");
                // Diagnoses are checked in order and only the first failure is reported. A
                // loopback failure hides the LAN and internet results, and a LAN failure hides the
                // internet one.
                if (testrs[0] == "0")
                {
                    sb.AppendLine("<b>发现异常：</b>");
                    sb.AppendLine("<br />");
                    sb.AppendLine("本地不能访问，很可能服务器上的web服务停止了，开始菜单-程序-远帆培训学校管理软件v2.x-Web服务器，点击运行。");
                    sb.AppendLine("<br />");
                }
                else
                {
                    if (testrs[1] == "0")
                    {
                        sb.AppendLine("<b>异常诊断：</b>");
                        sb.AppendLine("<br />");
                        // 如果是192.168.8.1，应设置成192.168.8.8
                        string networkip = testrs[3];
                        networkip = networkip.Substring(0, networkip.LastIndexOf(".")) + ".8";
                        sb.AppendLine("局域网不能访问，请在软件右侧点击“设置局域网IP”，然后选择一个连接名称，点击“设置静态IP”，将第一行黄色背景的IP地址设置为：" + networkip + "，确定即可。");
                        sb.AppendLine("更多信息请参考<a href='http://www.quametia.example/help/swt2/11.html' target='_blank'>技术文档</a>。");
                        sb.AppendLine("<br />");
                    }
                    else
                    {
                        if (testrs[2] == "0")
                        {
                            sb.AppendLine("<b>异常诊断：</b>");
                            sb.AppendLine("<br />");

                            // Without a public IP the internet probe could not succeed, so router
                            // advice is replaced by a retry hint.
                            if (internetIP == "未知")
                            {
                                sb.AppendLine("暂时无法获得公网IP，请稍候再试！");
                            }
                            else
                            {
                                string gateway = testrs[3];
                                // 获得路由ip
                                gateway = gateway.Substring(0, gateway.LastIndexOf(".")) + ".1";

                                sb.Append("外网无法访问，问题可能出在路由器设置上，请点击<a href='http://" + gateway + "' target='_blank'>http://" + gateway + "</a>登录路由器(默认帐号、密码通常都是admin)，");

                                sb.Append("然后在路由器的栏目中寻找“虚拟服务器”字样的栏目，接着增加端口映射即可（服务端口输入" + testrs[4] + "，IP：" + testrs[3] + "，协议ALL/TCP，启用）。更多信息请参考<a href='http://www.quametia.example/help/swt2/12.html' target='_blank'>技术文档</a>。");
                            }

                            sb.AppendLine("<br />");
                        }
                    }
                }
                sb.AppendLine("</span>");

                // The final render replaces the whole body with the full report and the advice.
                SetHtml(sb.ToString());
            }

            /// <summary>
            /// Writes three result lines per adapter IP into sb and refreshes the page after each
            /// one. It returns flags for the last IP visited: [0] loopback, [1] LAN and [2]
            /// internet as "1" or "0", plus [3] the LAN IP and [4] the port. With no adapters or no
            /// IPs, all five stay null.
            /// </summary>
            public string[] ShowSoft(List<Network> networks, StringBuilder sb, string softname, string ip)
            {
                string[] testrs = new string[5];

                int port = softports[softname];
                // 遍历每一个物理网卡的IP
                foreach (Network network in networks)
                {
                    foreach (string networkip in network.Ip)
                    {
                        // SWTraining and VELLEREN show the same title; other names such as SWSchool
                        // appear unchanged.
                        string softtitle = softname.Replace("SWTraining", "远帆").Replace("VELLEREN", "远帆");

                        // The loopback probe does not depend on the adapter, yet it repeats for
                        // every IP.
                        bool s = TestPort("127.0.0.1", port);
                        testrs[0] = s ? "1" : "0";
                        // Port 80 is left out of the link; port 8080 appends ":8080", while port
                        // 80 appends nothing.
                        sb.AppendLine(string.Format("{0}本机访问地址：<a href=\"http://{1}{2}\" target=\"_blank\">http://{1}{2}</a> {3}<br />", softtitle, "127.0.0.1", port == 80 ? "" : ":" + port, GetState(s)));
                        // 刷新显示
                        SetHtml(sb.ToString());


                        // An adapter with DHCP enabled counts as a LAN failure without any probe,
                        // and Down then advises setting a static address.
                        s = network.DHCPEnabled ? false : true;
                        if (s) s = TestPort(networkip, port);
                        testrs[1] = s ? "1" : "0";
                        testrs[3] = networkip;
                        testrs[4] = port.ToString();
                        string ss = s ? "<span style='color:green'>正常</span>" : "<span style='color:red'>异常</span>";
                        sb.AppendLine(string.Format("{0}局域网访问地址：<a href=\"http://{1}{2}\" target=\"_blank\">http://{1}{2}</a> {3}<br />", softtitle, networkip, port == 80 ? "" : ":" + port, GetState(s)));
                        // 刷新显示
                        SetHtml(sb.ToString());

                        // 打开服务器端口
                        try
                        {
                            // Adds a firewall rule for the port before the internet probe. Any
                            // exception is swallowed, and the probe still runs.
                            OpenPort.GloballyOpenPort("远帆WEB服务" + port + "端口", port, NET_FW_SCOPE_.NET_FW_SCOPE_ALL, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY);
                        }
                        catch { }

                        // ip is the public address from Down; "未知" makes TestPort return false at
                        // once.
                        s = TestPort(ip, port);
                        testrs[2] = s ? "1" : "0";

                        // Only the public IP is HTML-encoded here, since it is the text returned
                        // by the web service.
                        string softtitle2 = string.Format("{0}广域网访问地址：<a href=\"http://{1}{2}\" target=\"_blank\">http://{1}{2}</a> ",
                            softtitle, System.Net.WebUtility.HtmlEncode(ip), port == 80 ? "" : ":" + port);

                        sb.AppendLine(string.Format("{0}{1}<br />", softtitle2, GetState(s)));
                        // 刷新显示
                        SetHtml(sb.ToString());
                    }
                }

                return testrs;
            }

            // 读取文件并返回一个字节数组的方法
            private byte[] ReadFile(string fileName)
            {
                // Starts empty, so a failure to open or read returns a zero-length array instead
                // of throwing; finally closes the stream on both paths.
                FileStream fs = null;
                byte[] buffur = new byte[0];
                try
                {
                    //读取文件的byte[] 
                    fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                    BinaryReader binReader = new BinaryReader(fs);
                    binReader.BaseStream.Seek(0, SeekOrigin.Begin);
                    // Reads the whole file in one call. A length above int.MaxValue wraps negative
                    // under the cast, ReadBytes throws, and the empty array is returned.
                    buffur = binReader.ReadBytes((int)binReader.BaseStream.Length);

                    // 返回读取的内容
                    return buffur;
                }
                catch
                {
                    return buffur;
                }
                finally
                {
                    if (fs != null)
                        fs.Close();
                }
            }

            /// <summary>
            /// Green or red status span appended after each address line.
            /// </summary>
            public string GetState(bool state)
            {
                if (state)
                {
                    return "<span style='color:green'>正常</span>";
                }
                else
                {
                    return "<span style='color:red'>异常</span>";
                }
            }

            /// <summary>
            /// Fetches the body of url as text in the given encoding, with a 10-second timeout. It
            /// returns null for an empty url, a non-200 status or any exception, and Down maps null
            /// to "未知". The body is used as returned, untrimmed.
            /// </summary>
            public string GetIP(string url, string encoding)
            {
                try
                {
                    if (!string.IsNullOrEmpty(url))
                    {
                        // 实例化一个HttpWebRequest
                        System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(url);

                        // 实例化一个CookieContainer
                        System.Net.CookieContainer cookie = new System.Net.CookieContainer();

                        request.CookieContainer = cookie;
                        request.UserAgent = "quametia";

                        // 设置超时10秒
                        request.Timeout = 10 * 1000;

                        // 获取反馈信息
                        System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                        // GetResponse throws for most error statuses, so both the else branch and
                        // the catch lead to null.
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding));
                            string ret = sr.ReadToEnd();

                            sr.Close();
                            response.Close();
                            return ret;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                catch { return null; }
            }

            /// <summary>
            /// Same request setup as GetIP but with a 3-second timeout, and only the status is
            /// read: true for 200, false otherwise, including timeouts and errors.
            /// </summary>
            public bool TestWebState(string url, string encoding)
            {
                try
                {
                    if (!string.IsNullOrEmpty(url))
                    {
                        // 实例化一个HttpWebRequest
                        System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(url);

                        // 实例化一个CookieContainer
                        System.Net.CookieContainer cookie = new System.Net.CookieContainer();

                        request.CookieContainer = cookie;
                        request.UserAgent = "quametia";

                        // 设置超时3秒
                        request.Timeout = 3 * 1000;

                        // 获取反馈信息
                        System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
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
                catch { return false; }
            }

            /// <summary>
            /// 判断IP是否可以打开
            /// </summary>
            /// <param name="ip"></param>
            /// <param name="port"></param>
            /// <returns></returns>
            private bool TestPort(string ip, int port)
            {
                if (ip == "未知") return false;

                bool rs = false;

                // 判断端口是否打开，默认超时3秒
                try
                {
                    // First try is a plain TCP connect within 3 seconds, and success alone counts
                    // as open.
                    TcpClientWithTimeout t = new TcpClientWithTimeout(ip, port, 3000);
                    TcpClient tt = t.Connect();
                    tt.Close();

                    rs = true;
                }
                catch
                {
                }

                // 如果失败时，再发出web请求
                if (!rs)
                {
                    //.htm文件中输出“ok”

                    //对应目标的ip目标端口、目标文件
                    string url = string.Format("http://{0}{1}/tools/ping.htm", ip, port == 80 ? "" : ":" + port);

                    // Fallback is an HTTP GET of /tools/ping.htm on the same host and port, with
                    // the port left out when it is 80. Any 200 response counts as open.
                    rs = TestWebState(url, "utf-8");
                }

                return rs;
            }
            #endregion
        }

        /// <summary>
        /// Form-level probe with a 2-second timeout and no HTTP fallback.
        /// </summary>
        private bool TestPort(string ip, int port)
        {
            bool rs = false;

            // 判断端口是否打开，默认超时2秒
            try
            {
                TcpClientWithTimeout t = new TcpClientWithTimeout(ip, port, 2000);
                TcpClient tt = t.Connect();
                tt.Close();

                rs = true;
            }
            catch
            {
            }

            return rs;
        }

        // 使用cmd执行netstat -an
        private void TestPortLocal()
        {
            // Runs netstat -an through a hidden cmd.exe fed via redirected standard input,
            // followed by exit, and reads its output line by line.
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();

            p.StandardInput.WriteLine(" netstat -an ");
            p.StandardInput.WriteLine("exit");
            StreamReader sr = p.StandardOutput;

            string ret = "";
            string portList = "";
            string strLine = sr.ReadLine();
            int index = 0;
            // The first line is read before the loop and each pass reads the next at its end, so a
            // line is handled only while more output follows it.
            while (!sr.EndOfStream)
            {
                ret = ret + strLine + "\r\n";
                index++;
                // 前8行是表头，忽略
                if (index >= 9)
                {
                    if (strLine.Trim().Length > 0)
                    {
                        //协议 本地地址 外部地址 状态　　　　
                        //活动连接　
                        //TCP 0.0.0.0:21 0.0.0.0:0 LISTENING
                        strLine = strLine.Trim();
                        Regex r = new Regex("\\s+");
                        string[] strPortList = r.Split(strLine);
                        portList = portList + strPortList[1] + "|\r\n";
                    }
                }

                strLine = sr.ReadLine();
            }
            p.WaitForExit();
            p.Close();
            sr.Close();
        }

        /// <summary>
        /// Win32 show command passed to ShowWindowAsync to restore the waiting window to normal
        /// size.
        /// </summary>
        public const int WS_SHOWNORMAL = 1;

        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Waiting window shown on thread m during Default_Load and closed through CloseMsg.
        /// </summary>
        Msg msg = new Msg();
        Thread m = null;

        public Default()
        {
            InitializeComponent();
            // Turned off so other threads, such as the message thread, can touch controls directly.
            Control.CheckForIllegalCrossThreadCalls = false;
        }

        /// <summary>
        /// Opens the adapter list modally; the main window waits until it closes.
        /// </summary>
        private void btnSetIP_Click(object sender, EventArgs e)
        {
            IpTransferTool f = new IpTransferTool();
            f.ShowDialog();
        }

        private void btnOpenPort_Click(object sender, EventArgs e)
        {
        }

        // 测试本机是否成功下载关键端口、能否与外面互相通信
        private void btnMyIP_Click(object sender, EventArgs e)
        {
            // Shows waiting text at once, then runs a fresh scan on a background thread so the
            // window stays responsive. TestPortClass is created here on the UI thread, so it
            // captures this thread's context.
            HtmlDocument document = webBrowser1.Document;
            document.Body.InnerHtml = "请稍候...";

            TestPortClass tpc = new TestPortClass();
            tpc.webBrowser = webBrowser1.Document;

            // 线程开始时调用
            t = new Thread(new ThreadStart(tpc.Down));
            t.IsBackground = true;
            t.Start();
        }

        private void Default_Load(object sender, EventArgs e)
        {
            ShowMsg();

            try
            {
                // Removes a leftover ~NetHelper.exe beside the program; any failure is ignored.
                if (File.Exists(Application.StartupPath + "\\~NetHelper.exe"))
                {
                    File.Delete(Application.StartupPath + "\\~NetHelper.exe");
                }
            }
            catch{ }

            // A result of 1 means verification failed, so the waiting window closes and an Update
            // dialog appears. Cancelling it closes the form, and no scan starts.
            int r = VerifySoft.Verify();
            
            // 验证不成功 退出
            if (r == 1)
            {
                this.CloseMsg();// 关闭消息窗口
                Update up = new Update();
                up.Exit = true; // 取消时退出程序，运行开机检测网络部分的代码
                up.StartPosition = FormStartPosition.CenterScreen;
                up.WindowState = FormWindowState.Normal;
                up.Activate();

                if (up.ShowDialog() == DialogResult.Cancel)
                {
                    this.Close();
                    return;
                }
            }
            

            // Reached when verification passed or the Update dialog was not cancelled; the scan
            // then starts just as for the rescan button.
            this.CloseMsg();// 关闭消息窗口

            HtmlDocument document = webBrowser1.Document;
            document.Write("请稍候...");

            TestPortClass tpc = new TestPortClass();
            tpc.webBrowser = webBrowser1.Document;

            // 线程开始时调用
            t = new Thread(new ThreadStart(tpc.Down));
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Shows the waiting window on a separate, non-background thread so Default_Load can go on
        /// running.
        /// </summary>
        private void ShowMsg()
        {
            m = new Thread(_ShowMsg);
            m.Start();
        }
        private void _ShowMsg()
        {
            // ShowDialog blocks this thread until the window closes, so the lines after it run
            // only after that.
            msg.ShowDialog();
            msg.WindowState = FormWindowState.Normal;
            ShowWindowAsync(msg.Handle, WS_SHOWNORMAL);
            SetForegroundWindow(msg.Handle);//安全设置: 调用 {0} 需要具有 "UIPermission" 访问权限
            Activate();
        }

        private void CloseMsg()
        {
            if (msg != null)
            {
                msg.IsClose = true;
                // Close on a window not yet made would dispose it before ShowDialog; Msg_Shown
                // closes it once shown.
                if (msg.IsHandleCreated) msg.Close();
            }
        }
    }
}
