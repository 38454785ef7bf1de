// 替身：厂商的更新服务器（UpdateService2012）。在 127.0.0.1 上以 HttpListener 应答 003 的 SOAP 调用：
//   GetLicenseInfo  —— 作为授权服务器总是答“未注册”（空表）；
//   GetServicePack2 —— 列出补丁目录中比客户端新的补丁包（文件名：产品名_版本.telbenia 或 .rar）；
//   InsertUpdateLog —— 把更新记录追加到补丁目录的 update.log。
// GET 服务地址得到说明页（003 用它检查服务器是否在线），GET /packs/文件名 下载补丁包。
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace UpdateServer
{
    /// <summary>
    /// 更新服务器
    /// </summary>
    public class Server
    {
        const string Ns = "http://tempuri.org/";
        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        HttpListener listener = new HttpListener();
        string packDir;
        string prefix;

        /// <param name="port">监听端口（127.0.0.1）</param>
        /// <param name="packDir">补丁目录</param>
        public Server(int port, string packDir)
        {
            this.packDir = Path.GetFullPath(packDir);
            prefix = string.Format("http://127.0.0.1:{0}/", port);
            listener.Prefixes.Add(prefix);
        }

        /// <summary>
        /// 服务地址
        /// </summary>
        public string Url { get { return prefix + "UpdateService2012.asmx"; } }

        /// <summary>
        /// 更新记录文件
        /// </summary>
        public string LogFile { get { return Path.Combine(packDir, "update.log"); } }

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
                string path = ctx.Request.Url.AbsolutePath;
                if (ctx.Request.HttpMethod == "POST")
                {
                    Soap(ctx);
                }
                else if (path.StartsWith("/packs/"))
                {
                    string file = Path.Combine(packDir, Path.GetFileName(Uri.UnescapeDataString(path.Substring(7))));
                    if (File.Exists(file))
                    {
                        Write(ctx, 200, "application/octet-stream", File.ReadAllBytes(file));
                    }
                    else
                    {
                        Write(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                    }
                }
                else
                {
                    Write(ctx, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes("<html><body>UpdateService2012（替身）</body></html>"));
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Write(ctx, 500, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(ex.Message));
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
            XmlElement call = (XmlElement)doc.SelectSingleNode("/soap:Envelope/soap:Body/*", nm);
            DataSet result;
            switch (call.LocalName)
            {
                case "GetLicenseInfo":
                    result = LicenseInfo();
                    break;
                case "GetServicePack2":
                    result = ServicePacks(Arg(call, "softName"), decimal.Parse(Arg(call, "version"), CultureInfo.InvariantCulture), Arg(call, "versionTypeID"), ctx.Request.Url);
                    break;
                case "InsertUpdateLog":
                    InsertLog(call);
                    result = null;
                    break;
                default:
                    throw new Exception("未知的方法：" + call.LocalName);
            }
            Write(ctx, 200, "text/xml; charset=utf-8", Envelope(call.LocalName, result));
        }

        static string Arg(XmlElement call, string name)
        {
            foreach (XmlNode n in call.ChildNodes)
            {
                if (n.LocalName == name)
                {
                    return n.InnerText;
                }
            }
            return "";
        }

        static byte[] Envelope(string method, DataSet result)
        {
            MemoryStream ms = new MemoryStream();
            XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) });
            w.WriteStartElement("soap", "Envelope", SoapNs);
            w.WriteStartElement("Body", SoapNs);
            w.WriteStartElement(method + "Response", Ns);
            if (result != null)
            {
                // DataSet 按 .asmx 的方式写：架构加 diffgram
                w.WriteStartElement(method + "Result", Ns);
                ((IXmlSerializable)result).WriteXml(w);
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.WriteEndElement();
            w.WriteEndElement();
            w.Flush();
            return ms.ToArray();
        }

        #endregion

        #region 授权、补丁包、更新记录

        /// <summary>
        /// 授权信息：替身总是答“未注册”，即没有记录
        /// </summary>
        static DataSet LicenseInfo()
        {
            DataTable dt = new DataTable("License");
            dt.Columns.Add("SN", typeof(string));
            dt.Columns.Add("VersionTypeID", typeof(int));
            dt.Columns.Add("Session", typeof(string));
            dt.Columns.Add("SchoolCount", typeof(int));
            DataSet ds = new DataSet("NewDataSet");
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// 补丁目录中该产品比 version 新的补丁包，按版本排列
        /// </summary>
        DataSet ServicePacks(string softName, decimal version, string versionTypeID, Uri requestUrl)
        {
            DataTable dt = new DataTable("ServicePack");
            dt.Columns.Add("SPackID", typeof(int));
            dt.Columns.Add("Version", typeof(decimal));
            dt.Columns.Add("Grade", typeof(int));
            dt.Columns.Add("DateAndTime", typeof(DateTime));
            dt.Columns.Add("Remark", typeof(string));
            dt.Columns.Add("Path", typeof(string));
            dt.Columns.Add("MostlyVersion", typeof(int));
            dt.Columns.Add("Session", typeof(string));
            dt.Columns.Add("VersionTypeID", typeof(int));
            dt.Columns.Add("SN", typeof(string));
            Regex name = new Regex("^" + Regex.Escape(softName) + @"_(\d+(?:\.\d+)?)\.(telbenia|rar)$", RegexOptions.IgnoreCase);
            string[] files = Directory.Exists(packDir) ? Directory.GetFiles(packDir) : new string[0];
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                Match m = name.Match(Path.GetFileName(file));
                if (!m.Success)
                {
                    continue;
                }
                decimal v = decimal.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                if (v <= version)
                {
                    continue;
                }
                DataRow dr = dt.NewRow();
                dr["SPackID"] = dt.Rows.Count + 1;
                dr["Version"] = v;
                dr["Grade"] = 1;
                dr["DateAndTime"] = File.GetLastWriteTime(file);
                dr["Remark"] = Path.GetFileName(file);
                dr["Path"] = string.Format("http://{0}/packs/{1}", requestUrl.Authority, Uri.EscapeDataString(Path.GetFileName(file)));
                dr["MostlyVersion"] = (int)Math.Truncate(v);
                // 未注册：不发授权变量与授权码，版本类型照客户端所报
                dr["Session"] = "";
                dr["VersionTypeID"] = int.Parse(versionTypeID == "" ? "0" : versionTypeID);
                dr["SN"] = "";
                dt.Rows.Add(dr);
            }
            dt.DefaultView.Sort = "Version";
            DataSet ds = new DataSet("NewDataSet");
            ds.Tables.Add(dt.DefaultView.ToTable());
            return ds;
        }

        /// <summary>
        /// 追加一行更新记录（时间与各参数，以制表符分隔）
        /// </summary>
        void InsertLog(XmlElement call)
        {
            StringBuilder sb = new StringBuilder(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            foreach (XmlNode n in call.ChildNodes)
            {
                if (n.NodeType == XmlNodeType.Element)
                {
                    sb.Append('\t').Append(n.LocalName).Append('=').Append(n.InnerText);
                }
            }
            lock (this)
            {
                Directory.CreateDirectory(packDir);
                File.AppendAllText(LogFile, sb.ToString() + Environment.NewLine, Encoding.UTF8);
            }
        }

        #endregion

        static void Write(HttpListenerContext ctx, int status, string contentType, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
    }
}
