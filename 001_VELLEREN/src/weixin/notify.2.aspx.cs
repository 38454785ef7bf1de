/*
 * Receives WeChat Pay payment notifications. It reads the raw XML body and checks its signature
 * with the configured API key. When both return_code and result_code are SUCCESS and the order's
 * payment log is still in the requested state, it records the payment and writes the SUCCESS
 * acknowledgement XML. It may also queue a payment SMS. Every failed check returns early without
 * writing an acknowledgement.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace VELLEREN.WeiXin
{
    public partial class notify : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string sxml = "";
            // The whole body is read using the declared content length and decoded as UTF-8.
            byte[] byteArray = Request.BinaryRead(Request.ContentLength);
            sxml = System.Text.Encoding.UTF8.GetString(byteArray);

            if (sxml.Length == 0)
            {
                return;
            }

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external entities and DTD references in the posted XML are not
            // fetched.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(sxml);
            // The signature is checked before any field value is used.
            if (!CheckSign(xmlDoc))
            {
                return;
            }
            // If one of these elements is missing, SelectSingleNode gives null and reading
            // InnerText throws.
            string sresult = xmlDoc.SelectSingleNode("/xml/result_code").InnerText;
            string sret = xmlDoc.SelectSingleNode("/xml/return_code").InnerText;
            if (sret == "SUCCESS" && sresult == "SUCCESS")
            {
                string sorder_no = xmlDoc.SelectSingleNode("/xml/out_trade_no").InnerText;
                string strade_no = xmlDoc.SelectSingleNode("/xml/transaction_id").InnerText;
                string stotal_fee = xmlDoc.SelectSingleNode("/xml/total_fee").InnerText;//订单金额（单位：分）
                // 将金额由分转换为元，保留两位小数
                stotal_fee = ((decimal)int.Parse(stotal_fee) / 100).ToString("f2");
                
                // stotal_fee now holds yuan with two decimals; for example, 12345 fen becomes
                // "123.45". It is logged with both order numbers.
                swq.Web.SetLog(string.Format("out_trade_no:{0};trade_no:{1};total_fee:{2}", sorder_no, strade_no, stotal_fee));
                // The payment is recorded only while the log is still in the requested state. Once
                // that state has changed, a repeated notification for the same order records
                // nothing and writes no acknowledgement.
                if (VELLEREN.db.PaymentLog.PayState(sorder_no) == VELLEREN.db.PaymentLog.State.请求ALI支付)
                {
                    VELLEREN.db.PaymentLog.ReturnPaymentTran(sorder_no, "微信预充值", strade_no, strade_no);
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<xml>");
                    sb.AppendLine("<return_code><![CDATA[SUCCESS]]></return_code>");
                    sb.AppendLine("<return_msg><![CDATA[OK]]></return_msg>");
                    sb.AppendLine("</xml>");
                    // Clearing the buffer first makes the XML the only content of the reply.
                    Response.Clear();//清除缓冲区HTML元素
                    Response.Write(sb.ToString());//返回通知结果
                    // SMS errors are swallowed so they cannot affect the payment that is already
                    // recorded or the acknowledgement that is already written.
                    try
                    {
                        // An SMS is queued only when SMS sending is on and a payment recipient is
                        // configured; the school ID is taken from the payment log.
                        if (swq.SMSState && !string.IsNullOrEmpty(swq.PaymentSMS))
                        {
                            int sid = VELLEREN.db.PaymentLog.GetPaymentLogSchoolID(sorder_no);
                            VELLEREN.db.Sending.InsertSendingTran(0, "", swq.PaymentSMS, string.Format("收款金额：{0} 原因：{1}。" + swq.smsSign, stotal_fee, "微信预充值"), cDateTime.Now.ToString(),
                                1, 1, 1, 0, "", sid);
                        }
                    }
                    catch
                    { }
                }                
            }
        }

        /// <summary>
        /// Rebuilds the signed string from the non-empty child elements other than sign, sorted by
        /// name, written as name=value&amp; pairs and ended with key=&lt;API key&gt;. It hashes
        /// this with HMAC-SHA256 when sign_type says so and with MD5 otherwise, then compares the
        /// result as uppercase hex. Example: elements b=2 and a=1 with key K give
        /// "a=1&amp;b=2&amp;key=K".
        /// </summary>
        private static bool CheckSign(XmlDocument xmlDoc)
        {
            XmlNode root = xmlDoc.SelectSingleNode("/xml");
            string key = swq.wx_apikey;
            // A missing xml root or an empty configured key fails the check, and the notification
            // is ignored.
            if (root == null || string.IsNullOrEmpty(key))
            {
                return false;
            }
            // Ordinal comparison sorts by character code, so uppercase names come before lowercase
            // ones.
            SortedDictionary<string, string> values = new SortedDictionary<string, string>(StringComparer.Ordinal);
            string sign = null;
            string signType = null;
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (node.Name == "sign")
                {
                    sign = node.InnerText;
                    continue;
                }
                // sign_type is remembered here and, with no continue, is also included in the
                // signed string.
                if (node.Name == "sign_type")
                {
                    signType = node.InnerText;
                }
                if (!string.IsNullOrEmpty(node.InnerText))
                {
                    // Empty values are left out of the string, and a repeated element name keeps
                    // only its last value.
                    values[node.Name] = node.InnerText;
                }
            }
            if (string.IsNullOrEmpty(sign))
            {
                return false;
            }
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in values)
            {
                sb.Append(kv.Key).Append('=').Append(kv.Value).Append('&');
            }
            sb.Append("key=").Append(key);
            byte[] data = Encoding.UTF8.GetBytes(sb.ToString());
            byte[] hash;
            if (string.Equals(signType, "HMAC-SHA256", StringComparison.OrdinalIgnoreCase))
            {
                // The API key serves as the HMAC key and is also appended to the string itself.
                using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
                {
                    hash = hmac.ComputeHash(data);
                }
            }
            else
            {
                using (MD5 md5 = MD5.Create())
                {
                    hash = md5.ComputeHash(data);
                }
            }
            StringBuilder hex = new StringBuilder();
            foreach (byte b in hash)
            {
                hex.Append(b.ToString("X2"));
            }
            string expected = hex.ToString();
            // The given sign is trimmed and uppercased, so the case of its hex digits does not
            // matter.
            string given = sign.Trim().ToUpperInvariant();
            // Lengths must match (32 hex digits for MD5, 64 for SHA-256) before the characters are
            // compared.
            if (given.Length != expected.Length)
            {
                return false;
            }
            // Every character pair is XORed into diff, so the loop always runs the full length,
            // whatever position the first mismatch is at.
            int diff = 0;
            for (int i = 0; i < expected.Length; i++)
            {
                diff |= expected[i] ^ given[i];
            }
            return diff == 0;
        }
    }
}
