/*
 * Diagnostics page that lists system settings, the client IP and the state of three timers.
 * Several values go into HTML comments, so they appear only in the page source. On the first load,
 * Page_Load calls swq.Web.Clock and then Bind. The button can run Chl.Initialization before
 * rebinding. GetHost and GetData are standalone helpers that the page's own events do not call.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using System.Net;
using static VELLEREN.swq;

namespace VELLEREN.Tools
{
/// <summary>
/// 环境信息
/// </summary>
public class EnvironInfo : System.Web.UI.Page
{
	protected HtmlForm form1;
	protected Label labInfo;
	protected Button btnPost;

	#region 页面加载事件 Page_Load
	protected void Page_Load(object sender, EventArgs e)
	{

        if (!IsPostBack)
		{
            // Runs only on the first load, not on postbacks.
            swq.Web.Clock();
            
            Bind();
		}
	}
	#endregion

	#region 绑定数据 Bind
	private void Bind()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.AppendLine("系统名称：" + swq.SystemName + "<br />");
		sb.AppendLine("虚拟路径：" + swq.SystemVirtualPath + "<br />");
		sb.AppendLine("主机名称：" + swq.Host + "<br />");
		sb.AppendLine("主机名称2：" + swq.URLAuthority + "<br />");
		sb.AppendLine("客户端IP：" + Request.UserHostAddress + "<br />");
		sb.AppendLine("MAC：" + Chl.MacAddress + "<br />");
        sb.AppendLine("机器码：" + Chl.MacCode + "<br />");
        // Each timer is shown as True or False according to whether its Timer field is non-null.
        // The counts come straight from static members.
        sb.AppendLine("提醒钟：" + (EventClock.Timer != null).ToString() + "<br />");
        sb.AppendLine("提醒钟计数：" + EventClock.count + "<br />");
        sb.AppendLine("提醒钟错误数：" + EventClock.errorcount + "<br />");

        sb.AppendLine("微信钟：" + (WXSend.Timer != null).ToString() + "<br />");
        sb.AppendLine("微信钟计数：" + WXSend.Count + "<br />");
        sb.AppendLine("微信钟开始：" + WXSend.StartTime + "<br />");

        sb.AppendLine("短信钟：" + (SMSSend.Timer != null).ToString() + "<br />");
        sb.AppendLine("短信钟计数：" + SMSSend.Count + "<br />");
        sb.AppendLine("短信钟开始：" + SMSSend.StartTime + "<br />");

		sb.AppendLine("微信公众号："+swq.wx+"<br />");
        // These values are written inside HTML comments, so the rendered page does not show them.
        sb.AppendLine("<!--" + swq.VersionType + "-->");
		sb.AppendLine("<!--" + swq.SN + "-->");
        sb.AppendLine("<!--" + swq.Tools.GetDllCode() + "-->");
        sb.AppendLine("<!--" + swq.SchoolCount + "-->");
        sb.AppendLine("<!--" + swq.RegType + "-->");
        sb.AppendLine("<!--" + swq.VersionDate + "-->");
		labInfo.Text = sb.ToString();
	}
	#endregion

    /// <summary>
    /// 得到包括域名和端口等的URL的主机域名
    /// </summary>
    /// <returns></returns>
    public string GetHost()
    {
        // Starts from the request URL's authority, but the Host header wins when present. A
        // trailing slash and any port are removed, so "host:8080" yields "host".
        string host = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority);
        if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["Host"]))
        {
            host = HttpContext.Current.Request.Headers["Host"];
        }
        if (host.EndsWith("/"))
        {
            host = host.Substring(0, host.Length - 1);
        }
        return host.Split(new char[]{':'})[0];
    }

	protected void btnPost_Click(object sender, EventArgs e)
	{
		// Chl.Initialization runs only when RegType is 1 and swq.Host differs from Chl.MacAddress.
		// Bind always reruns so the page shows current values.
		if (swq.RegType == 1)
		{
            if (swq.Host != Chl.MacAddress)
            {
                Chl.Initialization();
            }
		}

		Bind();
	}


    /// <summary>
    /// Issues a GET with a 60-second timeout and appends agent to the UserAgent. On status OK, it
    /// copies the response cookies into cookie under a fixed URI and reads the body as UTF-8.
    /// Otherwise it returns the status description. Exceptions return "error:" plus the message
    /// without UBB encoding, while the other results pass through UBBEncode.
    /// </summary>
    public static string GetData(string url, string agent, CookieContainer reqcookie, ref CookieContainer cookie)
    {
        string state = "";
        try
        {
            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
            if (!string.IsNullOrEmpty(agent)) httpRequest.UserAgent += agent;
            httpRequest.Timeout = 60 * 1000;
            httpRequest.CookieContainer = reqcookie;
            HttpWebResponse getResponse = (HttpWebResponse)httpRequest.GetResponse();
            if (getResponse.StatusCode == HttpStatusCode.OK)
            {
                cookie.Add(new Uri("http://service.example"), getResponse.Cookies);
                StreamReader myreader = new StreamReader(getResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                state = myreader.ReadToEnd();
                myreader.Close();
            }else{
                state = getResponse.StatusDescription;
            }
            getResponse.Close();
        }
        catch (Exception ex)
        {
            return "error:" + ex.Message;
        }
        return swq.Tools.UBBEncode(state);
    }
}
}
