/*
 * Builds an Alipay payment link for an order taken from the query string and shows the order
 * number, amount, description and link. The notify and return URLs point at notify_url.aspx and
 * return_url.aspx under this site, which verify and record the payment afterwards.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Mobile.Payment
{
    public partial class Default : Student.autoStudentInfo
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            // URLAuthority is followed by the virtual path rooted at "/", so the notify and return
            // pages are addressed from the site root.
            string localPath = swq.URLAuthority + System.Web.VirtualPathUtility.Combine("/", swq.SystemVirtualPath);
            string partner = swq.AlipayPartner;
            string key = swq.AlipayKey;
            string seller_email = swq.AlipayAccount;
            string _input_charset = swq.AlipayCharset;
            string notify_url = localPath + "mobile/payment/notify_url.aspx";
            string return_url = localPath + "mobile/payment/return_url.aspx";
            string show_url = localPath;
            string sign_type = swq.AlipaySignType;
            //普通即时到帐皆为 0;超时即时到帐有特定参数，其中urlsign为1。

            string urlsign = "0";
            // The order number arrives as id and goes to Alipay unchanged.
            string out_trade_no = Request.QueryString["id"];

            //付款详细说明.一般用来作为付款原因页面显示的,非必填项
            string subject = "充值";
            //付款详细说明.一般用来作为付款详细页面显示的,非必填项
            string body = string.IsNullOrEmpty(Request.QueryString["body"]) ? "预收款" : Server.HtmlEncode(Request.QueryString["body"]);
            // price must parse as a decimal, or the page throws; "f2" fixes two decimals, e.g.
            // "12.5" becomes "12.50".
            string total_fee = decimal.Parse(Request.QueryString["price"]).ToString("f2");
            string payment_type = "bankPay";

            string defaultbank = "CMB";


            /************************************************************/
            //不要修改任何内容
            //超时即时到帐参数
            string pay_mode = "";
            string paytime = "";
            string receive_name = "";
            string receive_address = "";
            string receive_zip = "";
            string receive_phone = "";

            if (urlsign == "1")
            {
                paytime = AlipayClass.AlipayFunction.Query_timestamp(partner);
                pay_mode = "";
            }
            /************************************************************/
            //构造要请求的参数数组，无需改动
            AlipayClass.AlipayService aliapyData = new AlipayClass.AlipayService(partner, seller_email, return_url, notify_url, show_url, out_trade_no, subject, body, total_fee, payment_type, defaultbank, paytime, pay_mode, receive_name, receive_address, receive_zip, receive_phone, key, _input_charset, sign_type);
            //构造即时到帐接口
            string url = aliapyData.Create_url();
            // The label renders this anchor as raw markup, opening the payment URL in a new
            // window.
            string strRedirect = "<a href=" + url + " target='_blank'><img border='0' src='img/alipay.gif' /></a>";



            // Only the order number is encoded here, because body was encoded when read and
            // total_fee is a formatted number.
            labOut_trade_no.Text = Server.HtmlEncode(out_trade_no);
            labTotal_fee.Text = total_fee;
            labBody.Text = body;
            labButton.Text = strRedirect;
        }
    }
}
