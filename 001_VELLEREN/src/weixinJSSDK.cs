/*
 * Emits the WeChat JS-SDK wx.config call into the current Web Forms page. RegConfig gets a
 * jsapi_ticket through GetTicket, which returns the cached ticket or fetches one with the cached
 * access token and caches it for weixinAPI.expires seconds. RegConfig then builds a timestamp, a
 * nonce and the page URL, signs them with Signature, and registers one startup script in which the
 * config carries the same values that were signed.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using Newtonsoft.Json;

namespace VELLEREN
{
    /// <summary>
    /// 微信 JS-SDK：在当前页面注册 wx.config（签名为 jsapi_ticket、noncestr、timestamp、url 的 SHA1）
    /// </summary>
    public static class weixinJSSDK
    {
        #region 注册配置 RegConfig()
        /// <summary>
        /// 在当前页面注册 wx.config 脚本；取不到 jsapi_ticket（未设置 wx_TicketUrl 或微信服务器失败）时不注册
        /// </summary>
        public static void RegConfig()
        {
            // Handler is not a Page for handlers such as .ashx, so the cast yields null and
            // nothing is registered; the ticket is fetched before this check.
            Page page = HttpContext.Current.Handler as Page;
            string ticket = GetTicket();
            if (page == null || string.IsNullOrEmpty(ticket)) return;
            // Whole seconds since the Unix epoch in UTC, for example 90 seconds after the epoch
            // gives "90"; the same string is used in the config and in the signed text.
            string timeStamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
            string nonceStr = swq.Tools.Md5(DateTime.Now.Ticks.ToString());
            // The fragment is dropped before signing, so "…?id=5#top" is signed as "…?id=5".
            string url = page.Request.Url.AbsoluteUri.Split('#')[0];
            StringBuilder b = new StringBuilder();
            b.Append("wx.config({debug:false,");
            b.AppendFormat("appId:'{0}',timestamp:{1},nonceStr:'{2}',signature:'{3}',", swq.wx_appid, timeStamp, nonceStr, Signature(ticket, nonceStr, timeStamp, url));
            b.Append("jsApiList:['checkJsApi','onMenuShareTimeline','onMenuShareAppMessage','hideMenuItems','showMenuItems','chooseImage','previewImage','uploadImage','downloadImage','startRecord','stopRecord','playVoice','uploadVoice','downloadVoice','getLocation']});");
            // The fixed key "wxconfig" makes a second call on the same page register nothing new;
            // true wraps the text in script tags.
            page.ClientScript.RegisterStartupScript(typeof(weixinJSSDK), "wxconfig", b.ToString(), true);
        }
        #endregion

        #region 签名 Signature(...)
        /// <summary>
        /// wx.config 的签名：jsapi_ticket={0}&amp;noncestr={1}&amp;timestamp={2}&amp;url={3} 的 SHA1（小写十六进制）
        /// </summary>
        public static string Signature(string ticket, string nonceStr, string timeStamp, string url)
        {
            // The field order and lower-case names are fixed, so any change here changes the
            // signature.
            string s = string.Format("jsapi_ticket={0}&noncestr={1}&timestamp={2}&url={3}", ticket, nonceStr, timeStamp, url);
            using (System.Security.Cryptography.SHA1 sha1 = System.Security.Cryptography.SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(s));
                // BitConverter gives "AB-CD-…", so removing dashes and lower-casing gives 40
                // lower-case hex characters.
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }
        #endregion

        #region 获取 jsapi_ticket
        /// <summary>
        /// 缓存中（caTicketInfo，随 weixinAPI.ClearCacheAccessToken 清除）的 jsapi_ticket；没有时向 wx_TicketUrl 取一次
        /// </summary>
        static string GetTicket()
        {
            if (HttpRuntime.Cache["caTicketInfo"] is string) return (string)HttpRuntime.Cache["caTicketInfo"];
            // Without a ticket URL GetTicket returns null, and RegConfig then skips registration.
            if (string.IsNullOrEmpty(swq.wx_TicketUrl)) return null;
            weixinAPI.AccessToken token = weixinAPI.GetCacheAccessToken();
            if (token == null || string.IsNullOrEmpty(token.access_token)) return null;
            string content = weixinAPI.GetData(swq.wx_TicketUrl + "?access_token=" + token.access_token + "&type=jsapi", "mt_weixin");
            try
            {
                Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.Linq.JObject.Parse(content);
                string ticket = (string)jo["ticket"];
                if (string.IsNullOrEmpty(ticket))
                {
                    swq.Web.SetLog("获取ticket失败：" + content);
                    return null;
                }
                // Only a non-empty ticket is cached, with an absolute expiry weixinAPI.expires
                // seconds from now.
                HttpRuntime.Cache.Insert("caTicketInfo", ticket, null, DateTime.Now.AddSeconds(weixinAPI.expires), System.Web.Caching.Cache.NoSlidingExpiration);
                return ticket;
            }
            catch (JsonException)
            {
                swq.Web.SetLog("获取ticket失败：" + content);
                return null;
            }
        }
        #endregion
    }
}
