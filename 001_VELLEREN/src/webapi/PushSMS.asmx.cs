/*
 * Receives pushed SMS replies and system messages from an external sender and turns them into app
 * messages for one user. It does not derive from WebServiceSchoolBase. Each call instead carries
 * an account and password that are compared with swq.smsAccount and swq.smsPassword. Calls return
 * 1 when accepted and 0 otherwise.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Services;
using System.Xml.Serialization;
using System.ComponentModel;
using static VELLEREN.swq;
using VELLEREN.Kernel;

namespace VELLEREN.webapi
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class PushSMS : System.Web.Services.WebService
    {

        /// <summary>
        /// The field is static, so every request in the application shares it; it holds the hash of
        /// the most recent accepted reply, and 0 means none yet.
        /// </summary>
        public static int lastHashCode = 0;
        [WebMethod(Description = "写入回复短信。")]
        public int InsertSmsReceiveTran(string smsAccount, string smsPassword, string Mobile, string Msg, string RepTime, int ClientID, int UserID)
        {
            // Replies are accepted only while swq.smsReceiveMode equals 3; in any other mode the
            // call returns 0 without looking at the credentials.
            if (swq.smsReceiveMode == 3)
            {
                if (smsAccount.Trim() == swq.smsAccount.Trim() && smsPassword.Trim() == swq.smsPassword.Trim())
                {
                    // A reply whose Mobile, RepTime and Msg match the immediately previous one
                    // hashes the same and returns 1 without a second insert, so a retried push is
                    // acknowledged but stored once. A repeat separated by a different reply is
                    // stored again.
                    int hashcode = (Mobile + RepTime + Msg).GetHashCode();
                    if (lastHashCode == 0)
                    {
                        lastHashCode = hashcode;
                    }
                    else
                    {
                        if (lastHashCode == hashcode)
                        {
                            return 1;
                        }
                        else
                        {
                            lastHashCode = hashcode;
                        }
                    }
                    db.SMSReceive.InsertSmsReceiveTran(Mobile, Msg, RepTime, ClientID, UserID);
                    db.SMSReceive.PhoneSource ps = db.SMSReceive.GetPhoneSource(Mobile, ClientID);
                    // Rows[0] needs UserID to match a user. The notification text uses the client
                    // name, or the mobile number when that name is empty.
                    string TrueName = db.Users.GetUser(UserID).Rows[0]["TrueName"].ToString();
                    string Data = "手机用户" + (string.IsNullOrEmpty(ps.ClientName) ? Mobile : ps.ClientName) + "给您回复了，内容是：" + Msg;
                    db.LocalMsg.InsertAppSendingTran(UserID, TrueName, AppType.Sms, "", Data, cDateTime.Now.ToString(), 0, 0, 1, 0, "系统消息", 0, 0, 0);
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        [WebMethod(Description = "写入系统消息。")]
        public int InsertSystemMsgTran(string smsAccount, string smsPassword, string Msg, string dateAndTime, int UserID)
        {
            // Unlike the reply path, credentials here are compared untrimmed and regardless of
            // swq.smsReceiveMode.
            if (smsAccount == swq.smsAccount && smsPassword == swq.smsPassword)
            {
                string TrueName = db.Users.GetUser(UserID).Rows[0]["TrueName"].ToString();
                db.LocalMsg.InsertAppSendingTran(UserID, TrueName, AppType.Sms, "", Msg, dateAndTime, 0, 0, 1, 0, "系统消息", 0, 0, 0);
                return 1;
            }
            else
            {
                return 0;
            }
        }

        [WebMethod(Description = "写入设置关注状态。Status=0未绑定，1绑定，2关注")]
        public int Subscribe(string UserID, int Status)
        {
            return 1;
        }
    }
}
