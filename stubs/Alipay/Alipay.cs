// 替身：支付宝即时到帐接口的客户端类（AlipayClass，厂商随接口给出的示例代码，不在 NuGet 上），以源码编入 001，只含
// Mobile/Payment 的 alipayapi、notify_url、return_url 调用的成员。支付网关在本机不可得：此替身作为支付服务总是答“未付”——
// 付款链接指向 127.0.0.1 上没有服务的网关地址，通知的远程验证（ResponseTxt）总是 "false"，所以任何通知都不会记为已付；
// 时间戳查询没有网关可问，返回空字符串。参数串与 MD5 签名在本地照接口的规则计算。
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AlipayClass
{
    /// <summary>
    /// 支付宝接口的公用函数（替身）
    /// </summary>
    public class AlipayFunction
    {
        /// <summary>
        /// 支付网关（替身：127.0.0.1 上没有服务，付款无法完成）
        /// </summary>
        public const string Gateway = "http://127.0.0.1/alipay/gateway.do?";

        /// <summary>
        /// 向网关查询防钓鱼时间戳；替身没有网关可问，返回空字符串
        /// </summary>
        public static string Query_timestamp(string partner)
        {
            return "";
        }

        /// <summary>
        /// 把 “名=值” 数组按名称排序后以 &amp; 连接
        /// </summary>
        public static string Create_linkstring(ArrayList para)
        {
            List<string> list = new List<string>();
            foreach (object o in para)
            {
                list.Add(o.ToString());
            }
            list.Sort(StringComparer.Ordinal);
            return string.Join("&", list.ToArray());
        }

        /// <summary>
        /// 去掉值为空的参数与 sign、sign_type
        /// </summary>
        public static ArrayList Para_filter(ArrayList para)
        {
            ArrayList result = new ArrayList();
            foreach (object o in para)
            {
                string s = o.ToString();
                int i = s.IndexOf('=');
                string name = i < 0 ? s : s.Substring(0, i);
                string value = i < 0 ? "" : s.Substring(i + 1);
                if (value == "" || name == "sign" || name == "sign_type")
                {
                    continue;
                }
                result.Add(s);
            }
            return result;
        }

        /// <summary>
        /// 签名：排序后的参数串加上安全校验码，按字符集取 MD5（小写十六进制）
        /// </summary>
        public static string Build_mysign(ArrayList para, string key, string sign_type, string _input_charset)
        {
            string text = Create_linkstring(Para_filter(para)) + key;
            byte[] data = Encoding.GetEncoding(string.IsNullOrEmpty(_input_charset) ? "utf-8" : _input_charset).GetBytes(text);
            StringBuilder sb = new StringBuilder();
            using (MD5 md5 = MD5.Create())
            {
                foreach (byte b in md5.ComputeHash(data))
                {
                    sb.Append(b.ToString("x2"));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 把日志文字写入文件
        /// </summary>
        public static void log_result(string sPath, string sWord)
        {
            File.WriteAllText(sPath, sWord, Encoding.UTF8);
        }
    }

    /// <summary>
    /// 即时到帐的付款请求（替身）
    /// </summary>
    public class AlipayService
    {
        private ArrayList para = new ArrayList();
        private string key;
        private string sign_type;
        private string _input_charset;

        public AlipayService(string partner, string seller_email, string return_url, string notify_url, string show_url, string out_trade_no,
            string subject, string body, string total_fee, string paymethod, string defaultbank, string encrypt_key, string exter_invoke_ip,
            string receive_name, string receive_address, string receive_zip, string receive_phone, string key, string input_charset, string sign_type)
        {
            this.key = key;
            this.sign_type = sign_type;
            this._input_charset = input_charset;
            para.Add("service=create_direct_pay_by_user");
            para.Add("partner=" + partner);
            para.Add("seller_email=" + seller_email);
            para.Add("return_url=" + return_url);
            para.Add("notify_url=" + notify_url);
            para.Add("show_url=" + show_url);
            para.Add("out_trade_no=" + out_trade_no);
            para.Add("subject=" + subject);
            para.Add("body=" + body);
            para.Add("total_fee=" + total_fee);
            para.Add("payment_type=1");
            para.Add("paymethod=" + paymethod);
            para.Add("defaultbank=" + defaultbank);
            para.Add("anti_phishing_key=" + encrypt_key);
            para.Add("exter_invoke_ip=" + exter_invoke_ip);
            para.Add("receive_name=" + receive_name);
            para.Add("receive_address=" + receive_address);
            para.Add("receive_zip=" + receive_zip);
            para.Add("receive_phone=" + receive_phone);
            para.Add("_input_charset=" + input_charset);
        }

        /// <summary>
        /// 付款链接：网关地址加上非空参数（值经 URL 编码）、签名与签名方式
        /// </summary>
        public string Create_url()
        {
            ArrayList filtered = AlipayFunction.Para_filter(para);
            string sign = AlipayFunction.Build_mysign(para, key, sign_type, _input_charset);
            Encoding enc = Encoding.GetEncoding(string.IsNullOrEmpty(_input_charset) ? "utf-8" : _input_charset);
            List<string> list = new List<string>();
            foreach (object o in filtered)
            {
                string s = o.ToString();
                int i = s.IndexOf('=');
                list.Add(s.Substring(0, i) + "=" + System.Web.HttpUtility.UrlEncode(s.Substring(i + 1), enc));
            }
            list.Sort(StringComparer.Ordinal);
            return AlipayFunction.Gateway + string.Join("&", list.ToArray()) + "&sign=" + sign + "&sign_type=" + sign_type;
        }
    }

    /// <summary>
    /// 付款通知（notify_url、return_url）的验证（替身）
    /// </summary>
    public class AlipayNotify
    {
        private string responseTxt;
        private string mysign;

        /// <param name="inputPara">通知的参数（“名=值”）</param>
        /// <param name="notify_id">通知编号</param>
        public AlipayNotify(ArrayList inputPara, string notify_id, string partner, string key, string input_charset, string sign_type, string transport)
        {
            // notify_id, partner and transport go unused here. The vendor's class sends notify_id
            // and partner to the gateway, over the transport named, to learn whether the
            // notification is genuine. Only the local signature is computed as it is there.
            mysign = AlipayFunction.Build_mysign(inputPara, key, sign_type, input_charset);
            // 网关在本机不可得，无法确认这笔通知来自网关：答 "false"（未付）
            responseTxt = "false";
        }

        /// <summary>
        /// 网关对通知编号的远程验证结果（"true" 为网关发出的通知）；替身总是 "false"
        /// </summary>
        public string ResponseTxt
        {
            get { return responseTxt; }
        }

        /// <summary>
        /// 按收到的参数算出的签名
        /// </summary>
        public string Mysign
        {
            get { return mysign; }
        }
    }
}
