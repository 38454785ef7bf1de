/*
 * Starts a WeChat Pay JSAPI payment for a logged-in student. Page_Load shows the order id, price
 * and description from the query string. BindJS then places a unified order with WeChat, reads
 * back the prepay_id, and registers script that opens the WeChat payment sheet with a signed
 * parameter set. The cpostData overloads build the signed order XML and point notify_url at
 * notify.aspx, which later settles the same out_trade_no. The query id becomes out_trade_no and
 * the price is read as yuan.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using VELLEREN.Mobile.Student;

namespace VELLEREN.weixin
{
    public partial class payment : autoStudentInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // With WeChat Pay switched off in configuration, only the message is shown and no
            // order is placed.
            if (!swq.WXPay)
            {
                Message.Show("管理员未开启微信支付！", true, true);
            }
            else
            {
                string body = Request.QueryString["body"];
                string id = Request.QueryString["id"];
                string price = Request.QueryString["price"];
                this.labOut_trade_no.Text = Server.HtmlEncode(id);
                this.labTotal_fee.Text = Server.HtmlEncode(price);
                this.labBody.Text = Server.HtmlEncode(body);
                BindJS();
            }
        }

        /// <summary>
        /// Supplies the per-order values: a nonce from the MD5 of the current ticks, the notify URL
        /// under this site's root, and the client's address as spbill_create_ip.
        /// </summary>
        private string cpostData(string openid, string attach, string body, string mch_id, string out_trade_no, string total_fee)
        {
            string nonce_str = swq.Tools.Md5(DateTime.Now.Ticks.ToString());
            string notify_url = swq.URLAuthority + swq.SystemVirtualPath + "weixin/notify.aspx";
            return cpostData(swq.wx_appid, openid, attach, body, mch_id, nonce_str, notify_url, out_trade_no, Request.UserHostAddress, total_fee, "JSAPI");
        }
        /// <summary>
        /// Emits the order XML and signs it. The signing string lists the eleven fields in
        /// ascending key order, appid through trade_type, then appends "&amp;key=" and the API key.
        /// Its uppercase MD5 becomes the sign element, the same scheme CheckSign in notify.aspx
        /// applies to the reply. Values go into the XML and the signing string unchanged, so both
        /// carry identical text.
        /// </summary>
        private string cpostData(string appid, string openid, string attach, string body, string mch_id, string nonce_str, string notify_url, string out_trade_no, string spbill_create_ip, string total_fee, string trade_type)
        {
            System.Text.StringBuilder pd = new System.Text.StringBuilder();
            pd.AppendFormat("<xml>");
            pd.AppendFormat("<appid>{0}</appid>", appid);
            pd.AppendFormat("<attach>{0}</attach>", attach);
            pd.AppendFormat("<body>{0}</body>", body);
            pd.AppendFormat("<mch_id>{0}</mch_id>", mch_id);
            pd.AppendFormat("<nonce_str>{0}</nonce_str>", nonce_str);
            pd.AppendFormat("<notify_url>{0}</notify_url>", notify_url);
            pd.AppendFormat("<openid>{0}</openid>", openid);
            pd.AppendFormat("<out_trade_no>{0}</out_trade_no>", out_trade_no);
            pd.AppendFormat("<spbill_create_ip>{0}</spbill_create_ip>", spbill_create_ip);
            pd.AppendFormat("<total_fee>{0}</total_fee>", total_fee);
            pd.AppendFormat("<trade_type>JSAPI</trade_type>", trade_type);
            string str = string.Format("appid={0}&attach={1}&body={2}&mch_id={3}&nonce_str={4}&notify_url={5}&openid={6}&out_trade_no={7}&spbill_create_ip={8}&total_fee={9}&trade_type={10}", appid, attach, body, mch_id, nonce_str, notify_url, openid, out_trade_no, spbill_create_ip, total_fee, trade_type);
            string keystr = str + "&key=" + swq.wx_apikey;
            string sign = swq.Tools.Md5_32(keystr).ToUpper();
            pd.AppendFormat("<sign>{0}</sign>", sign);
            pd.AppendFormat("</xml>");

            return pd.ToString();
        }



        private void BindJS()
        {
            swq.wxUserInfo uinfo = new swq.wxUserInfo();
            if (uinfo == null) { Message.Show("学员登录环境存在异常。", MessageMode.Script, true); return; }
            else if (!uinfo.Login) { Message.Show("请在微信中登录。", MessageMode.Script, true); return; }
            string openid = uinfo.Openid;
            string attach = "预充值";
            string body = Request.QueryString["body"];
            string mch_id = swq.wx_mch_id;
            string out_trade_no = Request.QueryString["id"];
            string total_fee = Request.QueryString["price"];
            // The amount is converted to fen: "12.50" times 100 gives 1250. The int cast
            // truncates, so "12.345" becomes 1234. A missing or non-numeric price makes
            // decimal.Parse throw.
            total_fee = ((int)(decimal.Parse(total_fee) * (new decimal(100)))).ToString();
            string post_data = cpostData(openid, attach, body, mch_id, out_trade_no, total_fee);

            string postUrl = "https://api.mch.weixin.qq.com/pay/unifiedorder";
            string contentType = "utf-8";
            string json = JsonTools.PostData(postUrl, contentType, post_data);

            // An empty reply from the unifiedorder POST stops the page before XML parsing.
            if (string.IsNullOrEmpty(json))
            {
                Message.Show("获取POST数据失败。", MessageMode.Script, true); return;
            }
            // Builds a Unix timestamp in seconds by subtracting the local epoch's ticks from the
            // local time's ticks. Dropping the last seven digits divides by 10,000,000 ticks per
            // second, so 12345678901234567 ticks give "1234567890". Round-tripping DateTime.Now
            // through a string drops the fractional second.
            DateTime date1 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            DateTime date2 = DateTime.Parse(DateTime.Now.ToString());
            TimeSpan ts1 = new TimeSpan(date2.Ticks);
            TimeSpan ts2 = new TimeSpan(date1.Ticks);
            TimeSpan ts = ts1.Subtract(ts2).Duration();
            string timestamp = ts.Ticks.ToString();
            timestamp = timestamp.Substring(0, timestamp.Length - 7);
            string nonceStr = swq.Tools.Md5(DateTime.Now.Ticks.ToString());


            XmlDocument xd = new XmlDocument();
            xd.XmlResolver = null;
            xd.LoadXml(json);
            // A present err_code_des is shown and the full reply is logged; otherwise a FAIL
            // return_code shows return_msg. SelectSingleNode returns null for an absent element,
            // and reading InnerXml on it throws.
            XmlNode errNode = xd.SelectSingleNode("/xml/err_code_des");
            string err_code_des = errNode == null ? "" : errNode.InnerXml;
            if (!string.IsNullOrEmpty(err_code_des))
            {
                Message.Show(err_code_des, MessageMode.Script, true);
                swq.Web.SetLog(json);
                return;
            }
            string return_code = xd.SelectSingleNode("/xml/return_code").InnerXml;
            if (!string.IsNullOrEmpty(return_code))
            {
                if (return_code == "FAIL")
                {
                    string msg = xd.SelectSingleNode("/xml/return_msg").InnerXml;
                    Message.Show(msg, MessageMode.Script, true);
                    return;
                }
            }

            // InnerXml keeps CDATA markers, so they are stripped to leave the bare prepay_id.
            string prepay_id = xd.SelectSingleNode("/xml/prepay_id").InnerXml;
            prepay_id = prepay_id.Replace("<![CDATA[", "");
            prepay_id = prepay_id.Replace("]]>", "");

            // Builds the getBrandWCPayRequest argument object. paySign covers appId, nonceStr,
            // package, signType and timeStamp in ascending key order with the API key appended,
            // using a fresh nonce rather than the order's.
            System.Text.StringBuilder pd1 = new System.Text.StringBuilder();
            pd1.Append("{");
            pd1.AppendFormat("\"appId\": \"{0}\",", swq.wx_appid);
            pd1.AppendFormat("\"timeStamp\": \"{0}\",", timestamp);
            pd1.AppendFormat("\"nonceStr\": \"{0}\",", nonceStr);
            pd1.AppendFormat("\"package\": \"prepay_id={0}\",", prepay_id);
            pd1.AppendFormat("\"signType\": \"MD5\",");
            string str = string.Format("appId={0}&nonceStr={1}&package=prepay_id={2}&signType={3}&timeStamp={4}", swq.wx_appid, nonceStr, prepay_id, "MD5", timestamp);
            string keystr = str + "&key=" + swq.wx_apikey;
            pd1.AppendFormat("\"paySign\": \"{0}\"", swq.Tools.Md5_32(keystr).ToUpper());
            pd1.Append("}");
            string js = @"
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
            // The object text replaces the {Code} placeholder, and the script is registered under
            // __mt_js_pay. jsApiCall only logs the result; settlement comes from the server
            // notification.
            js = js.Replace("{Code}", pd1.ToString());
            swq.JScript.AddJs("__mt_js_pay", js);
        }


    }
}
