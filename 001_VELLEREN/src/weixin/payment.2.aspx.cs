/*
 * Prepares a WeChat JSAPI payment for the order described by the body, id and price query strings.
 * The three values are shown HTML-encoded in labels. BindJS then needs the visitor's openid
 * cookie. It builds a signed unified-order XML request, posts it, and takes prepay_id from the XML
 * reply. It signs a second parameter set for the client and injects a jsApiCall script that opens
 * the pay request with those parameters. This runs on every request, postbacks included.
 */
using System;
using System.Data;
using System.Linq;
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
    public partial class payment : VELLEREN.Mobile.Student.autoStudentInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string body = Request.QueryString["body"];
            string out_trade_no = Request.QueryString["id"];
            string total_fee = Request.QueryString["price"];


            // Encoding keeps raw query text from being rendered as markup in the labels.
            labOut_trade_no.Text = Server.HtmlEncode(out_trade_no);
            labTotal_fee.Text = Server.HtmlEncode(total_fee);
            labBody.Text = Server.HtmlEncode(body);

            BindJS();
        }

        /// <summary>
        /// Fills in the request-specific fields, then delegates to the full overload: a nonce from
        /// the MD5 of the current ticks, the notify.aspx callback under this site, the client's IP
        /// and trade type JSAPI.
        /// </summary>
        private string cpostData(string openid, string attach, string body, string mch_id, string out_trade_no, string total_fee)
        {
            string nonce_str = swq.Tools.Md5(System.DateTime.Now.Ticks.ToString());
            string notify_url = URLAuthority + SystemVirtualPath + "WeiXin/notify.aspx";

            return cpostData(wx_appid, openid, attach, body, mch_id, nonce_str, notify_url, out_trade_no, Request.UserHostAddress, total_fee, "JSAPI");


        }

        /// <summary>
        /// Writes each field as an XML element and signs the same values. The sign element is
        /// appended last because the signature covers every other field.
        /// </summary>
        private string cpostData(string appid, string openid, string attach, string body, string mch_id, string nonce_str, string notify_url, string out_trade_no, string spbill_create_ip, string total_fee, string trade_type)
        {
            StringBuilder xml = new StringBuilder();


            xml.AppendFormat("<xml>");
            xml.AppendFormat("<appid>{0}</appid>", appid);
            xml.AppendFormat("<attach>{0}</attach>", attach);
            xml.AppendFormat("<body>{0}</body>", body);
            xml.AppendFormat("<mch_id>{0}</mch_id>", mch_id);
            xml.AppendFormat("<nonce_str>{0}</nonce_str>", nonce_str);
            xml.AppendFormat("<notify_url>{0}</notify_url>", notify_url);
            xml.AppendFormat("<openid>{0}</openid>", openid);
            xml.AppendFormat("<out_trade_no>{0}</out_trade_no>", out_trade_no);
            xml.AppendFormat("<spbill_create_ip>{0}</spbill_create_ip>", spbill_create_ip);
            xml.AppendFormat("<total_fee>{0}</total_fee>", total_fee);
            xml.AppendFormat("<trade_type>JSAPI</trade_type>", trade_type);




            // The keys are listed in ASCII order, as the pay API's signing scheme requires;
            // reordering them would give a signature the server rejects.
            string src_str = string.Format("appid={0}&attach={1}&body={2}&mch_id={3}&nonce_str={4}&notify_url={5}&openid={6}&out_trade_no={7}&spbill_create_ip={8}&total_fee={9}&trade_type={10}",
                appid,
                attach,
                body,
                mch_id,
                nonce_str,
                notify_url,
                openid,
                out_trade_no,
                spbill_create_ip,
                total_fee,
                trade_type);

            // The API key is appended as a final "key" pair. The 32-character MD5 of the whole
            // string, uppercased, is the sign.
            string signstr = src_str + "&key=" + wx_apikey;
            string sign = swq.Tools.Md5_32(signstr).ToUpper();



            xml.AppendFormat("<sign>{0}</sign>", sign);
            xml.AppendFormat("</xml>");

            return xml.ToString();
        }

        /// <summary>
        /// Posts content, encoded with the named encoding, with a 10-second timeout. It returns the
        /// response decoded with the same encoding, but only for status 200 with a non-empty body.
        /// An empty url or any other reply gives an empty string.
        /// </summary>
        private string PostData(string url, string encoding, string content)
        {
            string result = "";
            try
            {
                // With an empty url nothing is sent and the initial empty result is returned.
                if (!string.IsNullOrEmpty(url))
                {
                    HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
                    req.Method = "POST";
                    req.ContentType = "application/x-www-form-urlencoded";

                    CookieContainer cookieContainer = new CookieContainer();
                    req.CookieContainer = cookieContainer;
                    req.UserAgent = "MT_weixin";
                    req.Timeout = 10000;




                    string strWrite = string.Format("{0}", content);

                    byte[] postData = Encoding.GetEncoding(encoding).GetBytes(strWrite);

                    req.ContentLength = postData.Length;
                    Stream writer = req.GetRequestStream();
                    writer.Write(postData, 0, postData.Length);
                    writer.Close();


                    HttpWebResponse myResponse = (HttpWebResponse)req.GetResponse();
                    if (myResponse.StatusCode == HttpStatusCode.OK)
                    {
                        StreamReader sr;
                        sr = new StreamReader(myResponse.GetResponseStream(), Encoding.GetEncoding(encoding));


                        string result1 = sr.ReadToEnd();
                        sr.Close();
                        myResponse.Close();

                        if (!string.IsNullOrEmpty(result1))
                        {

                            result = result1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // On an exception the caller gets the exception's message as the result.
                result = ex.Message;
            }



            return result;


        }

        /// <summary>
        /// Sends a GET with an optional user agent and a 60-second timeout. It returns the UTF-8
        /// body on status 200, an empty string for other statuses, and the exception message on
        /// failure.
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
                return ex.Message;
            }

            return result;
        }

        #region 获取access_token
        /// <summary>
        /// Returns the token cached under "caAccessToken", or requests one with the configured
        /// wx_appid and wx_secret, caches it and returns it. Any exception returns null and leaves
        /// the cache untouched.
        /// </summary>
        private static AccessToken GetCacheAccessToken(int expires, string appid, string secret)
        {
            string cacheKey = "caAccessToken";
            AccessToken accessToken = null;

            try
            {
                if ((HttpRuntime.Cache[cacheKey]) is AccessToken)
                {

                    return (AccessToken)HttpRuntime.Cache[cacheKey];
                }
                else
                {
                    string at_url = string.Format("https://api.weixin.qq.com/cgi-bin/token?grant_type=client_credential&appid={0}&secret={1}", wx_appid, wx_secret);
                    //获取access_token的返回结果
                    string jsons = GetData(at_url, "mt_weixin");

                    accessToken = GetAccessToken(jsons);

                    // A sliding 7200-second expiry: each read pushes the entry's removal two hours
                    // further out.
                    HttpRuntime.Cache.Insert(cacheKey, accessToken, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(0, 0, 7200));

                    return accessToken;
                }
            }
            catch
            {

                return accessToken;
            }
        }

        /// <summary>
        /// Deserializes the token endpoint's JSON into an AccessToken. Properties whose keys are
        /// absent stay null.
        /// </summary>
        public static AccessToken GetAccessToken(String content)
        {
            AccessToken accessToken1 = new AccessToken();
            Newtonsoft.Json.JsonSerializer serializer1 = new Newtonsoft.Json.JsonSerializer();
            StringWriter writer1 = new StringWriter();
            serializer1.Serialize(new Newtonsoft.Json.JsonTextWriter(writer1), accessToken1);
            StringReader reader1 = new StringReader(content);
            AccessToken accessToken2 = (AccessToken)serializer1.Deserialize
                (new Newtonsoft.Json.JsonTextReader(reader1), typeof(AccessToken));
            return accessToken2;
        }
        #endregion

        private void BindJS()
        {
            // Without the openid cookie nothing is ordered and only the login message is shown;
            // the pay script is never registered.
            if (Request.Cookies["openid_" + Partition] == null)
            {
                Message.Show("请在微信中登录。", MessageMode.Script, true);
            }
            else
            {
                //buid xml



                string openid = Request.Cookies["openid_" + Partition].Value;
                string attach = "预充值";
                string body = Request.QueryString["body"];
                string mch_id = wx_mch_id;
                string out_trade_no = Request.QueryString["id"];
                string total_fee = Request.QueryString["price"];
                // The price is in yuan and the API wants whole fen, so it is scaled by 100 and
                // truncated. For example, "12.34" becomes 1234 and "0.015" becomes 1. A
                // non-numeric price makes decimal.Parse throw.
                total_fee = ((int)(decimal.Parse(total_fee) * 100)).ToString();

                string xml = cpostData(openid, attach, body, mch_id, out_trade_no, total_fee);

                string url = "https://api.mch.weixin.qq.com/pay/unifiedorder";
                // The reply is parsed below as XML, so an error string from PostData would fail to
                // load.
                string jsonResult = PostData(url, "utf-8", xml);

                //C#中获取时间戳   
                System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)); // 当地时区
                System.DateTime dt = System.DateTime.Parse(System.DateTime.Now.ToString());
                TimeSpan toNow = dt.Subtract(startTime);

                string timeStamp = toNow.Ticks.ToString();
                // Ticks are 100-nanosecond units, so cutting seven digits leaves whole seconds.
                // For example, 15000000000000000 ticks becomes "1500000000".
                timeStamp = timeStamp.Substring(0, timeStamp.Length - 7);


                string nonceStr = swq.Tools.Md5(System.DateTime.Now.Ticks.ToString());

                System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                // A null resolver stops LoadXml from fetching any external DTD or entity the reply
                // might reference.
                xDoc.XmlResolver = null;
                xDoc.LoadXml(jsonResult);

                // InnerXml returns the raw markup, including any CDATA wrapper, so the wrapper's
                // delimiters are stripped next to leave the bare ID.
                string prepay_id = xDoc.SelectSingleNode("/xml/prepay_id").InnerXml;
                prepay_id = prepay_id.Replace("<![CDATA[", "");
                prepay_id = prepay_id.Replace("]]>", "");


                StringBuilder json = new StringBuilder();
                json.Append("{");

                json.AppendFormat("\"appId\": \"{0}\",", wx_appid);
                json.AppendFormat("\"timeStamp\": \"{0}\",", timeStamp);
                json.AppendFormat("\"nonceStr\": \"{0}\",", nonceStr);
                json.AppendFormat("\"package\": \"prepay_id={0}\",", prepay_id);
                json.AppendFormat("\"signType\": \"MD5\",");

                // The client-side signature also takes its keys in ASCII order. The package value
                // is "prepay_id=" plus the ID, matching the JSON above byte for byte.
                string src_str = string.Format("appId={0}&nonceStr={1}&package=prepay_id={2}&signType={3}&timeStamp={4}",
                    wx_appid,
                    nonceStr,
                    prepay_id,
                    "MD5", timeStamp);

                string signstr = src_str + "&key=" + wx_apikey;

                // paySign is the last JSON member, so it carries no trailing comma, and the object
                // is closed after it.
                json.AppendFormat("\"paySign\": \"{0}\"", swq.Tools.Md5_32(signstr).ToUpper());
                json.Append("}");



                string sJavascript = @"
            function jsApiCall()
           {
                WeixinJSBridge.invoke(
                    'getBrandWCPayRequest',
                    {Code},
                    function(res){
                    WeixinJSBridge.log(res.err_msg);
                    //alert(res.err_code+res.err_desc+res.err_msg);
                    //__mt_location(__mt_js_geturl);

                });
            }";

                // The signed JSON replaces the {Code} placeholder, so the script passes those
                // exact parameters to getBrandWCPayRequest. It is registered under the key
                // "__mt_js_pay".
                sJavascript = sJavascript.Replace("{Code}", json.ToString());
                JScript.AddJs("__mt_js_pay", sJavascript);


            }
        }

        /// <summary>
        /// Mirrors the token endpoint's JSON. The property names must match its keys for
        /// deserialization to fill them.
        /// </summary>
        public class AccessToken
        {
            public string access_token { get; set; }
            public string expires_in { get; set; }
        }
    }
}
