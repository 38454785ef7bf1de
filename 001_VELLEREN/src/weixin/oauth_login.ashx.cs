/*
 * Starts WeChat OAuth login: it calls Quit on the current wxUserInfo, then redirects to the WeChat
 * authorize page with snsapi_userinfo scope. The URL-encoded redirect_uri returns to
 * oauth_response.aspx with this request's query string.
 */
using System.Web;

namespace VELLEREN.weixin
{
    public class oauth_login : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            swq.wxUserInfo uinfo = new swq.wxUserInfo();
            uinfo.Quit();
            string to= "weixin/oauth_response.aspx" + context.Request.Url.Query;
            string tourl =context.Server.UrlEncode( swq.URLAuthority + swq.SystemVirtualPath+to);
            string url = string.Format("https://open.weixin.qq.com/connect/oauth2/authorize?appid={0}&redirect_uri={1}&response_type=code&scope=snsapi_userinfo&state=STATE#wechat_redirect", swq.wx_appid, tourl);
            context.Response.Redirect(url);
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
