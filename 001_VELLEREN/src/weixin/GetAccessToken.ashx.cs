/*
 * Answers a plain-text request with the cached access token, serialized by weixinAPI.GetJson, but
 * only when the query value v equals swq.AccessTokenKey; a missing, empty or different v gets an
 * empty response.
 */
using System.Web;
using static VELLEREN.swq;
using Newtonsoft.Json;
using static VELLEREN.weixinAPI;
namespace VELLEREN.weixin
{
    public class GetAccessToken : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            if (!string.IsNullOrEmpty(context.Request.QueryString["v"]))
            {
                if (context.Request.QueryString["v"] == swq.AccessTokenKey)
                {
                    weixinAPI.AccessToken atk = weixinAPI.GetCacheAccessToken();
                context.Response.Write(weixinAPI.GetJson(atk));
                }
            }
        }

        /// <summary>
        /// False makes ASP.NET create a new handler instance for each request instead of sharing
        /// one.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
