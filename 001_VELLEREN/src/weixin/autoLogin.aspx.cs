/*
 * Redirects the visitor to the WeChat OAuth authorize page with snsapi_userinfo scope, naming
 * oauth_response.aspx under the site root as the return address.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace VELLEREN.WeiXin
{
    public partial class autoLogin : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string loginUrl = "WeiXin/oauth_response.aspx";
            if (!String.IsNullOrEmpty(Request.QueryString["action"]))
            {
                // The action value rides along in the callback URL, and that whole URL is encoded
                // once below.
                loginUrl = loginUrl + "?action=" + Request.QueryString["action"];
            }
            string url = string.Format("https://open.weixin.qq.com/connect/oauth2/authorize?appid={0}&redirect_uri={1}&response_type=code&scope=snsapi_userinfo&state=STATE#wechat_redirect", swq.wx_appid, Server.UrlEncode(swq.URLAuthority + swq.SystemVirtualPath + loginUrl));
            Response.Redirect(url);
        }
    }
}
