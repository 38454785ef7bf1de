/*
 * Receives WeChat Pay's asynchronous payment notification as a raw XML body and verifies its MD5
 * signature with CheckSign. When return_code and result_code are both SUCCESS, it settles the
 * matching payment record. Settlement runs only while PaymentLog.PayState reports 0 for the
 * out_trade_no. It records the transaction with ReturnPaymentTran, writes the SUCCESS
 * acknowledgement, and enrolls the student in each unserved class item of the bill. It can also
 * queue an SMS and an in-app message to the configured payment phone. Empty, unsigned or
 * non-success bodies return before any settlement or acknowledgement.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using static VELLEREN.db;
using VELLEREN.weixin;
namespace VELLEREN.weixin
{
    public class notify : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string sPostData = "";
            // The whole body is read as bytes and decoded as UTF-8. An empty body returns before
            // LoadXml, which throws on an empty string.
            byte[] arrRequestData = Request.BinaryRead(Request.ContentLength);
            sPostData = System.Text.Encoding.UTF8.GetString(arrRequestData);
            if (sPostData.Length == 0)
            {
                return;
            }
            XmlDocument xd = new XmlDocument();
            // A null XmlResolver stops the parser from resolving external entities or DTD
            // references in the posted XML.
            xd.XmlResolver = null;
            xd.LoadXml(sPostData);
            // A signature mismatch returns before any field is read, so nothing below acts on a
            // body not signed with the configured API key.
            if (!CheckSign(xd))
            {
                return;
            }
            string reuslt_code = xd.SelectSingleNode("/xml/result_code").InnerText;
            string return_code = xd.SelectSingleNode("/xml/return_code").InnerText;
            if (return_code == "SUCCESS" && reuslt_code == "SUCCESS")
            {
                string out_trade_no = xd.SelectSingleNode("/xml/out_trade_no").InnerText;
                string transaction_id = xd.SelectSingleNode("/xml/transaction_id").InnerText;
                string total_fee = xd.SelectSingleNode("/xml/total_fee").InnerText;
                // total_fee arrives as an integer count of fen; dividing by 100 gives yuan with
                // two decimals, so "1250" becomes "12.50" for the log and SMS text. int.Parse
                // throws on a non-numeric value.
                total_fee = (((decimal)int.Parse(total_fee)) / (new decimal(100))).ToString("f2");
                swq.Web.SetLog(string.Format("out_trade_no:{0};trade_no:{1};total_fee:{2}", out_trade_no, transaction_id, total_fee));
                // A PayState of 0 gates all later work, so a repeated notification for an order no
                // longer at 0 is skipped entirely.
                if (PaymentLog.PayState(out_trade_no) == 0)
                {
                    // The WeChat transaction_id is passed as both trade-number arguments.
                    PaymentLog.ReturnPaymentTran(out_trade_no, "微信支付", transaction_id, transaction_id);
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("<xml>");
                    sb.AppendLine("<return_code><![CDATA[SUCCESS]]></return_code>");
                    sb.AppendLine("<return_msg><![CDATA[OK]]></return_msg>");
                    sb.AppendLine("</xml>");
                    // Clearing first discards buffered output, so the response body is only the
                    // XML acknowledgement.
                    Response.Clear();
                    Response.Write(sb.ToString());


                    // The payment log is read again after ReturnPaymentTran, and enrollment
                    // proceeds only when it now shows PayState 1.
                    System.Data.DataTable dt = PaymentLog.GetPaymentLog(out_trade_no);
                    if (dt.Rows.Count > 0)
                    {
                        int paystate = (int)dt.Rows[0]["PayState"];
                        string BillID = dt.Rows[0]["BillID"].ToString();
                        //付款成功
                        if (paystate == 1)
                        {
                            // Selects this bill's items with ProductType 1 and ServiceState 0,
                            // joined to Bill for the school, user and student ids; KeyID of each
                            // row is used as the class id.
                            System.Data.DataTable dv = pi.db.getDT("select BillItem.*,Bill.PostSchoolID,Bill.UserID,Bill.StudentID from BillItem,Bill where BillItem.BillID = Bill.BillID and BillItem.ProductType = 1 and BillItem.ServiceState = 0 and BillItem.BillID=@BillID", false, false,
                                                                    pi.db.Param("@BillID", System.Data.OleDb.OleDbType.BigInt, BillID));
                            foreach (System.Data.DataRow row in dv.Rows)
                            {
                                // Each item has its own try block, so a failure on one class is
                                // logged with its class, item and payment numbers and the loop
                                // moves on.
                                try
                                {
                            int BillItemID = (int)row["BillItemID"];
                            int classid = (int)row["KeyID"];
                            int schoolid = (int)row["PostSchoolID"];
                            int userid = (int)row["UserID"];
                            int sid = (int)row["StudentID"];
                            // Items with a class id of 0 or less are skipped. AddClass runs in
                            // both branches; ClearLockClass runs only when StuClass has no row yet
                            // for this student and class.
                            if (classid > 0)
                            {
                                        bool a = pi.db.isExist("select count(*) from StuClass where StudentID=" + sid + " and ClassID=" + classid + "");
                                        if (!a)
                                        {
                                            VELLEREN.Kernel.StuBuyManager.AddClass(BillItemID, classid, schoolid, userid);
                                            VELLEREN.Kernel.StuBuyManager.ClearLockClass(classid, sid);
                            }
                            else
                            {
                                            VELLEREN.Kernel.StuBuyManager.AddClass(BillItemID, classid, schoolid, userid);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    swq.Web.SetLog(string.Format("微信收款后，给学员选班时出错。班号{0}，明细号{1}，支付号{2}。详细出错信息：" + ex.ToString(), row["KeyID"], row["BillItemID"], out_trade_no));
                                }
                            }
                        }
                    }
                    // The empty catch keeps SMS or message failures from affecting the payment
                    // record and acknowledgement already written above.
                    try
                    {
                        // Runs only when SMS is on and a payment phone is configured. One SMS is
                        // queued for that number, and if a user owns the number, that user also
                        // gets an in-app system message with the same content.
                        if (swq.SMSState && !string.IsNullOrEmpty(swq.PaymentSMS.Trim()))
                        {
                            int schoolid = db.PaymentLog.GetPaymentLogSchoolID(out_trade_no);
                            string Content = string.Format("收款金额：{0} 原因：{1}。" + swq.smsSign, total_fee, "微信预充值");
                            db.Sending.InsertSendingTran(0, "", swq.PaymentSMS.Trim(), Content, cDateTime.Now.ToString(), (int)SendFrom.Admin, 1, 1, 0, "", schoolid);
                            if (swq.PaymentSMS.Trim().Length > 0)
                            {
                                System.Data.DataTable du = VELLEREN.db.Users.GetUsersPhone(swq.PaymentSMS.Trim());
                                if (du.Rows.Count > 0)
                                {
                                    db.LocalMsg.InsertAppSendingTran((int)du.Rows[0]["UserID"], du.Rows[0]["TrueName"].ToString(), (int)SendFrom.Eng, du.Rows[0]["Phone"].ToString(), Content, cDateTime.Now.ToString(), (int)SendFrom.Admin, 1, 1, 0, "系统消息", (int)SendType.Default, 0, 0);
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Rebuilds the signature from every non-empty child element except sign, in ordinal key
        /// order, as "k1=v1&amp;k2=v2&amp;...&amp;key=" plus the API key. It takes the uppercase
        /// 32-character MD5 and compares it with the trimmed, uppercased posted sign. For example,
        /// fields b=2 and a=1 are signed as "a=1&amp;b=2&amp;key=..." whatever their order in the
        /// XML. A missing root or an empty sign returns false.
        /// </summary>
        private static bool CheckSign(XmlDocument xd)
        {
            XmlNode root = xd.SelectSingleNode("/xml");
            XmlNode signNode = xd.SelectSingleNode("/xml/sign");
            if (root == null || signNode == null || string.IsNullOrEmpty(signNode.InnerText))
            {
                return false;
            }
            // Ordinal comparison sorts keys by character code, the same ascending order
            // payment.aspx uses when it signs the order.
            SortedDictionary<string, string> fields = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (XmlNode n in root.ChildNodes)
            {
                if (n.NodeType != XmlNodeType.Element || n.Name == "sign" || string.IsNullOrEmpty(n.InnerText))
                {
                    continue;
                }
                fields[n.Name] = n.InnerText;
            }
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in fields)
            {
                sb.AppendFormat("{0}={1}&", kv.Key, kv.Value);
            }
            sb.Append("key=" + swq.wx_apikey);
            string sign = swq.Tools.Md5_32(sb.ToString()).ToUpper();
            return string.Equals(sign, signNode.InnerText.Trim().ToUpper(), StringComparison.Ordinal);
        }
    }
}
