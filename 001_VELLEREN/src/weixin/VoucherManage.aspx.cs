/*
 * Lists the voucher groups in a repeater and lets a WeChat user claim one. The first group row
 * sets the page title, a remark and an icon. A repeater "Add" command rebuilds the user's identity
 * from per-Partition cookies into a CookieInfo. For members only, it then inserts a voucher
 * through a transaction whose return code selects the message or the redirect. A helper builds the
 * wx.config share script, signed with a jsapi ticket that GetCacheTicketInfo fetches through
 * GetData and keeps in the runtime cache.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net;
using System.Web.Caching;
using System.IO;



using static VELLEREN.swq;

namespace VELLEREN.WeiXin
{
    public partial class VoucherManage : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Binding only on the first request keeps the repeater's items, and their
                // commands, coming from view state on postbacks.
                Bind();
            }
        }

        /// <summary>
        /// Returns script text that configures the WeChat JS SDK for this page and registers share
        /// handlers for chats and the timeline, using the given title, description, link and image.
        /// The signature signs this exact page URL, ticket, nonce and timestamp, so all four must
        /// match what the client sees.
        /// </summary>
        private string cjs(string title, string desc, string link, string imgurl)
        {
            //C#中获取时间戳   
            System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)); // 当地时区
            // Formatting and reparsing the current time drops the sub-second part, so the tick
            // count below is a whole number of seconds.
            System.DateTime dt = System.DateTime.Parse(System.DateTime.Now.ToString());
            TimeSpan toNow = dt.Subtract(startTime);

            string timeStamp = toNow.Ticks.ToString();
            // Ticks are 100-nanosecond units, so dropping the last seven digits divides by
            // 10,000,000. For example, 15000000000000000 ticks becomes "1500000000" seconds.
            timeStamp = timeStamp.Substring(0, timeStamp.Length - 7);

            string nonceStr = swq.Tools.Md5(System.DateTime.Now.Ticks.ToString());

            string jsApiTicket = GetCacheTicketInfo().ticket;

            // The keys are in ASCII order, and anything after '#' is cut from the URL, because the
            // signature covers the URL without its fragment.
            string src_str = string.Format("jsapi_ticket={0}&noncestr={1}&timestamp={2}&url={3}",
                jsApiTicket,
                nonceStr,
                timeStamp,
                Request.Url.AbsoluteUri.Split('#')[0]);

            // The SHA1 hex digest is lowercased before it goes into the script.
            string signature = FormsAuthentication.HashPasswordForStoringInConfigFile(src_str, "SHA1").ToLower();



            StringBuilder json = new StringBuilder();
            json.Append("wx.config({");
            json.AppendFormat("debug:{0},", "false");
            json.AppendFormat("appId: '{0}',", wx_appid);
            json.AppendFormat("timestamp:{0},", timeStamp);
            json.AppendFormat("nonceStr: '{0}',", nonceStr);
            json.AppendFormat("signature: '{0}',", signature);
            json.AppendFormat("jsApiList: [{0}]",
                "'onMenuShareAppMessage','onMenuShareTimeline'"
                      );
            json.Append("});");//end config

            // The share handlers are registered inside wx.ready, so they run only after the config
            // above has been accepted.
            json.Append("wx.ready(function() {");

            json.Append("wx.onMenuShareAppMessage({");
            json.AppendFormat("title: '{0}',", title);
            json.AppendFormat("desc: '{0}',", desc);
            json.AppendFormat("link: '{0}',", link);
            json.AppendFormat("imgUrl: '{0}',", imgurl);
            json.AppendFormat("type: '{0}',", "link");
            json.AppendFormat("dataUrl: '{0}',", "");
            json.Append("trigger: function (res) {");
            json.Append("},");
            json.Append("success: function() {");
            json.Append("},");
            json.Append("cancel: function() {");
            json.Append("}");
            json.Append("});");

            json.Append("wx.onMenuShareTimeline({");
            json.AppendFormat("title: '{0}',", title);
            json.AppendFormat("link: '{0}',", link);
            json.AppendFormat("imgUrl: '{0}',", imgurl);
            json.Append("trigger: function (res) {");
            json.Append("},");
            json.Append("success: function() {");
            json.Append("},");
            json.Append("cancel: function() {");
            json.Append("}");
            json.Append("});");

            json.Append("wx.checkJsApi({");
            json.Append("jsApiList: ['onMenuShareTimeline'],");
            json.Append("success: function(res) {");
            json.Append("}");
            json.Append("});");
            json.Append("});");


            return json.ToString();
        }

        /// <summary>
        /// The first group row supplies the title, the remark kept in ViewState and the icon. The
        /// repeater shows every row. With no rows, the title and icon are left unchanged and the
        /// repeater renders nothing.
        /// </summary>
        private void Bind()
        {
            DataTable dtr = db.Voucher.GetVoucherGroup();
            if (dtr.Rows.Count > 0)
            {
                Title = dtr.Rows[0]["AdTitle"].ToString();
                ViewState["Remark"] = dtr.Rows[0]["Remark"].ToString();
                

                imgIco.ImageUrl = URLAuthority + SystemVirtualPath + "mobile/themes/hongbao.png";
            }

            repBlock.DataSource = dtr;
            repBlock.DataBind();
        }

        /// <summary>
        /// Holds one visitor's identity and profile as read from cookies. A missing cookie leaves
        /// the default of 0 or an empty string.
        /// </summary>
        public class CookieInfo
        {
            public int CID = 0;
            public string OpenID = "";
            public string UnionID = "";
            public string RecommendID = "";

            public string NickName = "";
            public int Sex = 0;
            public string HeadImgUrl = "";
            public string Province = "";
            public string City = "";
            public string Country = "";

            public int UserType = 0;//用户类型，0：普通用户，1：会员
        }


        /// <summary>
        /// Each value comes from a cookie whose name is a fixed prefix plus Partition, so each
        /// partition keeps a separate identity. String values are URL-decoded, and numeric values
        /// go through swq.Tools.GetInt.
        /// </summary>
        private CookieInfo cookieInfo()
        {
            HttpCookie cid_cookie = Request.Cookies["cid_" + Partition];
            HttpCookie openid_cookie = Request.Cookies["openid_" + Partition];
            HttpCookie unionid_cookie = Request.Cookies["unionid_" + Partition];
            HttpCookie recommend_cookie = Request.Cookies["recommend_" + Partition];

            HttpCookie nickname_cookie = Request.Cookies["nickname_" + Partition];
            HttpCookie sex_cookie = Request.Cookies["sex_" + Partition];
            HttpCookie headimgurl_cookie = Request.Cookies["headimgurl_" + Partition];
            HttpCookie province_cookie = Request.Cookies["province_" + Partition];
            HttpCookie city_cookie = Request.Cookies["city_" + Partition];
            HttpCookie country_cookie = Request.Cookies["country_" + Partition];
            HttpCookie usertype_cookie = Request.Cookies["usertype_" + Partition];


            int cid = 0;
            string openid = "";
            string unionid = "";
            string recommend = "";
            string nickname = "";
            int sex = 0;
            string headimgurl = "";
            string province = "";
            string city = "";
            string country = "";
            int usertype = 0;


            if (cid_cookie != null)
                cid = swq.Tools.GetInt(cid_cookie.Value);

            if (openid_cookie != null)
                openid = Server.UrlDecode(openid_cookie.Value);

            if (unionid_cookie != null)
            {
                unionid = Server.UrlDecode(unionid_cookie.Value);
            }

            if (recommend_cookie != null)
                recommend = Server.UrlDecode(recommend_cookie.Value);


            if (nickname_cookie != null)
                nickname = Server.UrlDecode(nickname_cookie.Value);

            if (sex_cookie != null)
                sex = swq.Tools.GetInt(sex_cookie.Value);

            if (headimgurl_cookie != null)
                headimgurl = Server.UrlDecode(headimgurl_cookie.Value);

            if (province_cookie != null)
                province = Server.UrlDecode(province_cookie.Value);

            if (city_cookie != null)
                city = Server.UrlDecode(city_cookie.Value);

            if (country_cookie != null)
                country = Server.UrlDecode(country_cookie.Value);

            if (usertype_cookie != null)
                usertype = swq.Tools.GetInt(usertype_cookie.Value);


            CookieInfo cookieinfo = new CookieInfo();
            cookieinfo.CID = cid;
            cookieinfo.OpenID = openid;
            cookieinfo.UnionID = unionid;
            cookieinfo.RecommendID = recommend;

            cookieinfo.NickName = nickname;
            cookieinfo.Sex = sex;
            cookieinfo.HeadImgUrl = headimgurl;
            cookieinfo.Province = province;
            cookieinfo.City = city;
            cookieinfo.Country = country;

            cookieinfo.UserType = usertype;


            return cookieinfo;
        }
        /// <summary>
        /// Handles the repeater's "Add" command, where CommandArgument carries the voucher group
        /// ID; int.Parse throws if it is not numeric.
        /// </summary>
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Add")
            {
                int VGID = int.Parse(e.CommandArgument.ToString());
                CookieInfo cookieinfo = cookieInfo();

                // The user counts as unknown only when all three identifiers are absent; any one
                // of them is enough to go on.
                if (cookieinfo.CID == 0 && string.IsNullOrEmpty(cookieinfo.OpenID) && string.IsNullOrEmpty(cookieinfo.UnionID))
                {
                    Message.Show("请通过微信登录。", true);
                }
                else
                {
                    // Only UserType 1 gets a voucher. Any other value ends the handler with no
                    // message.
                    if (cookieinfo.UserType == 1)//是会员
                    {
                        // The voucher code comes from the group, the identifiers and the current
                        // ticks, hashed and made non-negative. The ticks make two claims by the
                        // same user produce different inputs.
                        string c = VGID.ToString() + cookieinfo.CID.ToString() + cookieinfo.OpenID + cookieinfo.UnionID + cDateTime.Now.Ticks.ToString();
                        c = Math.Abs(swq.Tools.GetHashCode(c)).ToString();
                        //添加优惠券
                        DataTable dtr = db.Voucher.GetVoucherGroup(VGID);
                        // The group's Money comes from its first row, so the group ID must match
                        // an existing row. The insert's return code picks the outcome, and values
                        // not listed below show nothing.
                        switch (db.Voucher.InsertVoucherTran(VGID, cookieinfo.CID, cookieinfo.OpenID, cookieinfo.UnionID, cDateTime.Now.ToString(), swq.Tools.GetDecimal(dtr.Rows[0]["Money"]), c, 0, cookieinfo.RecommendID, cookieinfo.NickName, cookieinfo.Sex, cookieinfo.HeadImgUrl, cookieinfo.Province, cookieinfo.City, cookieinfo.Country))
                        {

                            // The messages for -1, -2 and -3 say, in turn, that only one red
                            // packet may be claimed, that none are left, and that the claim period
                            // has ended.
                            case -1:
                                Message.Show("只能领取一份红包。", true);
                                break;
                            case -2:
                                Message.Show("红包已领完。", true);
                                break;
                            case -3:
                                Message.Show("红包领取活动已过期。", true);
                                break;
                            case 1:

                                // The recommender is credited only after a successful insert, and
                                // only then is the user redirected.
                                db.Voucher.accRecommendTran(VGID, cookieinfo.RecommendID);
                                swq.Web.Goto();
                                break;

                        }

                    }

                }


            }
        }

        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
        }

        protected void repHongBao_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
        }

        protected void repHongBao_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {

        }



        #region 获取jsapi
        /// <summary>
        /// Mirrors the JSON returned by the ticket endpoint. The property names must match its keys
        /// for deserialization to fill them.
        /// </summary>
        [Serializable]
        public class ticketInfo
        {
            public string errcode { get; set; }
            public string errmsg { get; set; }
            public string ticket { get; set; }
            public string expires_in { get; set; }
        }

        /// <summary>
        /// Returns the jsapi ticket cached under "caTicket" when one is present. Otherwise it gets
        /// an access token from weixinAPI, requests a new ticket and caches it. Any exception
        /// returns null and caches nothing.
        /// </summary>
        private static ticketInfo GetCacheTicketInfo()
        {
            string cacheKey = "caTicket";
            ticketInfo ticket = null;

            try
            {
                if ((HttpRuntime.Cache[cacheKey]) is ticketInfo)
                {
                    return (ticketInfo)HttpRuntime.Cache[cacheKey];
                }
                else
                {
                    weixinAPI.AccessToken accessToken = weixinAPI.GetCacheAccessToken();

                    string jsapi_url = string.Format("https://api.weixin.qq.com/cgi-bin/ticket/getticket?access_token={0}&type=jsapi", accessToken.access_token);
                    string jsons = GetData(jsapi_url, "mt_weixin");

                    ticket = GetTicketInfo(jsons);

                    // With NoAbsoluteExpiration and a 7200-second TimeSpan, this is a sliding
                    // expiration: every read of the entry restarts the two-hour window.
                    HttpRuntime.Cache.Insert(cacheKey, ticket, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(0, 0, 7200));

                    return ticket;
                }
            }
            catch
            {

                return ticket;
            }

        }


        /// <summary>
        /// Deserializes the response JSON into a ticketInfo. Keys that are absent leave their
        /// properties null. The empty instance serialized first only writes to writer1, which
        /// nothing reads.
        /// </summary>
        public static ticketInfo GetTicketInfo(String content)
        {
            ticketInfo ticketinfo1 = new ticketInfo();
            Newtonsoft.Json.JsonSerializer serializer1 = new Newtonsoft.Json.JsonSerializer();
            StringWriter writer1 = new StringWriter();
            serializer1.Serialize(new Newtonsoft.Json.JsonTextWriter(writer1), ticketinfo1);
            StringReader reader1 = new StringReader(content);
            ticketInfo ticketinfo2 = (ticketInfo)serializer1.Deserialize
                (new Newtonsoft.Json.JsonTextReader(reader1), typeof(ticketInfo));
            return ticketinfo2;
        }

        /// <summary>
        /// Sends a GET with an optional user agent, a 60-second timeout and a fresh cookie
        /// container. It returns the body decoded as UTF-8 when the status is 200 and an empty
        /// string for other statuses.
        /// </summary>
        public static string GetData(string url, string agent)
        {
            string result = "";
            try
            {
                CookieContainer cookieContainer = new CookieContainer();
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                if (!string.IsNullOrEmpty(agent))
                    req.UserAgent = agent;

                req.Timeout = 60000;


                req.CookieContainer = cookieContainer;

                HttpWebResponse myResponse = (HttpWebResponse)req.GetResponse();


                if (myResponse.StatusCode == HttpStatusCode.OK)
                {
                    StreamReader sr = new StreamReader(myResponse.GetResponseStream(), Encoding.UTF8);
                    result = sr.ReadToEnd();
                    sr.Close();
                }
                myResponse.Close();

            }
            catch (Exception ex)
            {
                // On any exception the message text comes back in place of a body, so callers get
                // a string either way.
                return ex.Message;
            }

            return result;
        }
        #endregion

        /// <summary>
        ///     生成二维码
        /// </summary>
        /// <returns></returns>
        public static string getBarCode()
        {
            // Builds a 14-digit code: the current time as yyMMddHHmmss, followed by two random
            // digits whose first is never 0.
            string barCode;
            Random rd = new Random();
            string code = cDateTime.Now.ToString("yyyyMMddHHmmss");

            StringBuilder result = new StringBuilder();

            int randSize = 2;
            for (int i = 0; i < randSize; i++)
            {
                int n = rd.Next(10);
                // When the first digit drawn is 0, stepping i back makes the loop draw that
                // position again, so the suffix always falls between 10 and 99.
                if (n == 0 && i == 0)
                {
                    i--;
                    continue;
                }
                else
                    result.Append(n);
            }

            // Substring(2) drops the two century digits of the 14-character stamp, leaving 12
            // digits for the two random digits to follow.
            barCode = code.Substring(2) + result.ToString();

            return barCode;

        }
    }
}
