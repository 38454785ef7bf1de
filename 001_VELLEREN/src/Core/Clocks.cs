/*
 * Two timers drive the queued WeChat sends. WXSend wakes every five seconds, checks the cached
 * ExistWX flag, and reads a batch from wx_Sending. For each row it sends the Json column through
 * weixinAPI.MBMsg.SendJson. A sent row is logged and dequeued through ToLog; a failed row has its
 * Errors column raised so a later tick retries it. WXSend clears the caPushWX flag after each
 * batch. EventClock clears both the SMS and WX flags every minute, so rows that were not visible
 * when the flag was cached are still found later.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace VELLEREN
{
    /// <summary>
    /// 微信时钟：每 5 秒从微信发送队列 wx_Sending 取一批模板消息（Json 列为完整的消息体）经公众号发出。
    /// 发出的写入 wx_SendLog（Result 1）并移出队列；失败的错误次数加一，三次以上的写入 wx_SendLog（Result 0）并移出队列。
    /// 状态都是静态的，与 SMSSend 相同。
    /// </summary>
    public class WXSend
    {
        public static System.Timers.Timer Timer;
        /// <summary>
        /// Stays at MinValue until a WXSend has been constructed and its timer started.
        /// </summary>
        public static DateTime StartTime = DateTime.MinValue;
        /// <summary>
        /// Counts every tick handled, including ticks where there was nothing to send.
        /// </summary>
        public static int Count = 0;
        /// <summary>
        /// Cleared at the start of each tick, so it holds only the exception text of the latest
        /// failing tick.
        /// </summary>
        public static string Msgs = "";
        /// <summary>
        /// Number of consecutive ticks that threw; it sets the back-off delay and resets after any
        /// tick that completes.
        /// </summary>
        private static int errorcount = 0;

        public WXSend()
        {
            Timer = new System.Timers.Timer();
            Timer.Elapsed += new System.Timers.ElapsedEventHandler(this.Timer_Elapsed);
            Timer.Interval = 5000;
            Timer.AutoReset = true;
            Timer.Start();
            StartTime = cDateTime.Now;
        }

        /// <summary>
        /// 队列中是否有待发的消息（键 caPushWX）
        /// </summary>
        public static bool ExistWX
        {
            get
            {
                // The cache key carries swq.Partition, so each partition keeps its own
                // has-messages flag.
                string k = "caPushWX" + swq.Partition;
                object o = System.Web.HttpRuntime.Cache[k];
                if (o == null)
                {
                    o = pi.db.getInt("select count(*) from wx_Sending") > 0;
                    // The flag is cached for 30 minutes with no sliding expiry. Rows inserted
                    // after a false was cached stay unseen until the key is removed here after a
                    // batch, by EventClock, or when it expires.
                    System.Web.HttpRuntime.Cache.Insert(k, o, null, DateTime.Now.AddMinutes(30), System.Web.Caching.Cache.NoSlidingExpiration);
                }
                return (bool)o;
            }
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // The timer is stopped while a batch runs so a slow batch cannot overlap the next
                // Elapsed. Both exits restart it.
                Timer.Stop();
                Count++;
                Msgs = "";
                if (swq.wx > 0 && ExistWX)
                {
                    // Math.Max keeps the batch at one row or more, so a batch amount of 0 still
                    // sends one row. Ordering by msgID sends the oldest rows first.
                    DataTable Rows = pi.db.getDT("select top " + Math.Max(1, swq.smsSendBatchAmount) + " * from wx_Sending order by msgID");
                    foreach (DataRow Row in Rows.Rows)
                    {
                        int msgID = Convert.ToInt32(Row["msgID"]);
                        // A row gets three send attempts: its Errors value goes 0→1→2→3 across
                        // failed tries. On the tick after it reaches 3, it is logged with Result 0
                        // and its last error, and it is removed without being sent again.
                        if (swq.Tools.GetInt(Row["Errors"]) >= 3)
                        {
                            ToLog(Row, 0, Convert.ToString(Row["ErrMsg"]));
                            continue;
                        }
                        weixinAPI.MBMsg.ResInfo r = null;
                        string err = "";
                        // A throwing send is caught per row, so one bad row does not end the
                        // batch. It falls into the retry branch with r still null.
                        try
                        {
                            r = weixinAPI.MBMsg.SendJson(Convert.ToString(Row["Json"]));
                        }
                        catch (Exception ex)
                        {
                            err = ex.Message;
                        }
                        if (r != null && r.errcode == 0)
                        {
                            ToLog(Row, 1, r.msgid.ToString());
                        }
                        else
                        {
                            // An API reply's code and message replace the exception text. If
                            // SendJson returned null without throwing, err stays empty.
                            if (r != null) err = r.errcode + " " + r.errmsg;
                            // The row stays queued with its new error count and latest message
                            // until a later tick.
                            pi.db.exc("update wx_Sending set Errors = Errors + 1, ErrMsg = @ErrMsg where msgID = @msgID", true,
                                pi.db.Param("@ErrMsg", OleDbType.VarWChar, err),
                                pi.db.Param("@msgID", OleDbType.Integer, msgID));
                        }
                    }
                    // Clears the flag so the next tick counts the queue again.
                    swq.Cache.RemoveCache("caPushWX");
                }
                errorcount = 0;
                Timer.Start();
            }
            catch (Exception ex)
            {
                // A database or ToLog exception ends the rest of the batch. The tick then waits 5
                // s × the number of consecutive failures before restarting, so the third failure
                // in a row waits 15 s.
                errorcount++;
                Msgs += ex.ToString();
                System.Threading.Thread.Sleep(5000 * errorcount);
                swq.Web.SetLog("系统", 0, "", "", ex);
                Timer.Start();
            }
        }

        /// <summary>
        /// 写入微信发送记录并移出队列
        /// </summary>
        private static void ToLog(DataRow Row, int Result, string Msg)
        {
            // Uses its own connection and transaction, so the log insert and the queue delete
            // commit or roll back together.
            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                Conn.Open();
                OleDbCommand Comm = new OleDbCommand();
                Comm.Connection = Conn;
                OleDbTransaction Tran = Conn.BeginTransaction();
                Comm.CommandTimeout = db.TranTimeOut;
                Comm.Transaction = Tran;
                try
                {
                    pi.db.exc(Comm, "insert into wx_SendLog (msgID, StudentID, UserID, Json, Result, Msg, SendTime, MsgType) values (@msgID, @StudentID, @UserID, @Json, @Result, @Msg, @SendTime, @MsgType)", true,
                        pi.db.Param("@msgID", OleDbType.Integer, Convert.ToInt32(Row["msgID"])),
                        pi.db.Param("@StudentID", OleDbType.Integer, swq.Tools.GetInt(Row["StudentID"])),
                        pi.db.Param("@UserID", OleDbType.Integer, swq.Tools.GetInt(Row["UserID"])),
                        pi.db.Param("@Json", OleDbType.VarWChar, Convert.ToString(Row["Json"])),
                        pi.db.Param("@Result", OleDbType.Integer, Result),
                        pi.db.Param("@Msg", OleDbType.VarWChar, Msg ?? ""),
                        pi.db.Param("@SendTime", OleDbType.DBTimeStamp, cDateTime.Now),
                        pi.db.Param("@MsgType", OleDbType.Integer, swq.Tools.GetInt(Row["MsgType"])));
                    pi.db.exc(Comm, "delete from wx_Sending where msgID = @msgID", true,
                        pi.db.Param("@msgID", OleDbType.Integer, Convert.ToInt32(Row["msgID"])));
                    Tran.Commit();
                }
                catch
                {
                    // After rollback the row is still queued, and rethrowing sends the tick into
                    // its back-off and logging path.
                    Tran.Rollback();
                    throw;
                }
            }
        }
    }

    /// <summary>
    /// 事件提醒时钟（设置 eventClock）：每分钟清除“是否有待发短信/微信”的缓存，
    /// 使延时发送（发送时间在将来）的短信与微信在到时后被 SMSSend、WXSend 取到。
    /// </summary>
    public class EventClock
    {
        public static System.Timers.Timer Timer;
        public static int count = 0;
        public static int errorcount = 0;

        public EventClock()
        {
            Timer = new System.Timers.Timer();
            Timer.Elapsed += new System.Timers.ElapsedEventHandler(this.Timer_Elapsed);
            // The handler catches its own errors and never stops the timer, so AutoReset keeps it
            // firing every 60 s.
            Timer.Interval = 60000;
            Timer.AutoReset = true;
            Timer.Start();
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            count++;
            try
            {
                // Removing both keys makes the next SMS and WX ticks re-run their count queries,
                // so a row becomes visible within about a minute of the flag last being cached.
                swq.Cache.RemoveCache("caExistSMS");
                swq.Cache.RemoveCache("caPushWX");
            }
            catch (Exception ex)
            {
                errorcount++;
                swq.Web.SetLog("系统", 0, "", "", ex);
            }
        }
    }
}
