/*
 * Handles the browser's return from Alipay, where the result comes in the query string instead of
 * a form post. It verifies the same way as notify_url.aspx and shows the trade fields and the
 * verification result in labels. For a finished or successful trade whose PayState is 0 it records
 * the payment and may queue an SMS. Unlike the notification page it sends no in-app message and
 * writes no log file.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Mobile.Payment
{
    public partial class Return_Url : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //获取支付宝GET过来反馈信息

            ArrayList arraylist = GetRequestGet();
            string partner = swq.AlipayPartner;
            string key = swq.AlipayKey;
            string _input_charset = swq.AlipayCharset;
            string sign_type = swq.AlipaySignType;
            string transport = swq.AlipayTransport;
            if (arraylist.Count > 0)
            {
                // Here notify_id comes from the query string.
                AlipayClass.AlipayNotify aliapyNotify = new AlipayClass.AlipayNotify(arraylist, Request.QueryString["notify_id"], partner, key, _input_charset, sign_type, transport);
                string verifyResult = aliapyNotify.ResponseTxt;//获取远程验证结果，是否是支付宝发过来是被改动
                string Sign = Request.QueryString["sign"];//获取支付宝签名结果
                string mySign = aliapyNotify.Mysign;//根据传入的参数，算出来签名结果
                // This is the same two-part test as the notification: a remote answer of "true"
                // and a matching sign.
                if (verifyResult == "true" && Sign == mySign)
                {
                    //以下为业务代码,成功返回的时候要进行业务判断
                    string trade_no = Request.QueryString["trade_no"];       //支付宝交易号
                    string out_trade_no = Request.QueryString["out_trade_no"]; //获取订单号
                    string total_fee = Request.QueryString["total_fee"];    //获取总金额
                    string subject = Request.QueryString["subject"];         //商品名称、订单名称
                    string body = Request.QueryString["body"];               //商品描述、订单备注、描述
                    string buyer_email = Request.QueryString["buyer_email"]; //买家支付宝账号
                    string trade_status = Request.QueryString["trade_status"]; //交易状态

                    // The labels show the query values as received.
                    lbTrade_no.Text = trade_no;
                    lbOut_trade_no.Text = out_trade_no;
                    lbTotal_fee.Text = total_fee;
                    lbSubject.Text = subject;
                    lbBody.Text = body;
                    lbBuyer_email.Text = buyer_email;
                    lbTrade_status.Text = trade_status;
                    lbVerify.Text = "验证成功";
                    // Only these statuses update the order; any other verified status is echoed to
                    // the response.
                    if (Request.QueryString["trade_status"] == "TRADE_FINISHED" || Request.QueryString["trade_status"] == "TRADE_SUCCESS")
                    {
                        // Only orders whose PayState is 0 are recorded, matching the check in
                        // notify_url.aspx.
                        if(VELLEREN.db.PaymentLog.PayState(out_trade_no) == 0){
                            VELLEREN.db.PaymentLog.ReturnPaymentTran(out_trade_no, body, buyer_email, trade_no);
                            try
                            {
                                // PaymentSMS is used untrimmed here, and SMS errors are swallowed
                                // after the payment has been written.
                                if (swq.SMSState && !string.IsNullOrEmpty(swq.PaymentSMS))
                                {
                                    int schoolid = VELLEREN.db.PaymentLog.GetPaymentLogSchoolID(out_trade_no);
                                    VELLEREN.db.Sending.InsertSendingTran(0, "", swq.PaymentSMS, string.Format("收款金额：{0} 原因：{1} 支付宝：{2}" + swq.smsSign, total_fee, body, buyer_email), cDateTime.Now.ToString(), 1, 1, 1, 0, "", schoolid);
                                }
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        Response.Write("trade_status=" + Request.QueryString["trade_status"]);
                    }

                }
                else
                {
                    // A failed check only changes the label, and the order stays untouched.
                    lbVerify.Text = "验证失败";
                }
            }
            else
            {
                lbVerify.Text = "无返回参数";
            }
        }

        /// <summary>
        /// 获取支付宝GET过来通知消息，并以“参数名=参数值”的形式组成数组
        /// </summary>
        /// <returns>request回来的信息组成的数组</returns>
        public ArrayList GetRequestGet()
        {
            // Works like GetRequestPost on the query string: each key becomes "name=value" in
            // Request.QueryString order.
            int i = 0;
            ArrayList arrayGet = new ArrayList();

            System.Collections.Specialized.NameValueCollection coll;
            //Load Form variables into NameValueCollection variable.
            coll = Request.QueryString;

            // Get names of all forms into a string array.
            String[] requestItem = coll.AllKeys;

            for (i = 0; i < requestItem.Length; i++)
            {
                arrayGet.Add(requestItem[i] + "=" + Request.QueryString[requestItem[i]]);
            }

            return arrayGet;
        }
    }
}
