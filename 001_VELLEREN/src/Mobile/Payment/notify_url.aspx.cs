/*
 * Receives Alipay's server-to-server payment notification as a form post. GetRequestPost turns the
 * posted fields into "name=value" entries, AlipayNotify checks them remotely through notify_id and
 * recomputes the signature, and each attempt is written to a log file. Only a verified
 * TRADE_FINISHED or TRADE_SUCCESS for an order whose PayState is 0 is recorded, followed by an
 * optional SMS and in-app message. Alipay reads the plain-text reply, "success" or "fail", to
 * decide whether the notification was accepted.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace VELLEREN.Mobile.Payment
{
    public partial class Notify_Url : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // An empty form means no notification, so the reply is 无通知参数 and nothing is checked.
            ArrayList arraylist = GetRequestPost();

            string partner = swq.AlipayPartner;
            string key = swq.AlipayKey;
            string _input_charset = swq.AlipayCharset;
            string sign_type = swq.AlipaySignType;
            string transport = swq.AlipayTransport;
            if (arraylist.Count > 0)//判断是否有带返回参数
            {
                AlipayClass.AlipayNotify aliapyNotify = new AlipayClass.AlipayNotify(arraylist, Request.Form["notify_id"], partner, key, _input_charset, sign_type, transport);
                // Verification needs both parts: the remote answer must be exactly "true", and the
                // posted sign must equal the one computed from the same fields.
                string verifyResult = aliapyNotify.ResponseTxt;//获取远程验证结果，是否是支付宝发过来是被改动
                string Sign = Request.Form["sign"];//获取支付宝签名结果
                string mySign = aliapyNotify.Mysign;//根据传入的参数，算出来签名结果
                try
                {
                    string nofity = "responseTxt=" + verifyResult + "\n notify_url_log:sign=" + Request.Form["sign"] + "&mysign=" + mySign + "\n notify回来的参数：" + AlipayClass.AlipayFunction.Create_linkstring(arraylist);
                    // Each notification gets its own log file under log/, named from the current
                    // time. Any failure to write is swallowed, so logging cannot stop the payment
                    // update.
                    AlipayClass.AlipayFunction.log_result(Server.MapPath("log/" + cDateTime.Now.ToString("yyyy-MM-dd_HH_mm_ss_SSSS")) + ".txt", nofity);
                }
                catch { }
                if (verifyResult == "true" && Sign == mySign)//验证成功
                {

                    string trade_no = Request.Form["trade_no"];       //支付宝交易号
                    string out_trade_no = Request.Form["out_trade_no"]; //获取订单号
                    string total_fee = Request.Form["total_fee"];    //获取总金额
                    string subject = Request.Form["subject"];         //商品名称、订单名称
                    string body = Request.Form["body"];               //商品描述、订单备注、描述
                    string buyer_email = Request.Form["buyer_email"]; //买家支付宝账号
                    string trade_status = Request.Form["trade_status"]; //交易状态     
                    // Any other verified status is still answered "success", so it is acknowledged
                    // without changing the order.
                    if (Request.Form["trade_status"] == "TRADE_FINISHED" || Request.Form["trade_status"] == "TRADE_SUCCESS")
                    {
                        // Only orders whose PayState is 0 are recorded, the same check
                        // return_url.aspx makes, since both the notification and the browser
                        // return can report one trade.
                        if(db.PaymentLog.PayState(out_trade_no) == 0){
                            db.PaymentLog.ReturnPaymentTran(out_trade_no, body, buyer_email, trade_no);

                            // SMS errors are swallowed: the payment is already recorded and the
                            // reply stays "success".
                            try
                            {
                                if (swq.SMSState && !string.IsNullOrEmpty(swq.PaymentSMS.Trim()))
                                {
                                    string con = string.Format("收款金额：{0} 原因：{1} 支付宝：{2}" + swq.smsSign, total_fee, body, buyer_email);
                                    // The SMS is queued for the school that the payment log
                                    // belongs to.
                                    int schoolid = db.PaymentLog.GetPaymentLogSchoolID(out_trade_no);
                                    db.Sending.InsertSendingTran(0, "", swq.PaymentSMS.Trim(), con, cDateTime.Now.ToString(), 1, 1, 1, 0, "", schoolid);

                                    if (swq.PaymentSMS.Trim().Length > 0)
                                    {
                                        // If the PaymentSMS number matches a user's phone, the
                                        // first matching user also gets an in-app system message
                                        // with the same text.
                                        DataTable dt = db.Users.GetUsersPhone(swq.PaymentSMS.Trim());
                                        if (dt.Rows.Count > 0)
                                        {
                                            db.LocalMsg.InsertAppSendingTran(
                                                (int)dt.Rows[0]["UserID"],
                                                dt.Rows[0]["TrueName"].ToString(),
                                                3,
                                                dt.Rows[0]["Phone"].ToString(),
                                                con,
                                                cDateTime.Now.ToString(), 1, 1, 1, 0, "系统消息", 0, 0, 0);
                                        }
                                    }
                                }
                            }
                            catch { }
                        }

                        // Clear drops anything already buffered, so the reply starts with the
                        // status word.
                        Response.Clear();
                        Response.Write("success");
                    }
                    else
                    {
                        Response.Clear();
                        Response.Write("success");
                    }
                }
                else//验证失败
                {
                    Response.Clear();
                    Response.Write("fail");
                }
            }
            else
            {
                Response.Write("无通知参数");
            }
        }

        /// <summary>
        /// 获取支付宝POST过来通知消息，并以“参数名=参数值”的形式组成数组
        /// </summary>
        /// <returns>request回来的信息组成的数组</returns>
        public ArrayList GetRequestPost()
        {
            // Copies every posted field, sign included, in Request.Form order: a post of
            // trade_no=1&sign=ab gives ["trade_no=1", "sign=ab"].
            int i = 0;
            ArrayList arrayPost = new ArrayList();
            System.Collections.Specialized.NameValueCollection coll;
            //Load Form variables into NameValueCollection variable.
            coll = Request.Form;

            // Get names of all forms into a string array.
            String[] requestItem = coll.AllKeys;

            for (i = 0; i < requestItem.Length; i++)
            {
                arrayPost.Add(requestItem[i] + "=" + Request.Form[requestItem[i]]);
            }
            return arrayPost;
        }
    }
}
