/*
 * Receives WeChat server callbacks for an account. A GET is verified by hashing the sorted token,
 * timestamp and nonce with SHA-1, and echoStr is sent back on a match. A POST carries an XML
 * event, which is logged and, for one event key, answered with a text message. A fromUserName
 * query value bypasses both and only records that user's last event time. wxTools gives the
 * seconds since a local-time 1970 used as the reply's CreateTime.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VELLEREN;
using System.Text;
using System.Xml;

namespace VELLEREN.WeiXin
{
    public class wxTools
    {
        /// <summary>
        /// Uses the same computation as the share timestamp in Voucher: ticks since a local-time
        /// 1970 with the last seven digits removed, which gives whole seconds. int.Parse requires
        /// the result to fit in an int.
        /// </summary>
        public static int TimeStamp()
        {
            var DateStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            var DateDiff = DateTime.Parse(DateTime.Now.ToString()).Subtract(DateStart);
            string timeStamp = DateDiff.Ticks.ToString();
            timeStamp = timeStamp.Substring(0, timeStamp.Length - 7);
            return int.Parse(timeStamp);
        }

    }

    public partial class valid : System.Web.UI.Page
    {
        /// <summary>
        /// The account's shared token, read when the page is created; CheckSignature mixes it into
        /// the hash.
        /// </summary>
        private string Token = swq.wx_token;

        protected void Page_Load(object sender, EventArgs e)
        {
            // A fromUserName query value takes precedence over every other path: the last event
            // time is updated and nothing is written back.
            if (!String.IsNullOrEmpty(Request.QueryString["fromUserName"]))
            {
                string fromUserName = Request.QueryString["fromUserName"];
                db.AppClient.accLastEventTime(fromUserName);
                return;
            }
            // A GET is a verification request. Response.Clear discards anything already buffered,
            // so the response holds only echoStr.
            if (Request.HttpMethod == "GET")
            {
                Response.Clear();
                Valid();
            }
            else
            {
                string postStr = string.Empty;
                //通过IO流将ResponseXML对象的XML传入到里面
                byte[] byteArray = Request.BinaryRead(Request.ContentLength);
                // Exactly Content-Length bytes are read and decoded as UTF-8; an empty body ends
                // the request with no reply.
                postStr = System.Text.Encoding.UTF8.GetString(byteArray);
                if (postStr.Length == 0)
                {
                    return;
                }
                var xdoc = new XmlDocument();
                // The resolver is null, so loading does not fetch external resources that the
                // document references.
                xdoc.XmlResolver = null;
                xdoc.LoadXml(postStr);
                // Only messages carrying EventKey are handled. FromUserName and ToUserName must
                // then be present, because InnerText on a missing node would throw.
                if (xdoc.SelectSingleNode("/xml/EventKey") != null)
                {
                    string EventKey = xdoc.SelectSingleNode("/xml/EventKey").InnerText;
                    string FromUserName = xdoc.SelectSingleNode("/xml/FromUserName").InnerText;
                    string ToUserName = xdoc.SelectSingleNode("/xml/ToUserName").InnerText;
                    swq.Web.SetLog(EventKey + "|" + FromUserName + "|" + ToUserName);
                    // For this key the reply swaps the two user names, so it goes from the account
                    // back to the sender. Every other key is logged but gets no reply.
                    if (EventKey == "V1001_GOOD")
                    {
                        StringBuilder strXml = new StringBuilder();
                        strXml.AppendLine("<xml>");
                        strXml.AppendFormat("<ToUserName><![CDATA[{0}]]></ToUserName>", FromUserName);
                        strXml.AppendFormat("<FromUserName><![CDATA[{0}]]></FromUserName>", ToUserName);
                        strXml.AppendFormat("<CreateTime>{0}</CreateTime>", wxTools.TimeStamp());
                        strXml.AppendLine("<MsgType><![CDATA[text]]></MsgType>");
                        strXml.AppendFormat("<Content><![CDATA[{0}]]></Content>", "请联系400-000-0000咨询。");
                        strXml.AppendLine("</xml>");
                        Response.Write(strXml.ToString());
                        db.AppClient.accLastEventTime(FromUserName);
                    }
                }
            }
        }

        #region 验证消息
        /// <summary>
        /// 验证签名
        /// </summary>
        private void Valid()
        {
            // echoStr is written, and the response ended, only when the signature matches and
            // echoStr is non-empty; otherwise the response is empty.
            string echoStr = Request.QueryString["echoStr"].ToString();
            if (CheckSignature())
            {
                if (!string.IsNullOrEmpty(echoStr))
                {
                    Response.Write(echoStr);
                    Response.End();
                }
            }
        }

        /// <summary>
        /// Sorts the token, timestamp and nonce, joins them without separators, hashes with SHA-1,
        /// and compares the lowercase hex with the signature parameter. For example, token "abc",
        /// timestamp "123" and nonce "456" sort to "123456abc" before hashing.
        /// </summary>
        private bool CheckSignature()
        {
            string signature = Request.QueryString["signature"].ToString();
            string timestamp = Request.QueryString["timestamp"].ToString();
            string nonce = Request.QueryString["nonce"].ToString();
            string[] ArrTmp = { Token, timestamp, nonce };
            Array.Sort(ArrTmp);     //字典排序 
            string tmpStr = string.Join("", ArrTmp);
            tmpStr = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(tmpStr, "SHA1");
            tmpStr = tmpStr.ToLower();
            if (tmpStr == signature)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion 验证消息


        /// <summary>
        /// Works like the GET helper in Voucher: the body on 200, an empty string on other success
        /// statuses, and the exception message on failure.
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

    }
}
