using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Mono.Data.Sqlite;

namespace Tests
{
    /// <summary>
    /// 001 的站点：以 001_VELLEREN/start.sh 在空闲端口、新数据目录上启动，测试后停止。
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        public readonly int Port;
        public readonly string DataDir;
        private readonly string runDir;
        private readonly string script;

        public SiteFixture()
        {
            script = Path.Combine(Src(), "..", "start.sh");
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string tmp = Path.Combine(Path.GetTempPath(), "site001-" + Guid.NewGuid().ToString("N"));
            DataDir = Path.Combine(tmp, "data");
            runDir = Path.Combine(tmp, "run");
            Run("start");
            // 第一个请求要编译页面，给足时间
            DateTime end = DateTime.Now.AddSeconds(180);
            while (true)
            {
                try
                {
                    if (new SiteClient(this).Get("Login.aspx").Contains("tbxUserName")) break;
                }
                catch (WebException)
                {
                }
                if (DateTime.Now > end)
                {
                    // 构造失败时 xunit 不调用 Dispose，这里先停下站点
                    Dispose();
                    throw new Exception("001 的站点没有启动（登录页打不开）");
                }
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// 站点根目录 001_VELLEREN/src 下的路径（导出的工作簿、上传的文件、Web.config、建库的 SQL）
        /// </summary>
        public static string Src(params string[] path)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "001_VELLEREN", "start.sh"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return Path.Combine(Path.Combine(dir, "001_VELLEREN", "src"), Path.Combine(path));
        }

        /// <summary>
        /// 在站点的数据库上执行一条 SQL
        /// </summary>
        public object Sql(string sql)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + Path.Combine(DataDir, "VELLEREN.db")))
            {
                c.Open();
                using (SqliteCommand cmd = new SqliteCommand(sql, c))
                {
                    return cmd.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// 新员工 login（姓名同登录名，密码 pw1）与只有他一人的新用户组：部门（权限组）group、角色 role（0 为无）、权限项 purviews
        /// </summary>
        public void Member(string login, int group, int role, params int[] purviews)
        {
            Sql("insert into Users (UserName, TrueName, Password, UserFace, SchoolID, SchoolName, LockState) values ('" + login + "', '" + login + "', '" + SiteClient.Md5("pw1") + "', '1.gif', 1, '总校', 1)");
            Sql("insert into UserGroup (UserGroupName, Purview, PurviewGroup, PurviewRole, UserCount, Remark, Orders) values ('" + login + "组', '" + Flags(173, purviews) + "', '" + Flags(10, group) + "', '" + Flags(16, role) + "', 1, '', 9)");
            Sql("insert into GroupUsers (UserGroupID, UserID, SchoolID) values ((select max(UserGroupID) from UserGroup), (select max(UserID) from Users), 0)");
        }

        /// <summary>
        /// 权限标志串：第 i 项（从 1 起）在 on 中为 1，其余为 0
        /// </summary>
        private static string Flags(int count, params int[] on)
        {
            return string.Join("|", Enumerable.Range(1, count).Select(i => Array.IndexOf(on, i) >= 0 ? "1" : "0"));
        }

        private void Run(string action)
        {
            ProcessStartInfo p = new ProcessStartInfo("bash", "\"" + script + "\" " + action);
            p.UseShellExecute = false;
            p.EnvironmentVariables["PORT"] = Port.ToString();
            p.EnvironmentVariables["DATA_DIR"] = DataDir;
            p.EnvironmentVariables["RUN_DIR"] = runDir;
            // ASP.NET 的编译临时目录（Path.GetTempPath 下按站点路径命名）各站点分开，同时运行的站点互不删改
            Directory.CreateDirectory(Path.Combine(runDir, "aspnet"));
            p.EnvironmentVariables["TMPDIR"] = Path.Combine(runDir, "aspnet");
            using (Process proc = Process.Start(p))
            {
                proc.WaitForExit(300000);
                if (action == "start" && proc.ExitCode != 0) throw new Exception("start.sh start 失败：" + proc.ExitCode);
            }
        }

        public void Dispose()
        {
            Run("stop");
            try { Directory.Delete(Path.GetDirectoryName(DataDir), true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// 像浏览器一样访问站点：保存 cookie，跟随跳转，回发时带上页面的隐藏字段。
    /// </summary>
    public sealed class SiteClient
    {
        private readonly SiteFixture site;
        private readonly CookieContainer cookies = new CookieContainer();
        /// <summary>登录后的 cookie（上传文件等自行发送的请求用）</summary>
        public CookieContainer Cookies { get { return cookies; } }
        public string Url = "";
        public string Body = "";
        /// <summary>
        /// 不为空时作为请求的 Referer（如 Report/SilverReport 只回应从统计页打开的请求）
        /// </summary>
        public string Referer;
        /// <summary>
        /// 不为空时作为请求的 User-Agent（如学员购课页按浏览器是否为微信决定支付方式）
        /// </summary>
        public string UserAgent;

        public SiteClient(SiteFixture site)
        {
            this.site = site;
        }

        public string Get(string path)
        {
            return Send(new Uri("http://127.0.0.1:" + site.Port + "/" + path), null);
        }

        /// <summary>
        /// 以当前页面的隐藏字段加上 fields 回发当前页面
        /// </summary>
        public string Post(Dictionary<string, string> fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Body, "<input type=\"hidden\"[^>]*>"))
            {
                Match n = Regex.Match(m.Value, "name=\"([^\"]+)\""), v = Regex.Match(m.Value, "value=\"([^\"]*)\"");
                if (n.Success) form[n.Groups[1].Value] = v.Success ? HttpUtility.HtmlDecode(v.Groups[1].Value) : "";
            }
            foreach (KeyValuePair<string, string> f in fields) form[f.Key] = f.Value;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> f in form)
            {
                sb.Append(sb.Length == 0 ? "" : "&").Append(HttpUtility.UrlEncode(f.Key)).Append('=').Append(HttpUtility.UrlEncode(f.Value));
            }
            return Send(new Uri(Url), sb.ToString());
        }

        /// <summary>
        /// 以登录页登录
        /// </summary>
        public string Login(string userName, string password)
        {
            Get("Login.aspx");
            // 验证码（UserCol/ValidateCode）：如用户看图填写
            return Post(new Dictionary<string, string> { { "tbxUserName", userName }, { "tbxPassword", password }, { "ValidateCode1$tbxValidateNum", Code() }, { "btnSubmit", "登 录" } });
        }

        /// <summary>
        /// 如用户看验证码图片（src：页面上图片的地址，同一会话）读出验证码：以 GetCode.ashx 的字体、位置逐位画出候选，
        /// 留深蓝像素与图片最接近的几个（浅灰的干扰线不算），末了取整幅最接近的一个
        /// </summary>
        public string Code(string src = "GetCode.ashx?partition=")
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + site.Port + "/" + src);
            req.CookieContainer = cookies;
            using (WebResponse res = req.GetResponse())
            using (Bitmap image = new Bitmap(res.GetResponseStream()))
            {
                bool[] shown = Blue(image);
                List<string> best = new List<string> { "" };
                for (int i = 0; i < 4; i++)
                {
                    best = best.SelectMany(p => "23456789abcdefghjkmnpqrstuvwxyz".Select(ch => p + ch)).OrderBy(t => Differ(shown, t, i < 3)).Take(3).ToList();
                }
                return best[0];
            }
        }

        /// <summary>
        /// 深蓝的字占住的像素：蓝比红多过一半（浅灰的线红蓝相同）
        /// </summary>
        private static bool[] Blue(Bitmap image)
        {
            bool[] blue = new bool[64 * 24];
            for (int i = 0; i < blue.Length; i++)
            {
                Color p = image.GetPixel(i % 64, i / 64);
                blue[i] = p.B - p.R > 69;
            }
            return blue;
        }

        /// <summary>
        /// 如 GetCode.ashx 画出 text，与图片不同的像素数；part 时只比到 text 的最右一列
        /// </summary>
        private static int Differ(bool[] shown, string text, bool part)
        {
            using (Bitmap bmp = new Bitmap(64, 24))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, 13, FontStyle.Bold))
            {
                g.Clear(Color.White);
                g.DrawString(text, font, Brushes.DarkBlue, 4, 2);
                bool[] drawn = Blue(bmp);
                int right = part ? drawn.Select((b, i) => b ? i % 64 + 1 : 0).Max() : 64;
                return drawn.Where((b, i) => i % 64 < right && b != shown[i]).Count();
            }
        }

        /// <summary>
        /// 16 位 MD5（与密码的存法相同）
        /// </summary>
        public static string Md5(string text)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").Substring(8, 16).ToLower();
            }
        }

        private string Send(Uri uri, string post)
        {
            for (int i = 0; i < 10; i++)
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);
                req.CookieContainer = cookies;
                req.AllowAutoRedirect = false;
                if (Referer != null) req.Referer = Referer;
                if (UserAgent != null) req.UserAgent = UserAgent;
                req.Timeout = 180000;
                if (post != null)
                {
                    req.Method = "POST";
                    req.ContentType = "application/x-www-form-urlencoded";
                    byte[] b = Encoding.UTF8.GetBytes(post);
                    using (Stream s = req.GetRequestStream()) s.Write(b, 0, b.Length);
                }
                HttpWebResponse res;
                try
                {
                    res = (HttpWebResponse)req.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    res = (HttpWebResponse)ex.Response;
                }
                using (res)
                {
                    string location = res.Headers["Location"];
                    if ((int)res.StatusCode >= 300 && (int)res.StatusCode < 400 && location != null)
                    {
                        uri = new Uri(uri, location);
                        post = null;
                        continue;
                    }
                    using (StreamReader r = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                    {
                        Url = uri.ToString();
                        Body = r.ReadToEnd();
                        if ((int)res.StatusCode >= 500) throw new Exception(uri + " 服务器错误：" + Body);
                        // 出错与不受理时转到的出错页同样抛出（Text、code 的提示与找不到文件不算）
                        if (uri.AbsolutePath.EndsWith("/error.aspx", StringComparison.OrdinalIgnoreCase) && !Regex.IsMatch(uri.Query, "[?&](text|code|aspxerrorpath)=", RegexOptions.IgnoreCase)) throw new Exception(uri + " 出错页：" + Body);
                        return Body;
                    }
                }
            }
            throw new Exception("跳转过多：" + uri);
        }
    }
}
