/*
 * Resolves the host of the url query value and writes that host, plus each IP address DNS returns
 * for it, into the response. A static helper downloads a page as UTF-8 text. LayerIndex, Layer,
 * GetLayer and accLayer turn the request's depth below the application path into a ../ prefix for
 * relative links.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.IO;
using System.Data.SqlClient;
using System.Text;
using VELLEREN;

namespace VELLEREN.Tools
{
	public class Detect : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(Request.QueryString["url"]))
			{
				var url = Request.QueryString["url"];
				// new Uri throws for relative or malformed values, so only absolute addresses
				// reach the DNS lookup.
				var uri = new Uri(url);
				Response.Write("host:" + uri.DnsSafeHost + "<br />");
				foreach(var ip in Dns.GetHostAddresses(uri.DnsSafeHost))
				{
					Response.Write("dns:" + ip + "<br />");
				}
				if (!string.IsNullOrEmpty(Request.QueryString["cmd"]))
				{
					if ((uri.DnsSafeHost.EndsWith(".portal.example") || uri.DnsSafeHost.EndsWith(".vendor.example")) && !uri.DnsSafeHost.EndsWith(".mirror.example"))
					{
					}
				}
			}
		}
		/// <summary>
		/// 抓取网名网页代码
		/// </summary>
		/// <param name="url"></param>
		/// <param name="agent"></param>
		/// <returns></returns>
		public static string GetMTMsg2(string url, string agent)
		{
			string strValue = "";
			try
			{
				CookieContainer cookies = new CookieContainer();
				HttpWebRequest r = (HttpWebRequest)WebRequest.Create(url);
				r.UserAgent = agent;
				r.Timeout = 60000;
				r.CookieContainer = cookies;
				// A failure in GetResponse returns error: plus the message instead of throwing.
				// That covers an error status and the 60-second timeout.
				HttpWebResponse re = (HttpWebResponse)r.GetResponse();
				if (re.StatusCode == HttpStatusCode.OK)
				{
					StreamReader reader = new StreamReader(re.GetResponseStream(), Encoding.UTF8);
					strValue = reader.ReadToEnd();
					reader.Close();
				}
				re.Close();
			}
			catch (Exception ex)
			{
				return "error:" + ex.Message;
			}
			return strValue;
		}
		#region 以下为新增的方法

		/// <summary>
		/// 获取当前引用网页级别
		/// </summary>
		public int LayerIndex
		{
			get
			{
				string appvir = swq.SystemVirtualPath;
				string file = Request.FilePath;
				// Example: if SystemVirtualPath is /app/ and the file path is
				// /app/Tools/Detect.aspx, the remainder Tools/Detect.aspx splits into 2 parts, so
				// the depth is 1.
				if (file.Length > appvir.Length)
					return file.Substring(appvir.Length, file.Length - appvir.Length).Split('/').Length - 1;
				else
					return 0;
			}
		}
		public string Layer
		{
			get
			{
				return GetLayer(LayerIndex);
			}
		}
		public static string GetLayer(int I)
		{
			string Value = null;
			// A negative depth matches neither branch and returns null. 0 returns an empty string,
			// and 2 returns ../../.
			if (I > 0)
			{
				for (int X = 0; X < I; X++)
				{
					Value += "../";
				}
			}
			else if (I == 0)
			{
				Value = "";
			}
			return Value;
		}
		public string accLayer(string path)
		{
			if (!string.IsNullOrEmpty(path))
			{
				var p = path.ToLower().Trim();
				if (!p.StartsWith("http://") && !p.StartsWith("https://") && !p.StartsWith("ftp://"))
					return Layer + path;
				else
					return path;
			}
			else
				return null;
		}
		#endregion
	}
}
