/*
 * Turns school events (sign-in, sign-out, registration, class enrolment, top-up, consumption) into
 * queued notifications instead of sending them directly. SMS text comes from the cached SendEvent
 * row for the event, with {name} placeholders filled from name/value pairs and then written to the
 * Sending queue through db.Sending. WeChat messages are built as JSON and inserted into
 * wx_Sending, and the caPushWX cache entry is dropped after each insert. Every path checks its
 * gate first (event enabled, the student's SignInSMS flag, or a bound public account) and returns
 * quietly when the gate is closed.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;

namespace VELLEREN
{
    public static partial class swq
    {
        /// <summary>
        /// 系统消息：按 SendEvent 表的设置把事件通知放入短信发送队列（Sending），微信通知放入 wx_Sending 队列
        /// </summary>
        public static class SystemMsg
        {
            #region 事件短信
            /// <summary>
            /// 事件启用时，取 SendEvent 的内容与延迟分钟，给学员排队一条事件短信；返回是否已排队。
            /// Values 为成对的变量名与值，内容中的“{变量名}”（括号内可有空格，不分大小写）换成其值
            /// </summary>
            static bool SendEvent(SMSEvent e, int StudentID, params object[] Values)
            {
                // A non-positive student id or a disabled event stops here before any database
                // work, and the caller gets false.
                if (StudentID <= 0 || !swq.Web.SMSEvent(e)) return false;
                // The row is located by the cached table's primary key, using the enum's integer
                // value as the key.
                DataRow dr = swq.Cache.GetSendEvent().Rows.Find((int)e);
                string content = Convert.ToString(dr["Content"]);
                // A blank Content falls back to the event name, so an event that is enabled but
                // has no text still sends something.
                if (string.IsNullOrEmpty(content)) content = Convert.ToString(dr["SendEventName"]);
                // The {时间} placeholder is filled before the caller's pairs and only in its exact
                // form without spaces, so a caller pair named 时间 finds nothing left to replace.
                content = content.Replace("{时间}", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                // Values is read as name, value, name, value. With an odd count the last name is
                // ignored. For example ("班号", 12, "讲师") replaces only {班号}, and it also matches "{
                // 班号 }" and any casing.
                for (int i = 0; i + 1 < Values.Length; i += 2)
                    content = Regex.Replace(content, "{ *" + Values[i] + " *}", Convert.ToString(Values[i + 1]).Replace("$", "$$"), RegexOptions.IgnoreCase);
                // DelayMinute is multiplied by 60 before it is passed on, so a setting of 5 gives
                // 300. The event id goes along as the last argument.
                db.Sending.Send(StudentID, content, swq.Tools.GetInt(dr["DelayMinute"]) * 60, (int)e);
                // The return value only reports that the message was queued, not that it was
                // delivered.
                return true;
            }

            /// <summary>
            /// 签到、签退短信的变量：考勤的班级、课次与选班的课时
            /// </summary>
            static object[] AttendValues(int AttendID)
            {
                // The order of the columns is fixed, because row[0] to row[13] below are read by
                // position.
                System.Collections.Generic.List<object> row = pi.db.getValues("select Class.ClassName, StuClass.ClassID, StuClass.StuClassID, Attend.AtStateID, Attend.Lessons, Class.TeacherName, Class.ClassroomName, LessonTime.StartDate, LessonTime.EndDate, Attend.Price, StuClass.ExpiryDate, StuClass.Lessons, StuClass.CourseProgress, StuClass.QType from ((Attend inner join StuClass on Attend.StuClassID = StuClass.StuClassID) inner join LessonTime on Attend.LessonTimeID = LessonTime.LessonTimeID) left join Class on StuClass.ClassID = Class.ClassID where Attend.AttendID = @AttendID", true,
                    pi.db.Param("@AttendID", OleDbType.Integer, AttendID));
                // With no attendance row, an empty array is returned, so SendEvent fills only {时间}
                // and leaves every attendance placeholder as it is.
                if (row == null || row.Count < 14) return new object[0];
                // Remaining lessons are purchased lessons (StuClass.Lessons) minus CourseProgress.
                // For example, 20 purchased and 12 used gives 8.
                decimal left = swq.Tools.GetDecimal(row[11]) - swq.Tools.GetDecimal(row[12]);
                // Start and end times are shown as HH:mm only when the column holds a DateTime,
                // and as an empty string otherwise. The expiry value first loses a 23:59:59 time
                // and is then shown as a date alone. For 课时提醒, QType 1 gives "剩余课时" plus the
                // remaining count (8 gives "剩余课时8"), QType 2 with a DateTime expiry gives "到期时间"
                // plus a yy-M-d date, and any other case gives "".
                return new object[] { "班级名称", row[0], "班号", row[1], "选班号", row[2], "考勤状态", SafeConverter.Items.GetAtState(row[3]), "有效课时", row[4], "讲师", row[5], "上课教室", row[6],
                    "上课时间", row[7] is DateTime ? ((DateTime)row[7]).ToString("HH:mm") : "", "下课时间", row[8] is DateTime ? ((DateTime)row[8]).ToString("HH:mm") : "", "消耗学费", row[9], "到期时间", swq.Tools.GetClearTimeZone(swq.Tools.GetClearMaxTime(row[10])),
                    "剩余课时", left, "已购课时", row[11], "已上课时", row[12],
                    "课时提醒", swq.Tools.GetInt(row[13]) == 1 ? "剩余课时" + left : swq.Tools.GetInt(row[13]) == 2 && row[10] is DateTime ? "到期时间" + ((DateTime)row[10]).ToString("yy-M-d") : "" };
            }

            /// <summary>
            /// 签到通知；学员资料未勾选“签到时发短信”的不发（签退同）
            /// </summary>
            public static void Event_SignIn(int StudentID, int AttendID, string SignType, byte[] Photo, int SchoolID, int UserID)
            {
                // Both sign-in and sign-out read the same SignInSMS flag, so one student setting
                // controls both messages.
                if (swq.Tools.GetInt(db.GetValue("Student", "SignInSMS", "StudentID", StudentID)) != 1) return;
                // The event-enabled check happens inside SendEvent, after the attendance query has
                // already run.
                SendEvent(SMSEvent.签到, StudentID, AttendValues(AttendID));
            }

            /// <summary>
            /// 签到通知，SendSMS 为 false 时不发
            /// </summary>
            public static void Event_SignIn(int StudentID, int AttendID, string SignType, byte[] Photo, bool SendSMS, int SchoolID, int UserID)
            {
                // When SendSMS is true, the call is forwarded to the overload that still applies
                // the student's SignInSMS flag.
                if (SendSMS) Event_SignIn(StudentID, AttendID, SignType, Photo, SchoolID, UserID);
            }

            /// <summary>
            /// 签退通知；签到后尚未发出的签到短信先撤回
            /// </summary>
            public static void Event_SignOut(int StudentID, int AttendID, string SignType, byte[] Photo, int SchoolID, int UserID)
            {
                // Both gates are checked before anything is removed, so delayed messages are
                // withdrawn only when a sign-out message will actually follow.
                if (!swq.Web.SMSEvent(SMSEvent.签退) || swq.Tools.GetInt(db.GetValue("Student", "SignInSMS", "StudentID", StudentID)) != 1) return;
                // This runs before the sign-out message is queued, so whatever it clears for the
                // student cannot include that new message.
                db.Sending.delDelayEventSMS(StudentID);
                SendEvent(SMSEvent.签退, StudentID, AttendValues(AttendID));
            }

            /// <summary>
            /// 签到通知（刷卡机等无校区、操作员时）
            /// </summary>
            public static void Event_SignIn(int StudentID, int AttendID, string SignType)
            {
                // The school and operator are passed as 0 and there is no photo.
                Event_SignIn(StudentID, AttendID, SignType, null, 0, 0);
            }

            /// <summary>
            /// 签退通知（刷卡机等无校区、操作员时）
            /// </summary>
            public static void Event_SignOut(int StudentID, int AttendID, string SignType)
            {
                // The school and operator are passed as 0 and there is no photo.
                Event_SignOut(StudentID, AttendID, SignType, null, 0, 0);
            }

            /// <summary>
            /// 学员注册（录入学员信息后）通知
            /// </summary>
            public static void Event_Reg(int StudentID, int SchoolID, int UserID)
            {
                // No variable pairs are passed, so only {时间} is filled in the registration text.
                SendEvent(SMSEvent.录入学员信息后, StudentID);
            }

            /// <summary>
            /// 选班通知，返回是否已排队
            /// </summary>
            public static bool Event_StuClass(int ClassID, int StudentID)
            {
                // The school and operator are passed as 0.
                return Event_StuClass(ClassID, StudentID, 0, 0);
            }

            /// <summary>
            /// 选班通知，返回是否已排队
            /// </summary>
            public static bool Event_StuClass(int ClassID, int StudentID, int SchoolID, int UserID)
            {
                // Six class columns are read by position: name, teacher, start date, timetable
                // rule, classroom and campus.
                System.Collections.Generic.List<object> c = db.GetValues("Class", "ClassName, TeacherName, StartDate, TimeRule, ClassroomName, SchoolName", "ClassID", ClassID);
                // If the class row is missing, only the class number is filled, and the message is
                // still queued.
                if (c == null || c.Count < 6) return SendEvent(SMSEvent.录入选班信息后, StudentID, "班号", ClassID);
                // The start date is shown as a date alone when its time is midnight. The same text
                // fills both 开班日期 and 开课时间.
                string start = swq.Tools.GetClearTimeZone(c[2]);
                // The classroom fills two names, 上课教室 and 教室, so templates may use either
                // placeholder.
                return SendEvent(SMSEvent.录入选班信息后, StudentID, "班级名称", c[0], "班号", ClassID, "讲师", c[1], "开班日期", start, "开课时间", start,
                    "上课规律", c[3], "上课教室", c[4], "教室", c[4], "上课校区", c[5]);
            }

            /// <summary>
            /// 充值通知
            /// </summary>
            public static void Event_Payment(int PaymentID, string PayType, string PayMethod, decimal Money, int StudentID)
            {
                // The school and operator are passed as 0.
                Event_Payment(PaymentID, PayType, PayMethod, Money, StudentID, 0, 0);
            }

            /// <summary>
            /// 充值通知
            /// </summary>
            public static void Event_Payment(int PaymentID, string PayType, string PayMethod, decimal Money, int StudentID, int SchoolID, int UserID)
            {
                // The amount is formatted with "0.##", so 100.50 becomes "100.5" and 100 becomes
                // "100".
                SendEvent(SMSEvent.录入充值信息后, StudentID, "付款方式", PayMethod, "类型", PayType, "金额", Money.ToString("0.##"));
            }

            /// <summary>
            /// 消费通知，返回是否已排队
            /// </summary>
            public static bool Event_Bill(long BillID, decimal TotalPay, decimal Discount, decimal Payables, int StudentID)
            {
                // The school and operator are passed as 0.
                return Event_Bill(BillID, TotalPay, Discount, Payables, StudentID, 0, 0);
            }

            /// <summary>
            /// 消费通知，返回是否已排队
            /// </summary>
            public static bool Event_Bill(long BillID, decimal TotalPay, decimal Discount, decimal Payables, int StudentID, int SchoolID, int UserID)
            {
                // All three amounts use "0.##". The bill number is turned into text by SendEvent
                // through Convert.ToString.
                return SendEvent(SMSEvent.录入消费信息后, StudentID, "单号", BillID, "应扣金额", TotalPay.ToString("0.##"), "优惠金额", Discount.ToString("0.##"), "实扣金额", Payables.ToString("0.##"));
            }
            #endregion

            #region 直接发送
            /// <summary>
            /// 给学员排队一条短信（立即发送）
            /// </summary>
            public static void Send_Student(int StudentID, string Content)
            {
                // A delay of 0 and an event id of 0 mark this as an immediate message that is not
                // tied to any event.
                db.Sending.Send(StudentID, Content, 0, 0);
            }

            /// <summary>
            /// 给手机号排队一条验证码短信
            /// </summary>
            public static void Send_VCode(string Phone, int Code)
            {
                // This goes straight to InsertSendingTran with StudentID 0 and the phone number
                // itself, because a verification code may go to a number that belongs to no
                // student. The queue time includes seconds.
                db.Sending.InsertSendingTran(0, "", Phone, "验证码：" + Code, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 1, 1, 1, 0, "系统", 0);
            }
            #endregion

            #region 微信
            /// <summary>
            /// 把一条消息体放入 wx_Sending 队列（清除“有待发消息”的缓存），由微信时钟发出；MsgType 为提醒类型（wx_Remind 的 RemindID，发送日志按它筛选）
            /// </summary>
            static void QueueJson(int StudentID, int UserID, string Json, int MsgType = 0)
            {
                // All values are sent as typed OleDb parameters. DateAndTime records the moment
                // the message was queued, not when it is sent.
                pi.db.exc("insert into wx_Sending (StudentID, UserID, Json, DateAndTime, MsgType) values (@StudentID, @UserID, @Json, @DateAndTime, @MsgType)", true,
                    pi.db.Param("@StudentID", OleDbType.Integer, StudentID),
                    pi.db.Param("@UserID", OleDbType.Integer, UserID),
                    pi.db.Param("@Json", OleDbType.VarWChar, Json),
                    pi.db.Param("@DateAndTime", OleDbType.Date, DateTime.Now),
                    pi.db.Param("@MsgType", OleDbType.Integer, MsgType));
                // The cache entry is dropped only after the insert, so the next check rebuilds it
                // and sees the new row.
                swq.Cache.RemoveCache("caPushWX");
            }

            /// <summary>
            /// 给学员排队一条模板消息；学员未绑定公众号时不排队，返回是否已排队
            /// </summary>
            static bool QueueStudent(int StudentID, string TemplateID, string First, string Keyword1, string Keyword2, string Keyword3, string Keyword4, string Remark)
            {
                // The open id found by the bind check is not needed here, because PublicJson
                // receives the student id itself.
                string touser;
                // An unbound student makes the caller get false, and nothing is written.
                if (!weixinAPI.MBMsg.IsBind(out touser, StudentID)) return false;
                // UserID is 0 and MsgType takes its default of 0, so this row counts as no
                // reminder type in the send log.
                QueueJson(StudentID, 0, weixinAPI.MBMsg.PublicJson(true, "", StudentID, TemplateID, First, Keyword1, Keyword2, Keyword3, Keyword4, Remark));
                // Returning true only means that the message was queued.
                return true;
            }

            /// <summary>
            /// 公众号群发通知：按提醒类型（wx_Remind）的模板给表中每个已绑定公众号的学员（StudentID 列）排队一条模板消息，
            /// 开头、结尾取提醒的设置，关键词 1–5 为所填的（空时取提醒的设置），其中的变量按该学员填入；
            /// SendSMS 为 true 时同时排队一条短信
            /// </summary>
            public static void Send_PublicAnn(DataTable dt, int RemindID, string Keyword1, string Keyword2, string Keyword3, string Keyword4, string Keyword5, string Content, int ClassID, int SchoolID, int UserID, int MsgID, bool SendSMS)
            {
                // The template id is read once for the whole table. If no row is found,
                // Convert.ToString gives an empty template id for every message.
                object templateId = pi.db.getValue("select template_id from wx_Remind where RemindID = @RemindID", true,
                    pi.db.Param("@RemindID", OleDbType.Integer, RemindID));
                // The SMS tail joins Keyword5 and Content with a space when Keyword5 is filled,
                // and is Content alone otherwise.
                string remark = string.IsNullOrEmpty(Keyword5) ? Content : Keyword5 + " " + Content;
                // Each row is handled on its own. A row without WeChat binding can still get an
                // SMS.
                foreach (DataRow dr in dt.Rows)
                {
                    // A missing or non-numeric StudentID becomes 0.
                    int sid = swq.Tools.GetInt(dr["StudentID"]);
                    string touser;
                    // Only bound students get a template message, and the open id comes from this
                    // check.
                    if (weixinAPI.MBMsg.IsBind(out touser, sid))
                    {
                        weixinAPI.MBMsg.Info info = new weixinAPI.MBMsg.Info { touser = touser, template_id = Convert.ToString(templateId), url = "", topcolor = "#000000" };
                        // Template.Replace builds the data fields for this student, so
                        // placeholders in the keywords take per-student values.
                        info.data = weixinAPI.Template.Replace(RemindID, WXDataField.DataType.Student, sid, Keyword1, Keyword2, Keyword3, Keyword4, Keyword5, Content);
                        // RemindID is stored as MsgType, which lets the send log filter messages
                        // by reminder.
                        QueueJson(sid, UserID, weixinAPI.GetMsgJson(info), RemindID);
                    }
                    // The SMS does not depend on WeChat binding. Keyword1 "停课", Keyword5 "" and
                    // Content "明日" give the text "停课 明日".
                    if (SendSMS) Send_Student(sid, Keyword1 + " " + remark);
                }
            }

            /// <summary>
            /// 微信通知：消息体放入 wx_Sending 队列，由微信时钟发出
            /// </summary>
            public static class WeiXin
            {
                /// <summary>
                /// 给学员发微信通知（学员未绑定公众号时不发）；First 中的“{姓名}”换成学员姓名
                /// </summary>
                public static void Send_MsgToStudent(string Title, string First, string Msg, int StudentID, int SchoolID, int UserID)
                {
                    // The name is put in before the bind check, so the lookup also runs for
                    // students who are not bound.
                    First = First.Replace("{姓名}", Convert.ToString(db.GetValue("Student", "StudentName", "StudentID", StudentID)));
                    // The template id is left empty. Keyword1 is the title, Keyword2 is the
                    // message and Keyword3 is the current time to the minute.
                    QueueStudent(StudentID, "", First, Title, Msg, DateTime.Now.ToString("yyyy-MM-dd HH:mm"), "", "");
                }

                /// <summary>
                /// 给老师（用户）发微信通知，同学员的模板消息，发往老师绑定的公众号（未绑定时不发）；First 中的“{姓名}”换成老师姓名
                /// </summary>
                public static void Send_MsgToUser(string Title, string First, string Msg, int ToUserID, int SchoolID, int UserID)
                {
                    // The bind check comes first, so an unbound user causes no name lookup and no
                    // queue row.
                    string touser;
                    if (!weixinAPI.MBMsg.IsUserBind(out touser, ToUserID)) return;
                    // {姓名} becomes the user's TrueName. A missing user gives an empty string.
                    First = First.Replace("{姓名}", Convert.ToString(db.GetValue("Users", "TrueName", "UserID", ToUserID)));
                    // The first argument is false and the student id is 0, so the JSON is built
                    // with placeholders that are filled in below.
                    string json = weixinAPI.MBMsg.PublicJson(false, "", 0, "", First, Title, Msg, DateTime.Now.ToString("yyyy-MM-dd HH:mm"), "", "");
                    // {OPENID} is replaced with the user's open id, {TEMPID} is cleared, and the
                    // row is queued under ToUserID with StudentID 0.
                    QueueJson(0, ToUserID, json.Replace("{OPENID}", touser).Replace("{TEMPID}", ""));
                }
            }
            #endregion
        }
    }
}
