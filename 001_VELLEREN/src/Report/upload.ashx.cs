/*
 * Accepts a POSTed body and keeps it as UTF-8 text in the ASP.NET cache under "lastupimg_" plus
 * the uid, where uploadlistening.ashx later collects it.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;

namespace VELLEREN.Report
{
public class upload : IHttpHandler,IRequiresSessionState
{
    #region
    /// <summary>
    /// 保存数据
    /// </summary>
    public void ProcessRequest(HttpContext context)
    {
        if (context.Request.HttpMethod == "POST")
        {
            try
            {
                // Reads the whole body at the declared ContentLength. Non-POST requests are
                // ignored.
                byte[] buffer = context.Request.BinaryRead(context.Request.ContentLength);
                string uid = context.Request.QueryString["uid"] ;
                if (!string.IsNullOrEmpty(context.Request.QueryString["uid"]))
                {

                    string buffertext = System.Text.Encoding.UTF8.GetString(buffer);
                    string key = "lastupimg_" + uid;
                    // A sliding expiry of 5 minutes applies, and a newer upload for the same uid
                    // replaces the older one.
                    context.Cache.Insert(key, buffertext, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(0, 5, 0));
                }
            }
            catch (Exception e)
            {
                // Failures are only logged, and no response body is written.
                swq.Web.SetLog(e);
            }

        }
    }
    #endregion
    // 返回值
    #region 返回值
    /// <summary>
    /// 是否可重用
    /// </summary>
    public bool IsReusable
    {
        get
        {
            return false;
        }
    }
    #endregion
}
}
