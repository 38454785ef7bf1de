// 替身：厂商的反馈与使用报告服务（BugService.asmx），在 127.0.0.1 上以 HttpListener 应答 001 的 SOAP 调用：
//   InsertMessage        —— 把错误报告或留言追加到日志文件，答空字符串（已接受）；写不进时答出错原因；
//   InsertUseReportTran  —— 把使用报告（反馈）追加到同一日志文件。
// HEAD 或 GET 服务地址得到说明页（001 先以 swq.Tools.WebState 检查服务器是否在线）。
// 用法：mono stubs/BugService/bin/BugServer.exe [端口，默认3368] [日志文件，默认程序旁的 BugService.log]
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace BugServer
{
    /// <summary>
    /// 反馈与使用报告服务（替身）
    /// </summary>
    public class Server
    {
        const string Ns = "http://tempuri.org/";
        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly object logLock = new object();
        HttpListener listener = new HttpListener();
        string prefix;

        /// <param name="port">监听端口（127.0.0.1）</param>
        /// <param name="logFile">记录收到的报告的文件</param>
        public Server(int port, string logFile)
        {
            LogFile = Path.GetFullPath(logFile);
            prefix = string.Format("http://127.0.0.1:{0}/", port);
            listener.Prefixes.Add(prefix);
        }

        /// <summary>
        /// 服务地址
        /// </summary>
        public string Url { get { return prefix + "webapi/BugService.asmx"; } }

        /// <summary>
        /// 记录收到的报告的文件
        /// </summary>
        public string LogFile { get; private set; }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 3368;
            string log = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BugService.log");
            Server server = new Server(port, log);
            server.Start();
            Console.WriteLine("反馈服务（替身）：{0}，日志 {1}", server.Url, server.LogFile);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Thread t = new Thread(Listen);
            t.IsBackground = true;
            t.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(delegate { Handle(ctx); });
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            try
            {
                if (ctx.Request.HttpMethod == "POST")
                {
                    Soap(ctx);
                }
                else
                {
                    // Any request that is not a POST, on any path under the prefix, gets this
                    // fixed page. An ASP.NET .asmx answers GET with a help page that lists its
                    // operations.
                    Write(ctx, 200, "text/html; charset=utf-8", "<html><body>BugService（替身）</body></html>");
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // Failures come back as plain text with status 500, whereas an ASP.NET web
                    // service returns a SOAP Fault. So a SoapHttpClientProtocol client fails on
                    // the unexpected content type instead of raising a SoapException.
                    Write(ctx, 500, "text/plain; charset=utf-8", ex.Message);
                }
                catch
                {
                }
            }
        }

        #region SOAP

        void Soap(HttpListenerContext ctx)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(ctx.Request.InputStream);
            XmlNamespaceManager nm = new XmlNamespaceManager(doc.NameTable);
            nm.AddNamespace("soap", SoapNs);
            // The method is chosen by the name of the first element in the SOAP body, and the
            // SOAPAction header is not read. ASP.NET, by contrast, routes an .asmx call by that
            // header by default.
            XmlElement call = (XmlElement)doc.SelectSingleNode("/soap:Envelope/soap:Body/*", nm);
            if (call == null || (call.LocalName != "InsertMessage" && call.LocalName != "InsertUseReportTran"))
            {
                throw new Exception("未知的方法：" + (call == null ? "" : call.LocalName));
            }
            string error = Record(call);
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.AppendFormat("<soap:Envelope xmlns:soap=\"{0}\"><soap:Body><{1}Response xmlns=\"{2}\">", SoapNs, call.LocalName, Ns);
            if (call.LocalName == "InsertMessage")
            {
                sb.AppendFormat("<InsertMessageResult>{0}</InsertMessageResult>", XmlEscape(error));
            }
            sb.AppendFormat("</{0}Response></soap:Body></soap:Envelope>", call.LocalName);
            Write(ctx, 200, "text/xml; charset=utf-8", sb.ToString());
        }

        static string XmlEscape(string s)
        {
            return System.Security.SecurityElement.Escape(s);
        }

        #endregion

        #region 记录

        /// <summary>
        /// 把一次调用的方法名与各参数追加到日志文件；成功返回空字符串，否则返回原因
        /// </summary>
        string Record(XmlElement call)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("==== {0:yyyy-MM-dd HH:mm:ss} {1}\n", DateTime.Now, call.LocalName);
            foreach (XmlNode n in call.ChildNodes)
            {
                if (n.NodeType == XmlNodeType.Element)
                {
                    sb.AppendFormat("{0}: {1}\n", n.LocalName, n.InnerText);
                }
            }
            try
            {
                lock (logLock)
                {
                    File.AppendAllText(LogFile, sb.ToString(), Encoding.UTF8);
                }
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        #endregion

        static void Write(HttpListenerContext ctx, int status, string contentType, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.OutputStream.Close();
        }
    }
}
