/*
 * Drives the running site over HTTP to check the sign-in web service for card swipes, the staff
 * sign-in sheet, the student attendance analysis, the student mobile portal, the message queue
 * pages and SMS to students. Each test writes its rows directly with site.Sql, calls pages or
 * webapi endpoints through a SiteClient, and then asserts on the response body or on the rows that
 * result. ServiceTests shares one SiteFixture across its tests. SignInModeETests and
 * SmsServiceTests reuse the static Seed and WithConfig helpers to start their own site after
 * editing Web.config. All three classes sit in the "swq" collection, so xUnit runs them one after
 * another instead of in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 考勤终端的签到服务、学员手机自助、微信消息管理，经 HTTP 访问启动的站点。
    /// </summary>
    [Collection("swq")]
    public class ServiceTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// Shared by every test in this class, so rows written by one test stay in the database for
        /// the later ones; that is why each test uses its own card numbers, phones and IDs.
        /// </summary>
        private readonly SiteFixture site;
        /// <summary>
        /// Static, so each Seed call from any test class moves it on; the first seeded class gets
        /// ClassID 20269001, the next 20269002, and so on.
        /// </summary>
        private static int classNo = 20269000;

        public ServiceTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// 一名学员（刷卡号 card、手机 phone、密码 pw1）报一个 10 课时的班，班上有一节 10 分钟前开始的 2 课时的课；
        /// 返回学号、选班号、课次号
        /// </summary>
        private long[] Seed(string name, string card, string phone)
        {
            // Passes this class's shared fixture to the static overload, which SmsServiceTests
            // also calls with its own site.
            return Seed(site, name, card, phone);
        }

        internal static long[] Seed(SiteFixture site, string name, string card, string phone)
        {
            // Pre-increment, so the counter is moved on before its value is used as the new
            // ClassID.
            int classID = ++classNo;
            // 课在今天开始（刚过零点时从零点起）
            DateTime from = DateTime.Now.AddMinutes(-10) < DateTime.Today ? DateTime.Today : DateTime.Now.AddMinutes(-10);
            // Example: at 00:05, now minus 10 minutes is 23:55 of the day before, so the start is
            // clamped to today's 00:00 and the end is 00:55. Either way the lesson is running at
            // the moment of the call.
            string start = from.ToString("yyyy-MM-dd HH:mm:ss"), end = DateTime.Now.AddMinutes(50).ToString("yyyy-MM-dd HH:mm:ss");
            // A classroom is created only when the table is empty. The next line then takes the
            // highest ClassroomID, which may belong to an older row.
            if ((long)site.Sql("select count(*) from Classroom") == 0) site.Sql("insert into Classroom (ClassroomName, SchoolID) values ('一号教室', 1)");
            // Unlike later rows, the Class insert names the classroom directly. That insert needs
            // this ID.
            long room = (long)site.Sql("select max(ClassroomID) from Classroom");
            // The class holds 10 lessons. The StuClass row below also buys 10, and the SMS test
            // works out the remaining lessons from that.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassroomID, ClassroomName, Lessons, SchoolID, SchoolName) values (" + classID + ", '钢琴" + classID + "班', 0, '钢琴', " + room + ", '一号教室', 10, 1, '总校')");
            // The plain 'pw1' stored here is what the mobile login tests post as the password.
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName, SignInID, Phone, Password) values ('" + name + "', 1, '总校', '" + card + "', '" + phone + "', 'pw1')");
            // Reads back the highest StudentID and treats it as the row just inserted; the
            // StuClass and LessonTime rows below are read back the same way.
            long student = (long)site.Sql("select max(StudentID) from Student");
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, ScStateID, QType, Lessons, DateAndTime, SchoolID, SchoolName) values (" + student + ", '" + name + "', " + classID + ", '钢琴班', 1, 1, 10, '2026-01-01', 1, '总校')");
            long stuClass = (long)site.Sql("select max(StuClassID) from StuClass");
            // The lesson counts 2 lessons. After a successful swipe the sign-in test expects
            // CourseProgress 2 from this value.
            site.Sql("insert into LessonTime (ClassID, StartDate, EndDate, Lessons, ClassroomID) values (" + classID + ", '" + start + "', '" + end + "', 2, " + room + ")");
            long lesson = (long)site.Sql("select max(LessonTimeID) from LessonTime");
            // Order matters to callers: s[0] is the student, s[1] the enrolment row, s[2] the
            // lesson.
            return new long[] { student, stuClass, lesson };
        }

        /// <summary>
        /// 以 HTTP POST 调用站点的 Web 服务方法
        /// </summary>
        private string Call(SiteClient c, string method, Dictionary<string, string> args)
        {
            // method carries both the service and the operation, e.g. "SignIn.asmx/StartSignIn".
            c.Url = "http://127.0.0.1:" + site.Port + "/webapi/" + method;
            c.Body = "";
            return c.Post(args);
        }

        internal static string WebConfigPath()
        {
            // Resolves the site's source Web.config through the fixture. WithConfig edits this
            // file and restores it afterwards.
            return SiteFixture.Src("Web.config");
        }

        /// <summary>
        /// 以 edit 改过的 Web.config 启动自己的站点运行 test，之后复原 Web.config（Web.config 一改，Mono 的主机就重启运行中的站点，故改好再启动）
        /// </summary>
        internal static void WithConfig(Func<string, string> edit, Action<SiteFixture> test)
        {
            string config = WebConfigPath();
            // The untouched text is kept so the finally block can write it back.
            string old = File.ReadAllText(config);
            File.WriteAllText(config, edit(old));
            try
            {
                // The site is disposed at the end of the using block, before the finally block
                // restores the file.
                using (SiteFixture site = new SiteFixture()) test(site);
            }
            finally
            {
                // Runs even when the test throws, so a failed test does not leave the edited
                // config for later tests.
                File.WriteAllText(config, old);
            }
        }

        [Fact]
        public void Card_swipe_on_the_sign_in_service_writes_the_attendance_of_the_current_lesson()
        {
            long[] s = Seed("刷卡生", "80001234", "13800000001");
            // The terminal login below sends the MD5 of this password, not the plain text.
            site.Sql("update School set HardwarePwd = 'hw123' where SchoolID = 1");
            SiteClient c = new SiteClient(site);

            string r = Call(c, "SignIn.asmx/SchoolLogin", new Dictionary<string, string> { { "SchoolID", "1" }, { "Password", SiteClient.Md5("wrong") }, { "Params", "" }, { "Version", "1" } });
            // The URL is added to the searched text so a failed assertion shows which endpoint
            // answered.
            Assert.Contains("-1002</int>", c.Url + " " + r);
            Assert.Contains(">1</int>", Call(c, "SignIn.asmx/SchoolLogin", new Dictionary<string, string> { { "SchoolID", "1" }, { "Password", SiteClient.Md5("hw123") }, { "Params", "" }, { "Version", "1" } }));

            // An empty dateAndTime leaves the swipe time to the service, unlike the staff tests,
            // which send an explicit time.
            r = Call(c, "SignIn.asmx/StartSignIn", new Dictionary<string, string> { { "id", "80001234" }, { "dateAndTime", "" }, { "sms", "false" }, { "classType", "-1" } });
            Assert.Contains("<ReturnNum>1</ReturnNum>", r);
            Assert.Contains("<Name>刷卡生</Name>", r);
            // 刷卡的时间记为签到时间（方式 4 据此判断签退）
            Assert.Equal(1L, site.Sql("select count(*) from Attend where StuClassID = " + s[1] + " and LessonTimeID = " + s[2] + " and SignOn is not null"));
            // Progress rises by the 2 lessons of the seeded lesson, from nothing to 2.
            Assert.Equal(2m, Convert.ToDecimal(site.Sql("select CourseProgress from StuClass where StuClassID = " + s[1])));

            // 同一节课再刷：已签到，不再写考勤
            r = Call(c, "SignIn.asmx/StartSignIn", new Dictionary<string, string> { { "id", "80001234" }, { "dateAndTime", "" }, { "sms", "false" }, { "classType", "-1" } });
            // A repeat swipe for the same lesson answers 2, and the next check shows the
            // attendance count staying at 1.
            Assert.Contains("<ReturnNum>2</ReturnNum>", r);
            Assert.Equal(1L, site.Sql("select count(*) from Attend where StuClassID = " + s[1]));
            // 不认识的卡
            Assert.Contains("<ReturnNum>-1</ReturnNum>", Call(c, "SignIn.asmx/StartSignIn", new Dictionary<string, string> { { "id", "99999999" }, { "dateAndTime", "" }, { "sms", "false" }, { "classType", "-1" } }));
        }

        [Fact]
        public void Card_swipe_of_a_card_number_with_letters_finds_the_student()
        {
            // The student gets a fixed ID so the response can be matched on it; the card number
            // mixes letters and digits.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, SignInID) values (22600001, '字母卡生', 1, '总校', 'E2260A01')");
            site.Sql("update School set HardwarePwd = 'hw123' where SchoolID = 1");
            SiteClient c = new SiteClient(site);
            Call(c, "SignIn.asmx/SchoolLogin", new Dictionary<string, string> { { "SchoolID", "1" }, { "Password", SiteClient.Md5("hw123") }, { "Params", "" }, { "Version", "1" } });
            // 卡号带字母，与前台刷卡签到（Mobile/Teacher/IDSignIn）一样按学员的签到卡号找到学员
            Assert.Contains("<StudentID>22600001</StudentID>", Call(c, "SignIn.asmx/StartSignIn", new Dictionary<string, string> { { "id", "E2260A01" }, { "dateAndTime", "" }, { "sms", "false" }, { "classType", "-1" } }));
        }

        [Fact]
        public void Staff_card_swipe_shows_on_the_staff_sign_in_sheet_of_the_month()
        {
            // A Users row with its own card number, so the swipe resolves to an employee rather
            // than a student.
            site.Sql("insert into Users (UserName, TrueName, Password, SignInID, SchoolID, SchoolName, LockState) values ('kq1', '考勤员', 'x', '90001111', 1, '总校', 1)");
            site.Sql("update School set HardwarePwd = 'hw123' where SchoolID = 1");
            SiteClient c = new SiteClient(site);
            Call(c, "SignIn.asmx/SchoolLogin", new Dictionary<string, string> { { "SchoolID", "1" }, { "Password", SiteClient.Md5("hw123") }, { "Params", "" }, { "Version", "1" } });
            // The swipe time is sent explicitly as today 08:05, which the sheet must later show in
            // its morning column.
            Assert.Contains("<IsEmp>true</IsEmp>", Call(c, "SignIn.asmx/StartSignIn", new Dictionary<string, string> { { "id", "90001111" }, { "dateAndTime", DateTime.Today.AddHours(8).AddMinutes(5).ToString("yyyy-MM-dd HH:mm:ss") }, { "sms", "false" }, { "classType", "-1" } }));

            // 员工签到表按月列出员工与刷卡时间（考勤行自带的姓名列为空）
            c.Login("admin", "admin");
            // No date parameter is given, so the sheet is expected to cover the current month,
            // which holds today's 08:05 swipe.
            c.Get("Personnel/UserSignIn.aspx");
            Assert.Contains("考勤员(", c.Body);
            Assert.Contains("<div class='am'>08:05<br />", c.Body);
        }

        [Fact]
        public void Staff_card_swipe_of_an_evening_is_kept_as_the_night_time()
        {
            site.Sql("insert into Users (UserName, TrueName, Password, SignInID, SchoolID, SchoolName, LockState) values ('kq2', '晚班员', 'x', '90002222', 1, '总校', 1)");
            site.Sql("update School set HardwarePwd = 'hw123' where SchoolID = 1");
            SiteClient c = new SiteClient(site);
            Call(c, "SignIn.asmx/SchoolLogin", new Dictionary<string, string> { { "SchoolID", "1" }, { "Password", SiteClient.Md5("hw123") }, { "Params", "" }, { "Version", "1" } });
            // 终端送来的刷卡时间（明天 19:30）按它自己的钟点归入晚上，不看服务器此刻的时间
            DateTime t = DateTime.Today.AddDays(1).AddHours(19).AddMinutes(30);
            // The swipe is dated tomorrow, and the service's answer is checked before the sheet is
            // read.
            Assert.Contains("<ReturnNum>1</ReturnNum>", Call(c, "SignIn.asmx/StartSignIn", new Dictionary<string, string> { { "id", "90002222" }, { "dateAndTime", t.ToString("yyyy-MM-dd HH:mm:ss") }, { "sms", "false" }, { "classType", "-1" } }));
            c.Login("admin", "admin");
            // The date parameter picks the month of the swipe; without it, a test run on the last
            // day of a month would look at the wrong month.
            c.Get("Personnel/UserSignIn.aspx?DateAndTime=" + t.ToString("yyyy-MM-dd"));
            Assert.Contains("<div class='night'>19:30<br />", c.Body);
        }

        [Fact]
        public void Student_attendance_analysis_lists_todays_lesson_under_its_class_and_lesson_numbers()
        {
            long[] s = Seed("考勤分析生", "80001235", "13800000004");
            // The ClassID is read back from the enrolment because Seed does not return it.
            long classID = Convert.ToInt64(site.Sql("select ClassID from StuClass where StuClassID = " + s[1]));
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The assertion that follows strips all whitespace from the page, so the header cells
            // and the data cells are matched as one continuous string.
            c.Get("Admin_Tools/ShowStudentAttend.aspx?StudentID=" + s[0]);
            // 表头依次为“班号”“排课号”
            Assert.Matches("<td>班号</td><td>排课号</td>.*<td>" + classID + "</td><td>" + s[2] + "</td>", System.Text.RegularExpressions.Regex.Replace(c.Body, "\\s+", ""));
        }

        [Fact]
        public void Student_signs_in_on_the_mobile_portal_sees_the_open_bill_and_changes_the_password()
        {
            long[] s = Seed("自助生", "80009012", "13800000003");
            // An open bill of 900 with 100 paid, which the bill page must list by its BillID.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Payables, Payed) values (2026121300001, " + s[0] + ", '自助生', '2026-12-13', 900, 100)");
            SiteClient c = new SiteClient(site);
            c.Get("Mobile/Login.aspx");
            // The login type field is posted as 2 with the student ID as the user name; c.Code()
            // supplies the validation code the page shows.
            c.Post(new Dictionary<string, string> { { "hfdLoginType", "2" }, { "tbxUserName", s[0].ToString() }, { "tbxPassword", "pw1" }, { "ValidateCode1$tbxValidateNum", c.Code() }, { "btnPost", "登 录" } });
            Assert.EndsWith("/Mobile/Student/index.aspx", c.Url);
            Assert.Contains("自助生", c.Body);

            c.Get("Mobile/Student/StuBill.aspx");
            Assert.Contains("2026121300001", c.Body);

            c.Get("Mobile/Student/Password.aspx");
            c.Post(new Dictionary<string, string> { { "tbxOldPassword", "pw1" }, { "tbxPassword", "pw2" }, { "tbxPassword2", "pw2" }, { "btnPost", "保 存" } });
            // The new password is stored as plain text, just as Seed stored 'pw1'.
            Assert.Equal("pw2", site.Sql("select Password from Student where StudentID = " + s[0]));
            // 新密码写入 Cookie，仍在登录中
            c.Get("Mobile/Student/index.aspx");
            // Reloading the index after the change checks that the session survives the new
            // password.
            Assert.Contains("自助生", c.Body);
        }

        [Fact]
        public void Student_live_lesson_page_takes_the_live_address_of_the_lessons_teacher()
        {
            long[] s = Seed("直播生", "80009013", "13800000013");
            // 已结束的课，老师（员工 1）在员工档案中填了直播地址
            site.Sql("update LessonTime set TeacherID = 1, StartDate = '2026-03-02 08:00:00', EndDate = '2026-03-02 09:30:00' where LessonTimeID = " + s[2]);
            // The live address is set on staff member 1, the TeacherID just given to the lesson.
            site.Sql("update Users set LiveBroadcast = 'http://127.0.0.1/live/1' where UserID = 1");
            SiteClient c = new SiteClient(site);
            c.Get("Mobile/Login.aspx");
            c.Post(new Dictionary<string, string> { { "hfdLoginType", "2" }, { "tbxUserName", s[0].ToString() }, { "tbxPassword", "pw1" }, { "ValidateCode1$tbxValidateNum", c.Code() }, { "btnPost", "登 录" } });
            // The page is opened with type=1 for the seeded lesson and enrolment; because the
            // lesson is in the past, it must answer that the broadcast has ended.
            c.Get("Mobile/Student/video.aspx?type=1&id=" + s[2] + "&stuclassid=" + s[1]);
            Assert.Contains("直播已结束。", c.Body);
        }

        [Fact]
        public void WeChat_queue_is_listed_and_cleared_and_the_send_log_is_shown()
        {
            // One queued message whose JSON holds a recognisable recipient, so the list and its
            // clearing can be checked by that text.
            site.Sql("insert into wx_Sending (StudentID, UserID, Json, Errors, ErrMsg, DateAndTime) values (1, 1, '{\"touser\":\"o-queued\"}', 1, '超时', '2026-12-13 09:00:00')");
            site.Sql("insert into wx_SendLog (msgID, StudentID, UserID, Json, Result, Msg, SendTime) values (7, 1, 1, '{}', 1, 'msgid-sent-7', '2026-12-13 10:00:00')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");

            c.Get("weixin/sending.aspx");
            Assert.Contains("o-queued", c.Body);
            // The clear button posts back to the same page. The next assertions check both the
            // table and the redisplayed body.
            c.Post(new Dictionary<string, string> { { "btnClear", "全部删除" } });
            Assert.Equal(0L, site.Sql("select count(*) from wx_Sending"));
            Assert.DoesNotContain("o-queued", c.Body);

            c.Get("weixin/sendlog.aspx");
            // The log row is found by its Msg text.
            Assert.Contains("msgid-sent-7", c.Body);
        }
    }

    /// <summary>
    /// 签到方式 E（Web.config 的 StuSignMode 为 4，基础参数所写）：改好再启动自己的站点，测试后复原（见 SmsServiceTests）。
    /// </summary>
    [Collection("swq")]
    public class SignInModeETests
    {
        [Fact]
        public void Card_swipe_for_a_lesson_that_cannot_be_paid_reports_no_pay()
        {
            // Adds the StuSignMode key as the first entry of appSettings before the site starts.
            ServiceTests.WithConfig(old => old.Replace("<appSettings>", "<appSettings><add key=\"StuSignMode\" value=\"4\" />"), site =>
            {
                // 今天下午 14:00 的一节课，学员没有课时包，钱包余额 0 付不起 100 元一节；14:05 刷卡
                string day = DateTime.Today.ToString("yyyy-MM-dd ");
                // Every row in this test uses the same fixed ID, so the lesson and attendance
                // checks can name it directly.
                site.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID) values (21590095, '欠费教室', 1)");
                site.Sql("insert into Class (ClassID, ClassName, CourseID, ClassroomID, Lessons, SchoolID, SchoolName) values (21590095, '欠费班', 0, 21590095, 10, 1, '总校')");
                site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, SignInID) values (21590095, '欠费生', 1, '总校', '21590095')");
                // No lessons have been used and the unit price is 100; with a wallet of 0 the
                // lesson cannot be paid.
                site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, QType, Lessons, CourseProgress, UnitPrice, DateAndTime, SchoolID, SchoolName) values (21590095, 21590095, '欠费生', 21590095, '欠费班', 1, 1, 10, 0, 100, '2026-01-01', 1, '总校')");
                // The lesson runs from 14:00 to 15:00 today with 1 lesson, so the 14:05 swipe
                // falls inside it.
                site.Sql("insert into LessonTime (LessonTimeID, ClassID, StartDate, EndDate, Lessons, TeacherID, LessonType, ClassroomID) values (21590095, 21590095, '" + day + "14:00:00', '" + day + "15:00:00', 1, 1, 1, 21590095)");
                site.Sql("update School set HardwarePwd = 'hw123' where SchoolID = 1");
                SiteClient c = new SiteClient(site);
                // The URL is set by hand because Call is a private instance method of
                // ServiceTests.
                c.Url = "http://127.0.0.1:" + site.Port + "/webapi/SignIn.asmx/SchoolLogin";
                c.Post(new Dictionary<string, string> { { "SchoolID", "1" }, { "Password", SiteClient.Md5("hw123") }, { "Params", "" }, { "Version", "1" } });
                c.Url = "http://127.0.0.1:" + site.Port + "/webapi/SignIn.asmx/StartSignIn";
                c.Post(new Dictionary<string, string> { { "id", "21590095" }, { "dateAndTime", day + "14:05:00" }, { "sms", "false" }, { "classType", "-1" } });
                // 未扣费、未记考勤：答 NoPay（10），不答签到成功（1）
                Assert.Contains("<ReturnNum>10</ReturnNum>", c.Body);
                // No attendance row may exist for the lesson after the refused swipe.
                Assert.Equal(0L, site.Sql("select count(*) from Attend where LessonTimeID = 21590095"));
            });
        }
    }

    /// <summary>
    /// 给学员发短信。短信开关在站点的 Web.config 中：Web.config 一改，Mono 的主机就重启运行中的站点，重启时站点
    /// 可能停住，故本测试改好 Web.config 再启动自己的站点，测试后复原；与别的写 Web.config 的测试不并行。
    /// </summary>
    [Collection("swq")]
    public class SmsServiceTests
    {
        [Fact]
        public void Sms_to_the_students_of_a_lesson_is_queued_with_each_students_values()
        {
            // 开着短信启动站点（Web.config 的 SMSState，短信帐户页所写）
            ServiceTests.WithConfig(old => old.Replace("<add key=\"SMSState\" value=\"false\" />", "<add key=\"SMSState\" value=\"1\" />"), site =>
            {
                // Seeds through this test's own site; classNo is shared with ServiceTests, so the
                // ClassID differs from theirs.
                long[] s = ServiceTests.Seed(site, "短信生", "80005678", "13800000002");
                // The attendance holds the remark that the template variable for class performance
                // must pick up.
                site.Sql("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons, Remark) values (" + s[2] + ", " + s[1] + ", 1, 2, '认真')");
                // With 10 lessons bought and 2 used, the remaining-lessons variable is expected to
                // give 8.
                site.Sql("update StuClass set CourseProgress = 2 where StuClassID = " + s[1]);
                SiteClient c = new SiteClient(site);
                c.Login("admin", "admin");
                // The account page is expected to offer the stop action, showing that the edited
                // SMSState is in force.
                Assert.Contains("停止", c.Get("SMS/sys_Account_perform.aspx"));

                string page = "SMS/SendHighToStudent.aspx?action=attend&StuClassID=" + s[1] + "&LessonTimeID=" + s[2];
                Assert.Contains("短信生", c.Get(page));
                c.Post(new Dictionary<string, string> { { "tbxContent", "{姓名}同学，剩余课时{剩余课时}，课堂表现：{课堂表现}。" }, { "ddlUserLevel", "1" }, { "ddlGangway", "2" }, { "btnPost", "发 送" } });
                // The result message comes back escaped inside the redirect URL, so it is
                // unescaped before matching.
                Assert.Contains("成功提交1条短信进入待发队列。", Uri.UnescapeDataString(c.Url));
                Assert.Equal("短信生同学，剩余课时8，课堂表现：认真。", site.Sql("select Content from Sending where TargetNo = '13800000002'"));
                // The queued row's ClientID is the student's ID.
                Assert.Equal(s[0], Convert.ToInt64(site.Sql("select ClientID from Sending where TargetNo = '13800000002'")));

                // 模板中不是数据列的变量不受理
                c.Get(page);
                c.Post(new Dictionary<string, string> { { "tbxContent", "{生日}快乐" }, { "ddlUserLevel", "1" }, { "ddlGangway", "2" }, { "btnPost", "发 送" } });
                // The count stays at 1: the unknown variable queues nothing.
                Assert.Equal(1L, site.Sql("select count(*) from Sending where TargetNo = '13800000002'"));
                // 页面发送时填入的系统变量{日期时间}受理
                c.Get(page);
                c.Post(new Dictionary<string, string> { { "tbxContent", "{姓名}于{日期时间}" }, { "ddlUserLevel", "1" }, { "ddlGangway", "2" }, { "btnPost", "发 送" } });
                // Matched by prefix with the current year, since the exact time filled in for the
                // variable is not known to the test.
                Assert.Equal(1L, site.Sql("select count(*) from Sending where Content like '短信生于" + DateTime.Now.Year + "%'"));
            });
        }
    }
}
