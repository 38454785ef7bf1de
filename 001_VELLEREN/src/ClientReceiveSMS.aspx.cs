/*
 * Polls a remote SMS service every 30 seconds on a static timer and turns each reply it reads into
 * a stored receive record and a system chat message for the owning user. Constructing the page
 * replaces any existing timer, so only the latest instance handles Elapsed. Each tick resets the
 * static Msg text and increments Count. When SMSState is on, both modes are 1 and the URL, account
 * and password are set, it reads rows, records them, then sends their SMSIDs back through
 * ReadAfter. The timer stays stopped while a poll runs.
 */
namespace VELLEREN
{
    using System;
    using System.Data;
    using System.Timers;
    using System.Web.UI;
    using VELLEREN.smsInterface;

    public class ClientReceiveSMS : Page
    {
        public static System.Timers.Timer Timer;
        public string Account = "";
        public string Password = "";
        public static string Msg = "";
        public static int Count = 0;
        public static DateTime StartTime = cDateTime.Now;
        /// <summary>
        /// Hash of mobile, RepTime and Msg for the last handled row. A value of 0 means no row has
        /// been seen yet. A row whose hash equals the previous one is skipped.
        /// </summary>
        public int lastHashCode = 0;

        public ClientReceiveSMS()
        {
            // Stops and disposes the previous instance's timer so that two timers are not polling
            // at once.
            if (Timer != null)
            {
                Timer.Stop();
                Timer.Dispose();
            }
            Timer = new System.Timers.Timer();
            Timer.Elapsed += new System.Timers.ElapsedEventHandler(this.Timer_Elapsed);
            Timer.Interval = 30000.0;
            Timer.AutoReset = true;
            Timer.Start();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Msg = "";
            Msg += "已创建远程连接\n";
            Count++;
            StringID sb = new StringID();
            try
            {
                if (swq.SMSState && (swq.smsReceiveMode == 1 && (swq.smsSendMode == 1)))
                {
                    // These returns happen before Timer.Stop, so the timer keeps running and the
                    // checks repeat on the next tick.
                    if (string.IsNullOrEmpty(swq.smsServiceUrl)) return;
                    if (string.IsNullOrEmpty(swq.smsAccount)) return;
                    if (string.IsNullOrEmpty(swq.smsPassword)) return;
                    Timer.Stop();
                    sms MTCUNsmsAPI = null;
                    MTCUNsmsAPI = new sms();
                    MTCUNsmsAPI.Url = swq.smsServiceUrl;
                    DataTable dt = MTCUNsmsAPI.Reading(swq.smsAccount, swq.smsPassword, 5, 0);
                    if (dt != null && (dt.Rows.Count > 0))
                    {
                        Msg += "有数据\n";
                        foreach (DataRow dr in dt.Rows)
                        {
                            int currentHashCode = (dr["strMobile"].ToString() + dr["RepTime"].ToString() + dr["Msg"].ToString()).GetHashCode();
                            if (lastHashCode == 0)
                            {
                                lastHashCode = currentHashCode;
                            }
                            else
                            {
                                // Only the immediately preceding row is compared. An equal row
                                // with another row between them is processed again.
                                if (lastHashCode == currentHashCode)
                                {
                                    continue;
                                }
                                lastHashCode = currentHashCode;
                            }

                            int cid = (int)dr["ClientID"];
                            db.SMSReceive.MobileTelSource item = db.SMSReceive.GetMobileTelSource(dr["strMobile"].ToString(), cid);
                            db.SMSReceive.InsertSmsReceiveTran(dr["strMobile"].ToString(), dr["Msg"].ToString(), dr["RepTime"].ToString(), (int)dr["ClientID"], (int)dr["UserID"]);
                            db.UserChat.InsertChatMsgTran("手机用户" + (string.IsNullOrEmpty(item.ClientName) ? dr["strMobile"].ToString() : item.ClientName) + "给您回复了，内容是：" + dr["Msg"].ToString(), (int)dr["UserID"], 0, "系统", "sys.gif", 1);
                            sb.Items.Add((int)dr["SMSID"]);
                        }
                    }
                    // ReadAfter is called even when no rows were read, with whatever IDs sb has
                    // collected.
                    MTCUNsmsAPI.ReadAfter(swq.smsAccount, swq.smsPassword, sb.Ids);
                    MTCUNsmsAPI.Dispose();
                    Msg += "已返回\n";
                    Timer.Start();
                }
            }
            catch (Exception ex)
            {
                Timer.Stop();
                Msg += "时间：" + cDateTime.Now.ToString() + "\n";
                Msg += ex.Message + "\n";
                try
                {
                    sms MTCUNsmsAPI = new sms();
                    MTCUNsmsAPI.Url = swq.smsServiceUrl;
                    // On failure, only the IDs gathered before the exception are acknowledged. Any
                    // error here is swallowed so the timer always restarts.
                    MTCUNsmsAPI.ReadAfter(swq.smsAccount, swq.smsPassword, sb.Ids);
                    MTCUNsmsAPI.Dispose();
                }
                catch
                { }
                Timer.Start();
            }
        }
    }
}
