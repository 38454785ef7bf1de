/*
 * Creates and starts the background senders for messages, WeChat, event clocks and async data, and
 * serves one endpoint where an external push service delivers inbound data. PostPush first checks
 * that the caller's account and password match the configured message account. It then dispatches
 * on PushType and action. Type 1 records replies and system notices as in-app messages. Type 2
 * updates a binding flag. Type 3 caches a login check for 60 seconds. Type 4 runs commands such as
 * birthday and lesson reminders through the static s_birthday and s_lesson helpers. Any type or
 * action it does not recognise falls through and still returns 1.
 */
namespace VELLEREN.webapi
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Web;
    using System.Web.Services;

    [WebService(Namespace="http://tempuri.org/")]
    [WebServiceBinding(ConformsTo=WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class Push : WebService
    {

        /// <summary>
        /// ASMX creates a new service instance per request, so this constructor runs on every call;
        /// the application lock serialises concurrent requests so the Timer null checks and
        /// constructions below do not interleave.
        /// </summary>
        public Push()
        {
            Application.Lock();
            // The message sender is only started when messaging is enabled and the send mode is 1
            // or 2; any other mode leaves it stopped.
            if (swq.SMSState && (swq.smsSendMode == 1 || swq.smsSendMode == 2))
            {
                if (SMSSend.Timer == null)
                    new SMSSend();
            }
            if (swq.wx > 0)
            {
                if (WXSend.Timer == null)
                    new WXSend();
            }
            if (swq.eventClock)
            {
                if (EventClock.Timer == null)
                    new EventClock();
            }
            // Unlike the senders above, the async data clock has no configuration condition and is
            // always started once.
            if (AsyncDataClock.Timer == null)
                new AsyncDataClock();
            Application.UnLock();
        }

        /// <summary>
        /// Holds the hash of the last accepted "msg" push and is shared by all requests and
        /// instances; 0 means nothing has been accepted yet.
        /// </summary>
        public static int lastHashCode = 0;

        /// <summary>
        /// 接收推送信息。
        /// </summary>
        [WebMethod(Description="接收推送信息。")]
        public int PostPush(string UserName, string Password, int PushType, string action,string DateAndTime, string Content, string Mobile, string parm,string toUserID,string fromUserID)
        {
            // Both sides are trimmed, so stray whitespace from the caller does not fail the match;
            // a mismatch returns -1012, which the error list maps to the incorrect app-key
            // message.
            if (UserName.Trim() != swq.smsAccount.Trim() || Password.Trim() != swq.smsPassword.Trim())
                return -1012;
            // Defaulting empty IDs to "0" lets the int.Parse calls below succeed when the caller
            // omits them.
            if (string.IsNullOrEmpty(toUserID)) toUserID = "0";
            if (string.IsNullOrEmpty(fromUserID)) fromUserID = "0";
            switch (PushType)
            {
                case 1: //短信
                    switch (action)
                    {
                        case "msg":
                            int _UserID = int.Parse(toUserID);
                            string _Content = Content;
                            string _DateTime = DateAndTime;
                            string _Mobile = Mobile;
                            // A message is identified by its mobile number, timestamp and content
                            // together. For example, if the same reply arrives twice in a row, the
                            // second call finds an equal hash, returns 1 and inserts nothing. An
                            // identical message that arrives after a different one is stored
                            // again.
                            int curHashCode = (_Mobile + _DateTime + _Content).GetHashCode();
                            if (lastHashCode == 0)
                            {
                                lastHashCode = curHashCode;
                            }
                            else
                            {
                                if (lastHashCode == curHashCode)
                                {
                                    return 1;
                                }
                                else
                                {
                                    lastHashCode = curHashCode;
                                }
                            }
                            // The raw reply is stored first. The phone source is then looked up so
                            // the notification can show the client's name instead of the bare
                            // number when one is known.
                            db.SMSReceive.InsertSmsReceiveTran(_Mobile, _Content, _DateTime, int.Parse(fromUserID), _UserID);
                            db.SMSReceive.PhoneSource ps = db.SMSReceive.GetPhoneSource(_Mobile, _UserID);
                            // This requires toUserID to name an existing user; with no matching
                            // row, Rows[0] throws and the request fails after the reply has
                            // already been stored.
                            string guest_trueName = db.Users.GetUser(_UserID).Rows[0]["TrueName"].ToString();
                            string title = "手机用户" + (string.IsNullOrEmpty(ps.ClientName) ? _Mobile : ps.ClientName) + "给您回复了，内容是：" + _Content;

                            int guest_id = _UserID;
                            // The notification is stamped with the server's current time, not the
                            // DateAndTime the caller sent; the "sysmsg" case below uses the
                            // caller's time instead.
                            string guest_time = cDateTime.Now.ToString();
                            int guest_Priority = 0;
                            int guest_IsUrgent = 0;
                            int guest_IsReply = 1;
                            int guest_IsReceiveSms = 0;
                            string guest_SmsContent = "系统消息";
                            int clientnotreply = 0;
                            int isframe = 0;
                            int isdo = 0;

                            db.LocalMsg.InsertAppSendingTran(guest_id, guest_trueName, 3, "", title, guest_time, guest_Priority, guest_IsUrgent, guest_IsReply, guest_IsReceiveSms, guest_SmsContent, clientnotreply, isframe, isdo);
                            break;
                        // Forwards the pushed Content unchanged as an in-app notice to the target
                        // user, using the same fixed argument values as the reply notification.
                        case "sysmsg":
                            int _UserID2 = int.Parse(toUserID);
                            string trueName = db.Users.GetUser(_UserID2).Rows[0]["TrueName"].ToString();
                            db.LocalMsg.InsertAppSendingTran(_UserID2, trueName, 3, "", Content, DateAndTime, 0, 0, 1, 0, "系统消息", 0, 0, 0);
                            break;
                    }

                    break;
                case 2: //微信
                    switch (action)
                    {
                        // Actions ending in 1 update the Student table and actions ending in 3
                        // update the Users table; bind sets mtwxState to 1 and unbind sets it to
                        // 0.
                        case "bind1":
                            // The ID goes through int.Parse before it is concatenated, so a
                            // non-numeric toUserID throws FormatException instead of running the
                            // update.
                            string sql1 = "Update Student set mtwxState = 1 where StudentID=" + int.Parse(toUserID);
                            db.exc(sql1);
                            break;
                        case "bind3":
                            string sql3 = "Update Users set mtwxState = 1 where UserID=" + int.Parse(toUserID);
                            db.exc(sql3);
                            break;
                        case "unbind1":
                            string sql2 = "Update Student set mtwxState = 0 where StudentID=" + int.Parse(toUserID);
                            db.exc(sql2);
                            break;
                        case "unbind3":
                            string sql4 = "Update Users set mtwxState = 0 where UserID=" + int.Parse(toUserID);
                            db.exc(sql4);
                            break;
                    }
                    break;
                case 3: //登录验证
                    switch (action)
                    {
                        case "loginv":
                            // Content is expected as three '|'-separated parts: a type ("1" for a
                            // student, anything else for staff), an ID, and a GUID. For example,
                            // "1|25|" names student 25 with an empty GUID.
                            string[] infos = Content.Split('|');
                            List<string> li = new List<string>();
                            // When Content does not split into exactly three parts, no checks run
                            // and an empty list is cached below.
                            if (infos.Length == 3)
                            {
                                li.Add(infos[0]);
                                li.Add(infos[1]);
                                li.Add(infos[2]);
                                if (infos[0] == "1")//学生
                                {
                                    int _studentid = int.Parse(infos[1]);
                                    string _guid = infos[2];
                                    if (!string.IsNullOrEmpty(_guid))
                                    {
                                        return -2000;
                                    }
                                    if (db.Student.GetStudent(_studentid).Rows.Count == 0)
                                    {
                                        return -2000;
                                    }
                                }
                                else //员工
                                {
                                    int _userid = int.Parse(infos[1]);
                                    string _guid = infos[2];
                                    if (!string.IsNullOrEmpty(_guid))
                                    {
                                        return -2000;
                                    }
                                    if (db.Users.GetUser(_userid).Rows.Count == 0)
                                    {
                                        return -2000;
                                    }
                                }
                            }
                            // The cache key combines the MD5 of parm with the partition, so the
                            // same parm in different partitions gets separate entries. The entry
                            // expires 60 seconds after insertion with no sliding renewal.
                            string key = "caLoginV_" + swq.Tools.Md5(parm) + swq.Partition;
                            swq.Web.SetLog(key);
                            HttpRuntime.Cache.Insert(key, li, null, DateTime.Now.AddSeconds(60), System.Web.Caching.Cache.NoSlidingExpiration);
                            break;
                    }
                    
                    break;
                case 4: //接收指令
                    // SMS sending is switched on whenever GetInt returns anything other than 0 for
                    // parm.
                    bool sms = swq.Tools.GetInt(parm, 0) == 0 ? false : true;
                    switch (action)
                    {
                        case "s_birthday": //学生生日提醒
                            s_birthday(Content, sms);
                            break;
                        case "s_lesson": //上课提醒
                            s_lesson(Content, sms);
                            break;
                        case "s_attend": //考勤提醒,因为与clock一样了，所以删除。
                            break;
                        case "clock":
                            // Takes the same application lock as the constructor, so the batch
                            // clock cannot run while another request is starting the timers.
                            Application.Lock();
                            swq.Web.Clock();//定时时间到时，发送批次工作。
                            Application.UnLock();
                            break;
                        case "call_admin":
                            string text = Content;
                            // Always notifies the user with ID 1 and copies that user's phone
                            // number into the message; it requires that user row to exist.
                            DataTable dtAdmin = db.Users.GetUser(1);
                            db.LocalMsg.InsertAppSendingTran(1, dtAdmin.Rows[0]["TrueName"].ToString(),3, dtAdmin.Rows[0]["Phone"].ToString(), text, cDateTime.Now.ToString(), 1, 1, 1, 0, "系统消息", 0, 0,0);
                            break;
                    }
                    
                    break;
            }
            return 1;
        }

        /// <summary>
        /// Sends a birthday greeting to every student returned for today's date, as an in-app
        /// message and, when sms is true, also as a text message.
        /// </summary>
        public static void s_birthday(string Content, bool sms)
        {
            DataTable dt = db.Student.GetStudent(cDateTime.Now, 0);
            foreach (DataRow dr in dt.Rows)
            {
                // The template is rebuilt on every pass because the Replace calls consume the
                // placeholders. Filling it once outside the loop would send the first student's
                // name to everyone.
                string text = "生日提醒：{姓名}同学，今天是你的生日（{日期}），{学校名称}全体师生祝您生日快乐！";
                if (!string.IsNullOrEmpty(Content))
                    text = Content;
                text = text.Replace("{学校名称}", swq.SchoolName);
                text = text.Replace("{日期}", cDateTime.Now.ToString("M月d日"));
                text = text.Replace("{姓名}", dr["StudentName"].ToString());
                text = text.Replace("{校区}", dr["SchoolName"].ToString());
                // The campus name is always appended in 【】 brackets after the substitutions, even
                // when the text already contains it.
                text = text + "【" + dr["SchoolName"].ToString() + "】";

                db.LocalMsg.InsertAppSendingTran((int)dr["StudentID"], dr["StudentName"].ToString(), 1, dr["Phone"].ToString(), text, cDateTime.Now.ToString(), 1, 1, 1, 0, "系统消息", 0, 0, 0);
                if (sms)
                    db.Sending.Send((int)dr["StudentID"], text, 0, 0);
            }
        }

        /// <summary>
        /// Works like s_birthday but iterates today's lessons, so a student with two lessons gets
        /// two reminders.
        /// </summary>
        public static void s_lesson(string Content, bool sms)
        {
            DataTable dt = db.LessonTime.GetLessonTime_Today(cDateTime.Now, 1);
            foreach (DataRow dr in dt.Rows)
            {
                string text = "上课提醒：{姓名}同学，今天（{日期}{开始时间}至{结束时间}）{班级名称}有课，教室：{教室}，请不要迟到哦！";
                if (!string.IsNullOrEmpty(Content))
                    text = Content;
                text = text.Replace("{姓名}", dr["StudentName"].ToString());
                text = text.Replace("{日期}", cDateTime.Now.ToString("M月d日"));
                // StartDate and EndDate are cast directly to DateTime, so a null value in either
                // column throws and stops the remaining reminders. For example, 14:30 and 16:00
                // fill the time range in the text.
                text = text.Replace("{开始时间}", ((DateTime)dr["StartDate"]).ToString("HH:mm"));
                text = text.Replace("{结束时间}", ((DateTime)dr["EndDate"]).ToString("HH:mm"));
                text = text.Replace("{班级名称}", dr["ClassName"].ToString());
                text = text.Replace("{教室}", dr["ClassroomName"].ToString());
                // {老师} (the teacher) appears only in a custom Content; the default template has no
                // such placeholder.
                text = text.Replace("{老师}", dr["TeacherName"].ToString());
                text = text + "【" + dr["SchoolName"].ToString() + "】";

                db.LocalMsg.InsertAppSendingTran((int)dr["StudentID"], dr["StudentName"].ToString(), 1, dr["Phone"].ToString(), text, cDateTime.Now.ToString(), 1, 1, 1, 0, "系统消息", 0, 0, 0);
                if (sms)
                    db.Sending.Send((int)dr["StudentID"], text, 0, 0);
            }
        }
    }
}
