/*
 * A web page type that keeps one process-wide timer which, every five seconds while swq.AsynCount
 * is on, works through queued asynchronous data items. On each tick, if the cache flag reports
 * pending data and no other tick is busy, the timer is paused and Call fetches a batch by passing
 * 50 to AsyncUpdate.GetAsynUpdate. Call then dispatches each row by its DataType to an AsyncClass
 * or manager routine, and either ends the row or records an error. The timer, its lock, the busy
 * flag and the counters are static, so every page instance shares them.
 */
namespace VELLEREN
{
    using VELLEREN.Kernel;
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Timers;
    using System.Web.UI;

    public class AsyncDataClock : System.Web.UI.Page
    {
        /// <summary>
        /// The first page instance creates and starts the shared timer; later instances reuse it
        /// while it exists.
        /// </summary>
        public AsyncDataClock()
        {
            lock (TimerLock)
            {
                if (Timer == null)
                {
                    Timer = new System.Timers.Timer();
                    Timer.Elapsed += Timer_Elapsed;
                    Timer.Interval = 5000D; //毫秒
                    Timer.AutoReset = true;  //重复计时
                    Timer.Start();
                }
            }
        }
        private static readonly object TimerLock = new object();
        /// <summary>
        /// Busy flag holding 0 or 1 and set through CompareExchange, so only one Elapsed callback
        /// at a time can enter Call even if ticks overlap on pool threads.
        /// </summary>
        private static int running = 0;
        public static int errorcount = 0;
        /// <summary>
        /// Counts ticks that found the switch on, whether or not any work was done.
        /// </summary>
        public static int count = 0;
        public static System.Timers.Timer Timer;
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (swq.AsynCount)
            {
                count++;
                try
                {
                    // When another callback already holds the flag, CompareExchange returns 1 and
                    // this tick does nothing.
                    if (swq.Cache.ExistAsynData && System.Threading.Interlocked.CompareExchange(ref running, 1, 0) == 0)
                    {
                        try
                        {
                            // Pausing the timer stops new ticks while a batch runs; restarting it
                            // afterwards starts a fresh five-second interval from the end of the
                            // batch.
                            Timer.Stop();
                            Call();
                            Timer.Start();
                        }
                        finally
                        {
                            // Sits in finally so the flag is released even when Call throws; the
                            // outer catch then logs the exception and restarts the timer.
                            System.Threading.Interlocked.Exchange(ref running, 0);
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorcount++;
                    Timer.Stop();
                    swq.Web.SetLog("系统", 0, "", "", ex);
                    Timer.Start();
                }
            }
            else
            {
                // When the switch is off the shared timer is disposed and cleared, so the next page
                // instance starts a new one.
                lock (TimerLock)
                {
                    if (Timer != null)
                    {
                        Timer.Close();
                        Timer.Dispose();
                        Timer = null;
                    }
                }
            }
        }

        public void Call()
        {
            DataTable dtResult = AsyncUpdate.GetAsynUpdate(50);
            // An empty batch clears the cache flag, so later ticks skip the query until the flag
            // is set again.
            if (dtResult.Rows.Count == 0)
            {
                swq.Cache.ExistAsynData = false;
            }
            else
            {
                foreach (DataRow row in dtResult.Rows)
                {
                    int iDataType = (int)row["DataType"];
                    int iKeyID = (int)row["KeyID"];
                    int iErrors = (int)row["errors"];
                    // Defaults to 1 so every type except DownWXMedia is ended after it runs
                    // without an exception. A DownWXMedia result other than 1 leaves the row
                    // unended.
                    int iResult = 1;
                    try
                    {
                        // A DataType matching no case runs nothing, keeps iResult at 1 and is
                        // ended.
                        switch (iDataType)
                        {
                            case (int)AsyncUpdate.AsynDataType.StuClassProgress:
                                AsyncClass.StuClassProgress(iKeyID);
                                break;
                            case (int)AsyncUpdate.AsynDataType.LessonTimeProgress:
                                AsyncClass.LessonTimeProgress(iKeyID);
                                break;
                            case (int)AsyncUpdate.AsynDataType.DownWXMedia:
                                iResult = AsyncClass.DownWXMedia(iKeyID, iErrors);
                                break;
                            case (int)AsyncUpdate.AsynDataType.DeleteBill:
                                try
                                {
                                    // The bill number is the current year's digits followed by the
                                    // key padded to ten digits, so key 123 contributes 0000000123.
                                    long tBillID = long.Parse(System.DateTime.Now.Year.ToString() + iKeyID.ToString().PadLeft(10, '0'));
                                    // 只删仍未付款的微信、支付宝账单（与 StuBuyManager.ClearNotPayment 同一条件）：其间已在前台付清的、学员取消后前台用同一单号开的保留
                                    if (db.IsExist("Bill", "BillID", tBillID.ToString(), "(PayMethodID = 3 or PayMethodID = 4) and Payables > 0 and Payed = 0")) BillManager.DeleteBillTran(tBillID);
                                }
                                catch (Exception ex)
                                {
                                    // The exception is logged here and not rethrown, so the row is
                                    // still ended below.
                                    swq.Web.SetLog(ex.ToString());
                                }
                                break;
                            case (int)AsyncUpdate.AsynDataType.AutoAttend:
                                int tLessonTimeID = iKeyID;
                                DataTable dtSign = SearchManager.GetNotSignStudent(tLessonTimeID);

                                foreach (DataRow tRow in dtSign.Rows)
                                {
                                    int tStuClassID = (int)tRow["StuClassID"];
                                    AttendManager.ExeAutoAttendTran(tLessonTimeID, tStuClassID, "自动处理", false);
                                    // This update runs once for each unsigned student, and is
                                    // skipped when the lesson time has none.
                                    pi.db.exc("Update LessonTime set ExeAbsent = 1 where LessonTimeID = @LessonTimeID", true, new OleDbParameter[] {
                                pi.db.Param("@LessonTimeID", OleDbType.Integer, tLessonTimeID) });
                                }
                                break;
                        }
                        if (iResult == 1)
                        {
                            AsyncUpdate.EndData(iDataType, iKeyID);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The row stays queued after a failure. It is ended only when the error
                        // count read with the batch, before this AddError, is above 20.
                        AsyncUpdate.AddError(iDataType, iKeyID);
                        swq.Web.SetLog(ex.ToString());
                        if (iErrors > 20)
                        {
                            AsyncUpdate.EndData(iDataType, iKeyID);
                        }
                    }
                }
            }
        }
    }
}
