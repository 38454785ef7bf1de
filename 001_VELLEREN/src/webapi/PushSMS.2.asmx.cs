/*
 * Receives pushed SMS replies and system messages and turns them into in-app messages for a given
 * user. Callers must present the configured SMS account and password. A reply insert first drops
 * an immediate repeat of the previous reply. It then stores the reply and notifies the user with a
 * text that names the client when a client name is known.
 */
using System.Web;
using System.Web.Services;

namespace VELLEREN.WebAPI
{
    /// <summary>
    /// PushSMS 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class PushSMS : System.Web.Services.WebService
    {
        [WebMethod(Description = "写入回复短信。")]
        public int InsertSmsReceiveTran(string smsAccount, string smsPassword, string Mobile, string Msg, string RepTime, int ClientID, int UserID)
        {
            // Replies are accepted only in receive mode 3. Any other mode, like bad credentials,
            // returns 0, while both a stored reply and a skipped repeat return 1.
            if (swq.smsReceiveMode == 3)
            {
                if (smsAccount == swq.smsAccount && smsPassword == swq.smsPassword)
                {
                    // Only the most recent reply is remembered. Posting A then A inserts once, but
                    // A, B, A inserts all three.
                    int hashCode = (Mobile + RepTime + Msg).GetHashCode();
                    if (lastHashCode == 0)
                    {
                        lastHashCode = hashCode;
                    }
                    else
                    {
                        if (lastHashCode == hashCode)
                        {
                            return 1;
                        }
                        else
                        {
                            lastHashCode = hashCode;
                        }
                    }

                    db.SMSReceive.InsertSmsReceiveTran(Mobile, Msg, RepTime, ClientID, UserID);
                    db.SMSReceive.MobileTelSource source = db.SMSReceive.GetMobileTelSource(Mobile, ClientID);
                    // Rows[0] assumes UserID matches a user row; otherwise the indexer throws
                    // instead of the method returning 0.
                    string sName = db.Users.GetUser(UserID).Rows[0]["TrueName"].ToString();
                    string xMsg = "手机用户" + (string.IsNullOrEmpty(source.ClientName) ? Mobile : source.ClientName) + "给您回复了，内容是：" + Msg;
                    db.LocalMsg.InsertAppSendingTran(UserID, sName, 3, "", xMsg, cDateTime.Now.ToString(), 0, 0, 1, 0, "系统消息", 0, 0, 0);
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else{
                return 0;
            }
        }

        [WebMethod(Description = "写入系统消息。")]
        public int InsertSystemMsgTran(string smsAccount, string smsPassword, string Msg, string dateAndTime, int UserID)
        {
            if (smsAccount == swq.smsAccount && smsPassword == swq.smsPassword)
            {
                string sName = db.Users.GetUser(UserID).Rows[0]["TrueName"].ToString();
                db.LocalMsg.InsertAppSendingTran(UserID, sName, 3, "", Msg, dateAndTime, 0, 0, 1, 0, "系统消息", 0, 0, 0);
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The field is static, so one value is shared by every request in the application domain;
        /// zero means no reply has been seen yet.
        /// </summary>
        public static int lastHashCode = 0;
    }
}
