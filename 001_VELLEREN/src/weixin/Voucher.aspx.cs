/*
 * Serves a mobile page in the WeChat browser where a user of type 1 can see the voucher groups
 * they have not claimed yet, claim one, and share the page. Identity comes only from cookies whose
 * names end with the partition suffix, read by cookieInfo. Visitors without those cookies are
 * redirected to autoLogin.aspx when their user agent is WeChat's. Bind runs first and leaves the
 * page title and share description in place. Page_Load then builds a wx.config script, signed with
 * a jsapi ticket that GetCacheTicketInfo keeps in HttpRuntime.Cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VELLEREN;
using System.Text;
using System.IO;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace VELLEREN.WeiXin
{
    public partial class Voucher : m.staticUserInfo
    {
        /// <summary>
        /// Bind runs only on the first request, but the share script is rebuilt on every request,
        /// postbacks included. Each response therefore gets a fresh timestamp, nonce and signature
        /// for its own URL. The description comes from ViewState, where Bind left it; it stays null
        /// if Bind found no voucher row.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                Bind();
            }
            string jsConfig = cjs(this.Title, (string)this.ViewState["Remark"], Request.Url.AbsoluteUri, swq.URLAuthority + swq.SystemVirtualPath + "mobile/themes/hongbao.png");
            swq.JScript.AddJs("wx", jsConfig);
        }

        /// <summary>
        /// Returns JavaScript that configures the JS-SDK with a signature. Once the SDK is ready,
        /// the script registers the same title, link and icon for sharing to a chat and to the
        /// timeline; only chat sharing uses the description.
        /// </summary>
        private string cjs(string title, string desc, string link, string imgurl)
        {
            // Gives seconds since 1970 in local time. Ticks are 100-nanosecond units, so dropping
            // the last seven digits divides by 10,000,000 and truncates: 125,000,000 ticks becomes
            // "12". The round trip through ToString and Parse drops fractions of a second first.
            var DateStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            var DateDiff = DateTime.Parse(DateTime.Now.ToString()).Subtract(DateStart);
            string timeStamp = DateDiff.Ticks.ToString();
            timeStamp = timeStamp.Substring(0, timeStamp.Length - 7);

            string nonceStr = swq.Tools.Md5(DateTime.Now.Ticks.ToString());

            // A failed ticket lookup returns null, so an empty ticketInfo stands in. Its null
            // ticket concatenates as an empty jsapi_ticket value instead of throwing.
            string ticket = (GetCacheTicketInfo() ?? new ticketInfo()).ticket;

            // The keys are listed in ascending order, and the URL has any fragment removed. The
            // timestamp and nonce signed here are the same values written into wx.config below;
            // the signature is only valid with them.
            string str = "jsapi_ticket=" + ticket + "&noncestr=" + nonceStr + "&timestamp=" + timeStamp + "&url=" + Request.Url.AbsoluteUri.Split(new char[] { '#' })[0];
            // The SHA-1 digest comes back as uppercase hex and is lowered before it is embedded.
            string signature = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str, "SHA1").ToLower();

            StringBuilder sBuilder = new StringBuilder();
            sBuilder.Append("wx.config({");
            sBuilder.AppendFormat("debug:{0},", "false");
            sBuilder.AppendFormat("appId: '{0}',", swq.wx_appid);
            sBuilder.AppendFormat("timestamp:{0},", timeStamp);
            sBuilder.AppendFormat("nonceStr: '{0}',", nonceStr);
            sBuilder.AppendFormat("signature: '{0}',", signature);
            // Only the two share APIs are requested, matching the two handlers registered in
            // wx.ready.
            sBuilder.AppendFormat("jsApiList: [{0}]", "'onMenuShareAppMessage','onMenuShareTimeline'");
            sBuilder.Append("});");


            // The share handlers are registered inside wx.ready, so they run only after the
            // configuration above is processed.
            sBuilder.Append("wx.ready(function() {");
            sBuilder.Append("wx.onMenuShareAppMessage({");
            // Every value goes through JavaScriptStringEncode because it sits inside a
            // single-quoted JavaScript literal. Without it, a title containing a quote would end
            // the literal early.
            sBuilder.AppendFormat("title: '{0}',", HttpUtility.JavaScriptStringEncode(title));
            sBuilder.AppendFormat("desc: '{0}',", HttpUtility.JavaScriptStringEncode(desc));
            sBuilder.AppendFormat("link: '{0}',", HttpUtility.JavaScriptStringEncode(link));
            sBuilder.AppendFormat("imgUrl: '{0}',", HttpUtility.JavaScriptStringEncode(imgurl));
            sBuilder.AppendFormat("type: '{0}',", "link");
            // The trigger, success and cancel callbacks are empty, so sharing has no effect on the
            // page.
            sBuilder.AppendFormat("dataUrl: '{0}',", "");
            sBuilder.Append("trigger: function (res) {");
            sBuilder.Append("},");
            sBuilder.Append("success: function() {");
            sBuilder.Append("},");
            sBuilder.Append("cancel: function() {");
            sBuilder.Append("}");
            sBuilder.Append("});");

            sBuilder.Append("wx.onMenuShareTimeline({");
            sBuilder.AppendFormat("title: '{0}',", HttpUtility.JavaScriptStringEncode(title));
            sBuilder.AppendFormat("link: '{0}',", HttpUtility.JavaScriptStringEncode(link));
            sBuilder.AppendFormat("imgUrl: '{0}',", HttpUtility.JavaScriptStringEncode(imgurl));
            sBuilder.Append("trigger: function (res) {");
            sBuilder.Append("},");
            sBuilder.Append("success: function() {");
            sBuilder.Append("},");
            sBuilder.Append("cancel: function() {");
            sBuilder.Append("}");
            sBuilder.Append("});");


            sBuilder.Append("wx.checkJsApi({");
            sBuilder.Append("jsApiList: ['onMenuShareTimeline'],");
            sBuilder.Append("success: function(res) {");
            sBuilder.Append("}");
            sBuilder.Append("});");



            // Closes the wx.ready function; both share registrations and checkJsApi sit inside it.
            sBuilder.Append("});");

            return sBuilder.ToString();
        }

        private void Bind()
        {
            // Cookies are read once, before the recommender cookie is written below, so this
            // request still sees the old recommender.
            CookieInfo ck = cookieInfo();
            // A recommender from the query string is stored only if none is held yet and it is not
            // the visitor's own UnionID. It lasts a year and is URL-encoded, which cookieInfo
            // undoes.
            if (!String.IsNullOrEmpty(Request.QueryString["recommend"]))
            {
                if (String.IsNullOrEmpty(ck.RecommendID))
                {
                    if (ck.UnionID != Request.QueryString["recommend"])
                    {
                        Response.Cookies["recommend_" + swq.Partition].Value = Server.UrlEncode(Request.QueryString["recommend"]);
                        Response.Cookies["recommend_" + swq.Partition].Expires = cDateTime.Now.AddYears(1);
                    }
                }
                else
                {
                    // A stored recommender equal to the visitor's own UnionID gets an expiry a
                    // year in the past, so the browser drops it. This check runs only when a
                    // recommend value is in the query string.
                    if (ck.UnionID == ck.RecommendID)
                    {
                        Response.Cookies["recommend_" + swq.Partition].Expires = cDateTime.Now.AddYears(-1);
                    }
                }
            }
            // With no CID, OpenID or UnionID the visitor is unknown. Only user agents containing
            // micromessenger are redirected; Response.Redirect ends the response there. Other
            // visitors fall through with UserType 0 and see nothing bound.
            if (ck.CID == 0 && String.IsNullOrEmpty(ck.OpenID) && String.IsNullOrEmpty(ck.UnionID))
            {
                if (Request.UserAgent.ToLower().Contains("micromessenger"))
                {
                    Response.Redirect("autoLogin.aspx?action=voucher");
                }
            }
            // Only user type 1 gets voucher data; for other types the repeaters stay unbound and
            // no share text is set.
            if (ck.UserType == 1)
            {
                // Groups the user already holds are removed from the full group list. Rows.Find
                // needs the group table to have a primary key on the group ID. For example, with
                // groups 1, 2 and 3 and a held voucher from group 2, rows 1 and 3 remain.
                DataTable dtBlock = db.Voucher.GetVoucherGroup();
                var dtN = db.Voucher.GetVoucher(ck.CID, ck.OpenID, ck.UnionID);
                if (dtN != null)
                {
                    foreach (DataRow dr in dtN.Rows)
                    {
                        int vgid = (int)dr["VoucherGroupID"];
                        var drid = dtBlock.Rows.Find(vgid);
                        if (drid != null)
                        {
                            dtBlock.Rows.Remove(drid);
                        }

                    }
                    dtBlock.AcceptChanges();
                }
                // While an unclaimed group remains, the first one supplies the title and share
                // description and divHB is hidden. Once every group is claimed, the user's first
                // voucher supplies them and divMyHB is shown. If neither table has rows, both stay
                // unset.
                if (dtBlock.Rows.Count > 0)
                {
                    this.Title = dtBlock.Rows[0]["AdTitle"].ToString();
                    this.ViewState["Remark"] = dtBlock.Rows[0]["Remark"].ToString();
                    imgIco.ImageUrl = swq.URLAuthority + swq.SystemVirtualPath + "mobile/themes/hongbao.png";
                    divHB.Visible = false;
                }
                else
                {
                    if (dtN != null && dtN.Rows.Count > 0)
                    {
                        this.Title = dtN.Rows[0]["AdTitle"].ToString();
                        this.ViewState["Remark"] = dtN.Rows[0]["Remark"].ToString();
                        imgIco.ImageUrl = swq.URLAuthority + swq.SystemVirtualPath + "mobile/themes/hongbao.png";
                        divMyHB.Visible = true;
                    }
                }
                repBlock.DataSource = dtBlock;
                repBlock.DataBind();

                // dtN may be null here, which binds nothing.
                repHongBao.DataSource = dtN;
                repHongBao.DataBind();
            }

        }

        /// <summary>
        /// Builds a CookieInfo from cookies named with the partition suffix, so each partition
        /// keeps its own identity. A missing cookie leaves the default of 0 or an empty string.
        /// String values are URL-decoded because writers store them encoded, as Bind does for the
        /// recommender.
        /// </summary>
        private CookieInfo cookieInfo()
        {
            var cCID = Request.Cookies["cid_" + swq.Partition];
            var cOpenID = Request.Cookies["openid_" + swq.Partition];
            var cUnionID = Request.Cookies["unionid_" + swq.Partition];

            var cRecommendID = Request.Cookies["recommend_" + swq.Partition];
            var cNickName = Request.Cookies["nickname_" + swq.Partition];
            var cSex = Request.Cookies["sex_" + swq.Partition];
            var cHeadImgUrl = Request.Cookies["headimgurl_" + swq.Partition];
            var cProvince = Request.Cookies["province_" + swq.Partition];
            var cCity = Request.Cookies["city_" + swq.Partition];
            var cCountry = Request.Cookies["country_" + swq.Partition];
            var cUserType = Request.Cookies["usertype_" + swq.Partition];
            int n_cid = 0;
            string n_OpenID = "", n_UnionID = "", n_RecommendID = "";
            string n_NickName = "";
            int n_Sex = 0;
            string n_HeadImgUrl = "", n_Province = "", n_City = "", n_Country = "";
            int n_UserType = 0;
            if (cCID != null) n_cid = swq.Tools.GetInt(cCID.Value);
            if (cOpenID != null)
            {
                n_OpenID = Server.UrlDecode(cOpenID.Value);
            }

            if (cUnionID != null)
            {
                n_UnionID = Server.UrlDecode(cUnionID.Value);
            }
            if (cRecommendID != null) n_RecommendID = Server.UrlDecode(cRecommendID.Value);
            if (cNickName != null)
            {
                n_NickName = Server.UrlDecode(cNickName.Value);
            }
            if (cSex != null) n_Sex = swq.Tools.GetInt(cSex.Value);
            if (cHeadImgUrl != null)
            {
                n_HeadImgUrl = Server.UrlDecode(cHeadImgUrl.Value);
            }
            if (cProvince != null)
            {
                n_Province = Server.UrlDecode(cProvince.Value);
            }
            if (cCity != null)
            {
                n_City = Server.UrlDecode(cCity.Value);
            }
            if (cCountry != null)
            {
                n_Country = Server.UrlDecode(cCountry.Value);
            }
            if (cUserType != null) n_UserType = swq.Tools.GetInt(cUserType.Value);
            CookieInfo nn = new CookieInfo()
            {
                CID = n_cid,
                OpenID = n_OpenID,
                UnionID = n_UnionID,
                RecommendID = n_RecommendID,
                NickName = n_NickName,
                Sex = n_Sex,
                HeadImgUrl = n_HeadImgUrl,
                Province = n_Province,
                City = n_City,
                Country = n_Country,
                UserType = n_UserType
            };
            return nn;
        }

        /// <summary>
        /// Holds the cookie values. Every field starts at 0 or an empty string, so callers can test
        /// them without null checks.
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
            /// <summary>
            /// Compared with 1 in Bind and repBlock_ItemCommand to decide whether vouchers are
            /// shown and can be claimed.
            /// </summary>
            public int UserType = 0;
        }

        /// <summary>
        /// Handles the Add command from a group row. The command argument must be the numeric group
        /// ID, because int.Parse throws otherwise.
        /// </summary>
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Add")
            {
                int VoucherGroupID = int.Parse(e.CommandArgument.ToString());
                var ck = cookieInfo();
                // Uses the same unknown-visitor test as Bind, but shows a message asking for a
                // WeChat login instead of redirecting.
                if (ck.CID == 0 && String.IsNullOrEmpty(ck.OpenID) && String.IsNullOrEmpty(ck.UnionID))
                {
                    Message.Show("请通过微信登录。", true);
                    return;
                }
                if (ck.UserType == 1)
                {
                    // The voucher number is derived from the group, the identity and the current
                    // ticks. It is reduced through swq.Tools.GetHashCode and made non-negative,
                    // giving a decimal digit string.
                    string strNO = VoucherGroupID.ToString() + ck.CID.ToString() + ck.OpenID + ck.UnionID + cDateTime.Now.Ticks.ToString();
                    strNO = Math.Abs(swq.Tools.GetHashCode(strNO)).ToString();
                    // Money is read from the first row, so the group ID must exist; an empty table
                    // would throw here.
                    var dtV = db.Voucher.GetVoucherGroup(VoucherGroupID);

                    // The return code picks the outcome. -1, -2 and -3 show a message that only
                    // one may be claimed, that none are left, or that the campaign has ended. 1
                    // calls accRecommendTran with the group and recommender, then redirects
                    // through swq.Web.Goto. Any other code shows nothing.
                    switch (db.Voucher.InsertVoucherTran(VoucherGroupID, ck.CID, ck.OpenID, ck.UnionID, cDateTime.Now.ToString(), swq.Tools.GetDecimal(dtV.Rows[0]["Money"]), strNO, 0, ck.RecommendID, ck.NickName, ck.Sex, ck.HeadImgUrl, ck.Province, ck.City, ck.Country))
                    {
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
                            db.Voucher.accRecommendTran(VoucherGroupID, ck.RecommendID);
                            swq.Web.Goto();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Rows need no per-item setup; this handler and the two below do nothing.
        /// </summary>
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
        }

        protected void repHongBao_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
        }

        protected void repHongBao_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
        }


        /// <summary>
        /// Shape of the ticket reply. Newtonsoft fills the properties by matching JSON names, and
        /// only ticket is read in this file.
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
        /// Returns the jsapi ticket stored under "caTicket". On a miss, it fetches a ticket using
        /// the cached access token, then stores it with a 7200-second sliding expiration, so the
        /// entry lasts until two hours pass without a read. On any exception it returns at, which
        /// is null unless parsing had already succeeded.
        /// </summary>
        private static ticketInfo GetCacheTicketInfo()
        {
            string ck = "caTicket";
            ticketInfo at = null;
            try
            {
                // The type test treats both a missing entry and an entry of another type as a
                // miss.
                if (HttpRuntime.Cache[ck] is ticketInfo)
                {
                    return (ticketInfo)HttpRuntime.Cache[ck];
                }
                else
                {
                    weixinAPI.AccessToken ats = weixinAPI.GetCacheAccessToken();
                    string url = string.Format("https://api.weixin.qq.com/cgi-bin/ticket/getticket?access_token={0}&type=jsapi", ats.access_token);
                    string content = weixinAPI.GetData(url, "mt_weixin");
                    at = GetTicketInfo(content);
                    System.Web.HttpRuntime.Cache.Insert(ck, at, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(0, 0, 7200));
                    return at;
                }
            }
            catch
            {
                return at;
            }
        }

        /// <summary>
        /// Deserializes the reply JSON into ticketInfo. Properties absent from the JSON stay null,
        /// and malformed JSON throws, which GetCacheTicketInfo catches.
        /// </summary>
        public static ticketInfo GetTicketInfo(string content)
        {
            ticketInfo animal = new ticketInfo();
            JsonSerializer jser = new JsonSerializer();

            StringWriter sw = new StringWriter();

            jser.Serialize(new JsonTextWriter(sw), animal);

            StringReader sr = new StringReader(content);

            ticketInfo info = (ticketInfo)jser.Deserialize(new JsonTextReader(sr), typeof(ticketInfo));
            return info;
        }

        /// <summary>
        /// Sends a GET with an optional user agent, a 60-second timeout and an empty cookie jar,
        /// and returns the body decoded as UTF-8. A success status other than 200 returns an empty
        /// string. Any exception, including the WebException that error statuses raise, returns the
        /// exception message in place of a body.
        /// </summary>
        public static string GetData(string url, string agent)
        {
            string returnValue = string.Empty;
            try
            {
                System.Net.CookieContainer cookies = new System.Net.CookieContainer();
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                if (!string.IsNullOrEmpty(agent)) request.UserAgent = agent;
                request.Timeout = 60000;
                request.CookieContainer = cookies;
                System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                    returnValue = sr.ReadToEnd();
                    sr.Close();
                }
                response.Close();
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return returnValue;
        }

        /// <summary>
        /// Builds a 14-digit code. It takes the 14-digit yyyyMMddHHmmss stamp, drops its first two
        /// digits to leave 12, and appends two random digits.
        /// </summary>
        public static string getBarCode()
        {
            string result = "";

            Random random = new Random();
            string strDateCode = cDateTime.Now.ToString("yyyyMMddHHmmss");
            StringBuilder sbNumber = new StringBuilder();
            int numCode = 2;
            for (int i = 0; i < numCode; i++)
            {
                int number = random.Next(10);
                // A zero drawn as the first digit is redrawn by stepping i back, so the random
                // part ranges from 10 to 99.
                if (number == 0 && i == 0)
                {
                    i--;
                }
                else
                    sbNumber.Append(number);
            }
            result = strDateCode.Substring(2) + sbNumber.ToString();
            return result;

        }
    }

}
