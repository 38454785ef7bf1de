/*
 * Chooses the fastest reachable host from a list file during construction. Each non-blank line of
 * the file becomes a URL through swq.UrlFormat; with no file, or no usable lines, only defaultUrl
 * is used. One thread per URL times a TCP connect to port 80 of its host. The constructor joins
 * all threads before taking the URL with the smallest connect time. Found and FastHostUrl are set
 * only in that case. If no host connects, defaultUrl is probed once more, but Found stays false
 * and FastHostUrl stays null.
 */
using System;
using System.Collections.Generic;
using CyvaTor;
using System.Threading;
using System.Net.Sockets;
using System.Data;
using System.IO;
using System.Web;

namespace CyvaTor
{
    public class SelectServer
    {
        public class Host
        {
            string _name;
            string _url;
            string _dir;
            bool connected;
            int milliseconds;
            public Host(string url)
            {
                Uri uri = new Uri(url, UriKind.RelativeOrAbsolute);
                string host = uri.GetComponents(UriComponents.Host, UriFormat.SafeUnescaped);
                string vdir = uri.GetComponents(UriComponents.SchemeAndServer, UriFormat.SafeUnescaped) + VirtualPathUtility.GetDirectory("/" + uri.GetComponents(UriComponents.Path, UriFormat.SafeUnescaped));
                _name = host;
                _url = url;
                _dir = vdir;
            }
            /// <summary>
            /// Measures wall time across name resolution and connect. The socket timeouts apply to
            /// send and receive, not to Connect. Any exception leaves Connected false and
            /// Milliseconds 0.
            /// </summary>
            public void Start()
            {
                try
                {
                    DateTime dt1 = DateTime.Now;
                    Socket t = new Socket(AddressFamily.InterNetwork, SocketType.Stream,ProtocolType.Tcp);
                    t.SendTimeout = 5000;
                    t.ReceiveTimeout = 5000;
                    t.Connect(_name, 80);
                    if (t.Connected)
                    {
                        connected = true;
                        t.Close();
                    }
                    TimeSpan ts = DateTime.Now - dt1;
                    milliseconds = (int)ts.TotalMilliseconds;
                }
                catch { }
            }
            public bool Connected { get { return connected; } }
            public int Milliseconds { get { return milliseconds; } }

            public string Name { get { return _name; } }
            public string Url { get { return _url; } }
            public string Dir { get { return _dir; } }
        }

        List<Host> hosts;
        List<string> HostUrls;

        DataTable dt;
        string fastHostUrl;
        bool found;

        public SelectServer(string defaultUrl,string listPath)
        {
            hosts = new List<Host>();
            HostUrls = new List<string>();
            dt = new DataTable();
            dt.Columns.Add("HostName", Type.GetType("System.String"));
            dt.Columns.Add("RoundtripTime", Type.GetType("System.Int64"));
            string hostListPath = listPath;
            if (File.Exists(hostListPath))
            {
                StreamReader sr = new StreamReader(hostListPath);
                string listString = sr.ReadToEnd();
                sr.Close();
                // Lines are split on '\n'; Trim removes the trailing '\r' left by CRLF files.
                string[] hosts = listString.Split(new char[] { '\n' });
                foreach (string s in hosts)
                {
                    if (s.Trim() != "")
                    {
                        HostUrls.Add(string.Format(swq.UrlFormat, s.Trim()));
                    }
                }
                if (HostUrls.Count == 0)
                {
                    HostUrls.Add(defaultUrl);
                }
            }
            else
            {
                HostUrls.Add(defaultUrl);
            }
            Thread[] threads = new Thread[HostUrls.Count];
            for (int i = 0; i < HostUrls.Count; i++)
            {
                Host h = new Host(HostUrls[i]);
                this.hosts.Add(h);
                threads[i] = new Thread(new ThreadStart(h.Start));
                threads[i].Start();
            }
            // Joining in start order keeps the rows in list order, so when times are equal the
            // earlier line wins. Example: times 120, 45, 45 select the second URL.
            for (int i = 0; i < HostUrls.Count; i++)
            {
                threads[i].Join();
                Host h2 = this.hosts[i];
                if (h2.Connected)
                {
                    DataRow dr = dt.NewRow();
                    dr[0] = h2.Url;
                    dr[1] = h2.Milliseconds;
                    dt.Rows.Add(dr);
                }
            }
            DataRow[] drs = dt.Select("RoundtripTime = Min(RoundtripTime)"); //"原理:  MIN(RoundtripTime) 得到一行,那 RoundtripTime = Min(RoundtripTime) 便为第一行数据条件."
            if (drs.Length > 0)
            {
                found = true;
                fastHostUrl = drs[0][0].ToString();
            }
            else
            {
                // This probe's row is added to the table, but found and fastHostUrl are not set
                // here.
                Host h = new Host(defaultUrl);
                h.Start();
                if (h.Connected)
                {
                    DataRow dr = dt.NewRow();
                    dr[0] = h.Url;
                    dr[1] = h.Milliseconds;
                    dt.Rows.Add(dr);
                }
            }
        }
        public bool Found { get { return found; } }
        public string FastHostUrl{ get { return fastHostUrl; } }
    }
}
