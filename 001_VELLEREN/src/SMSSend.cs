/*
 * Polls a database queue of outgoing text messages on a five-second timer and delivers each
 * pending row in one of two ways. Send mode 1 uses a generated service client; send mode 2 fills
 * placeholders in a configured HTTP URL and reads a numeric reply. Each tick stops the timer,
 * checks the settings for the active mode, fetches one batch and sends or retires each row. It
 * then writes a send log or an error count back before restarting. All state is static, so the
 * timer, the tick counter and the diagnostic text are shared by every instance.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Threading;
using System.Timers;
using System.Web;
using System.Xml.Serialization;
using VELLEREN.smsInterface;

namespace VELLEREN
{
    public class SMSSend
    {
        /// <summary>
        /// Number of consecutive ticks that ended in the outer catch. It scales the back-off sleep
        /// and is reset only after a tick passes the settings check and finishes its batch; early
        /// returns leave it unchanged.
        /// </summary>
        private static int errorcount = 0;
        /// <summary>
        /// Each constructor call replaces this with a new timer, and the tick handler stops and
        /// restarts whichever timer is stored here.
        /// </summary>
        public static System.Timers.Timer Timer;

        /// <summary>
        /// Rebuilt on every tick. SendSms appends to it through a ref parameter, and the handler
        /// compares its length before and after the call to detect a failed gateway send.
        /// </summary>
        public static string Msgs = "";

        /// <summary>
        /// Set by the constructor from cDateTime.Now; Count is incremented once per tick, including
        /// ticks that return early.
        /// </summary>
        public static DateTime StartTime = DateTime.MinValue;
        public static int Count = 0;
        public static string Host = "";

        /// <summary>
        /// The first tick fires about five seconds after construction. AutoReset would keep it
        /// firing every five seconds, but the handler stops and restarts the timer itself.
        /// </summary>
        public SMSSend()
        {
            Timer = new System.Timers.Timer();
            Timer.Elapsed += new System.Timers.ElapsedEventHandler(this.Timer_Elapsed);
            Timer.Interval = 5000;
            Timer.AutoReset = true; //是否重复执行
            Timer.Start();
            StartTime = cDateTime.Now;
        }

        /// <summary>
        /// Runs on a thread-pool thread. The timer is stopped first so that a slow batch, or one of
        /// the long sleeps below, does not overlap the next tick; the early returns, the normal end
        /// and the outer catch each restart it.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                Timer.Stop();
                Count++;
                Msgs = "";
                Msgs += string.Format("检查值：状态:{0} 模式:{1} 短信:{2}\n", swq.SMSState, swq.smsSendMode, swq.Cache.ExistSMS);

                // Work is attempted only when sending is on, the mode is 1 or 2, and the cache
                // reports pending messages; otherwise the tick just restarts the timer.
                if (swq.SMSState && (swq.smsSendMode == 1 || swq.smsSendMode == 2) && swq.Cache.ExistSMS)
                {
                    // Mode 1 needs URL, account and password, while mode 2 needs only the URL
                    // template. A missing value ends the tick without writing anything to Msgs.
                    if (swq.smsSendMode == 1)
                    {
                        if (string.IsNullOrEmpty(swq.smsServiceUrl)) { Timer.Start(); return; }
                        if (string.IsNullOrEmpty(swq.smsAccount)) { Timer.Start(); return; }
                        if (string.IsNullOrEmpty(swq.smsPassword)) { Timer.Start(); return; }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(swq.smsServiceUrl)) { Timer.Start(); return; }
                    }
                    Msgs += "参数验证通过...\n";
                    // The client exists only in mode 1; in mode 2 it stays null and SendSms is
                    // used instead.
                    VELLEREN.smsInterface.sms SmsService = null;

                    if (swq.smsSendMode == 1)
                    {
                        SmsService = new VELLEREN.smsInterface.sms();
                        SmsService.Url = swq.smsServiceUrl;
                    }

                    // When the batch comes back empty, nothing is sent and RemoveCache is not
                    // called.
                    DataTable Rows = db.Sending.GetSendings(swq.smsSendBatchAmount);
                    if (Rows.Rows.Count > 0)
                    {
                        Msgs += "数据已获取...\n";
                        foreach (DataRow Row in Rows.Rows)
                        {
                            // A sign-in or sign-out notice loses its four-character bracketed tag,
                            // so neither the sent text nor the logged text carries it.
                            string Content = (string)Row["Content"];
                            //查询是否包含
                            if (Content.StartsWith("[签到]") || Content.StartsWith("[签退]"))
                            {
                                Content = Content.Substring(4);
                            }

                            // A row that has already failed three or more times is not sent again.
                            // Instead it goes to the send log with a status of 0 and its stored
                            // error number.
                            if ((int)Row["Errors"] >= 3)
                            {
                                try
                                {
                                    db.SMSAPI.InsertSendLogTran(
                                       (int)Row["smsID"]
                                      , (int)Row["ClientID"]
                                      , (string)Row["ClientName"]
                                      , (string)Row["TargetNo"]
                                      , Content
                                      , 0
                                      , swq.Tools.GetInt(Row["ErrorNum"])
                                      , (int)Row["DataLevel"]
                                      , (int)Row["UserLevel"]
                                      , (int)Row["BatchAmount"]
                                      , (int)Row["UserID"]
                                      , (string)Row["TrueName"]
                                      , (Row["SchoolID"] == DBNull.Value ? 0 : Convert.ToInt32(Row["SchoolID"]))
                                      , 0
                                      , 0
                                      , 0
                                      , Convert.ToInt32(Row["EventID"])
                                      );
                                }
                                catch (Exception ex)
                                {
                                    // A failed log write blocks this thread for 300000 ms (five
                                    // minutes), then processing carries on with the next row of
                                    // the same batch.
                                    Msgs += string.Format("写入日志失败：Errors >= 3 {0}\n", ex.Message);
                                    Timer.Stop();
                                    System.Threading.Thread.Sleep(300000);
                                }
                            }
                            else
                            {
                                // In mode 1 a Result of 0 does not match the success code of 1. In
                                // mode 2 the four zeros are what reach the send log, because no
                                // reply fields exist there.
                                int Result = 0;
                                bool SendFailed = false;
                                string[] splitstring = new string[] { "0", "0", "0", "0" };
                                //发送
                                try
                                {
                                    if (swq.smsSendMode == 1)
                                    {
                                        int SchoolID = Row["SchoolID"] == DBNull.Value ? 0 : (int)Row["SchoolID"];
                                        int EventID = Convert.ToInt32(Row["EventID"]);
                                        string Returnvalue = "";
                                        // Unless smsEventMB is 1, every event other than 15 is
                                        // reset to 0 and sent through SendSMS2013. For example,
                                        // EventID 7 with smsEventMB 0 becomes 0, while EventID 15
                                        // always goes to EventSMS.
                                        if (swq.smsEventMB != 1 && !(EventID == 15))
                                        {
                                            EventID = 0;
                                        }
                                        if (EventID == 0)
                                        {
                                            // Braces are removed from the text on the SendSMS2013
                                            // path only; EventSMS receives the content unchanged.
                                            Content = Content.Replace("{", "");
                                            Content = Content.Replace("}", "");

                                            Returnvalue = SmsService.SendSMS2013(swq.smsAccount, swq.smsPassword, Content, (string)Row["TargetNo"],
                                                Row["DateAndTime"].ToString(), swq.smsMaxLength, (int)Row["ClientID"], (int)Row["UserID"], (int)Row["DataLevel"],
                                                (int)Row["UserLevel"], (int)Row["BatchAmount"], 0, SchoolID);
                                        }
                                        else
                                        {
                                            Returnvalue = SmsService.EventSMS(swq.smsAccount, swq.smsPassword, Content, (string)Row["TargetNo"], Row["DateAndTime"].ToString(),
                                                (int)Row["ClientID"], (int)Row["UserID"], EventID, 0, 0, SchoolID);
                                        }
                                        // The reply is comma-separated: field 0 is the result
                                        // code, and fields 1 to 3 are read as numbers into the
                                        // send log on success.
                                        splitstring = Returnvalue.Split(new char[] { ',' });
                                        Result = swq.Tools.GetInt(splitstring[0]);
                                    }
                                    else
                                    {
                                        // SendSms reports problems by appending to Msgs rather
                                        // than throwing. Any growth in Msgs during the call,
                                        // including the unreadable-reply note, marks the send as
                                        // failed even if a code came back.
                                        int MsgsLength = Msgs.Length;
                                        Result = SendSms(swq.smsServiceUrl, Content, (string)Row["TargetNo"], Row["DateAndTime"].ToString(), swq.smsUrlEncoding, ref Msgs);
                                        SendFailed = Msgs.Length != MsgsLength;
                                    }
                                    Msgs += string.Format("已发送，返回结果：{0}\n", Result);
                                }
                                catch (Exception ex)
                                {
                                    // An exception from either path counts as failure, whatever
                                    // Result already holds.
                                    SendFailed = true;
                                    Msgs += string.Format("发送失败：{0}\n", ex.Message);
                                }
                                //写入

                                int SuccessCode = 1;
                                // Mode 1 succeeds on 1, while the gateway uses the configured
                                // smsSuccessCode. A send that threw or returned no numeric code
                                // counts as a failure.
                                if (!(swq.smsSendMode == 1))
                                {
                                    SuccessCode = swq.smsSuccessCode;
                                }

                                // On success the row is logged with both status fields set to 1.
                                // Any other outcome passes the returned code to accErrors for this
                                // row.
                                if (Result == SuccessCode && !SendFailed)
                                {
                                    try
                                    {
                                        db.SMSAPI.InsertSendLogTran(
                                            (int)Row["smsID"]
                                          , (int)Row["ClientID"]
                                          , (string)Row["ClientName"]
                                          , (string)Row["TargetNo"]
                                          , Content
                                          , 1
                                          , 1
                                          , (int)Row["DataLevel"]
                                          , (int)Row["UserLevel"]
                                          , (int)Row["BatchAmount"]
                                          , (int)Row["UserID"]
                                          , (string)Row["TrueName"]
                                          , (Row["SchoolID"] == DBNull.Value ? 0 : Convert.ToInt32(Row["SchoolID"]))
                                          , swq.Tools.GetInt(splitstring[1])
                                          , swq.Tools.GetInt(splitstring[2])
                                          , swq.Tools.GetInt(splitstring[3])
                                          , Convert.ToInt32(Row["EventID"]));
                                    }
                                    catch (Exception ex)
                                    {
                                        // As with the other log failure, the thread sleeps five
                                        // minutes before moving to the next row.
                                        Timer.Stop();
                                        System.Threading.Thread.Sleep(300000);
                                        Msgs += string.Format("写入日志失败：{0}\n", ex.Message);
                                    }
                                }
                                else
                                {
                                    //计数
                                    try
                                    {
                                        db.SMSAPI.accErrors((int)Row["smsID"], Result);
                                    }
                                    catch (Exception ex)
                                    {
                                        Timer.Stop();
                                        // A failure to record the error count blocks the thread
                                        // for 1800000 ms (thirty minutes).
                                        System.Threading.Thread.Sleep(1800000);
                                        Msgs += string.Format("写入计数失败：{0}\n", ex.Message);
                                    }
                                }
                            }
                        }
                        // Runs only after a non-empty batch, whatever the per-row outcomes.
                        swq.Cache.RemoveCache("caExistSMS");
                    }


                    // The mode 1 client is disposed once per tick, after the whole batch.
                    if (SmsService != null)
                    {
                        SmsService.Dispose();
                    }
                    // Reaching here means the tick completed, so the back-off count starts again
                    // from zero.
                    errorcount = 0;
                }
                Timer.Start();
            }
            catch (Exception ex)
            {
                // Back-off grows linearly with consecutive failures and has no upper bound: the
                // first failure waits 5 s, the third 15 s. The exception is logged before polling
                // resumes.
                errorcount++;
                Msgs += ex.ToString();
                Timer.Stop();
                System.Threading.Thread.Sleep(5000 * errorcount);
                swq.Web.SetLog("系统", 0, "", "", ex);
                Timer.Start();
            }
        }


        /// <summary>
        /// Mode 2 delivery fills the URL template, issues a GET and returns the numeric reply.
        /// Every exception is caught: failures are appended to error and the result stays 0, or
        /// becomes 800 for a non-OK status. An empty url returns 0 and appends nothing.
        /// </summary>
        public int SendSms(string url, string Content, string TargetNo, string DateAndTime, string encoding, ref string error)
        {
            int Result = 0;
            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    // Only the content is URL-encoded, in the named encoding. The phone number,
                    // time and encoding name are inserted as they are.
                    url = url.Replace("{内容}", System.Web.HttpUtility.UrlEncode(Content, System.Text.Encoding.GetEncoding(encoding)));
                    url = url.Replace("{手机号}", TargetNo);
                    url = url.Replace("{时间}", DateAndTime);
                    url = url.Replace("{编码}", encoding);
                    // Each request gets a fresh cookie container and a 10-second timeout.
                    HttpWebRequest p = (HttpWebRequest)WebRequest.Create(url);
                    CookieContainer cc = new CookieContainer();
                    p.CookieContainer = cc;
                    p.UserAgent = "QuameTia";
                    p.Timeout = 10000;
                    HttpWebResponse d = (HttpWebResponse)p.GetResponse();
                    // HttpWebRequest throws a WebException for error statuses such as 404 or 500,
                    // which lands in the catch. The 800 code covers other statuses that
                    // GetResponse returns normally.
                    if (d.StatusCode == HttpStatusCode.OK)
                    {
                        // The body is decoded with the same encoding that was used for the
                        // content.
                        StreamReader ss = new StreamReader(d.GetResponseStream(), System.Text.Encoding.GetEncoding(encoding));
                        string msg = ss.ReadToEnd();
                        ss.Close();
                        d.Close();
                        Result = swq.Tools.GetInt(msg);
                        // Only a reply that GetInt cannot read gives a different result for another default.
                        if (swq.Tools.GetInt(msg, 1) != Result)
                        {
                            error = error + "返回结果无法识别：" + msg + "\n";
                        }
                    }
                    else
                    {
                        Result = 800;
                    }
                }

            }
            catch (Exception ex)
            {
                // The message is appended without a trailing newline, and Result keeps 0.
                error = error + ex.Message;
            }
            return Result;
        }
    }
}
