/*
 * Exercises the site's web services and mobile pages over HTTP against the site run by the shared
 * SiteFixture, and the Student data methods directly against a freshly created core database. Each
 * WebApiTests case builds its own SiteClient, either points Url at an .asmx method or requests
 * pages by relative path, posts form fields, and checks the returned XML or HTML. It then reads
 * the database through site.Sql to confirm the side effect. Cases that need a signed-in student
 * seed one with ServiceTests.Seed and log in on the mobile login page. Because the site is shared
 * by the whole class, the counts filter by the IDs or names each case seeded, except the Sending
 * count, which expects the whole queue to be empty. WebApiDbTests resets the database with
 * CoreDatabase.NewDatabase before inserting its own rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using VELLEREN;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 员工经 webapi/GetLoginKey.asmx 取手机端的登录会话、学员在手机端请假、看通告，经 HTTP 访问启动的站点
    /// </summary>
    public class WebApiTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;

        public WebApiTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void App_session_is_created_for_the_right_password_and_counted_down_for_a_wrong_one()
        {
            // CreateSession takes UID, a blank UserName and the password. With the right password
            // the XML reply holds OK, an autologin link carrying uid and key, and the user's
            // display name; the ampersand in the link appears as &amp; because the reply is XML.
            SiteClient c = new SiteClient(site);
            c.Url = "http://127.0.0.1:" + site.Port + "/webapi/GetLoginKey.asmx/CreateSession";
            string ok = c.Post(new Dictionary<string, string> { { "UID", "1" }, { "UserName", "" }, { "Password", "admin" } });
            Assert.Contains("<string>OK</string>", ok);
            Assert.Contains("autologin.aspx?uid=1&amp;key=", ok);
            Assert.Contains("<string>系统管理员</string>", ok);

            // A wrong password yields NO together with the value 4, which the test's name
            // describes as a count that goes down with each wrong attempt.
            string no = c.Post(new Dictionary<string, string> { { "UID", "1" }, { "UserName", "" }, { "Password", "wrong" } });
            Assert.Contains("<string>NO</string>", no);
            Assert.Contains("<string>4</string>", no);
        }


        [Fact]
        public void Student_leave_page_lists_the_class_teacher_and_coming_lessons_and_keeps_the_leave_limit()
        {
            // The test uses s[0] as the student ID (it is also the mobile login name) and s[1] as
            // the StuClassID.
            long[] s = ServiceTests.Seed(site, "请假生", "80009101", "13800000101");
            long classID = Convert.ToInt64(site.Sql("select ClassID from StuClass where StuClassID = " + s[1]));
            // Giving the class teacher UserID 1 is what makes the administrator's name appear on
            // the leave page.
            site.Sql("update Class set TeacherID = 1, TeacherName = '系统管理员' where ClassID = " + classID);
            // The lesson runs tomorrow from 09:00 to 10:00. The Replace call only touches the time
            // part, because month and day digits are followed by '-' or ' ', never ':'. For
            // example, a date written as 09-09 09:00:00 becomes 09-09 10:00:00.
            string start = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd 09:00:00");
            site.Sql("insert into LessonTime (ClassID, StartDate, EndDate, Lessons, ClassroomID) values (" + classID + ", '" + start + "', '" + start.Replace("09:", "10:") + "', 2, 1)");
            // The newest LessonTimeID is the row just inserted, and the dropdown on the leave page
            // is expected to offer it.
            long lesson = (long)site.Sql("select max(LessonTimeID) from LessonTime");
            SiteClient c = new SiteClient(site);
            // The login page is fetched first so that the following post carries its form state.
            // Code() fills the validation-number field, and login type 2 with the student ID and
            // password pw1 signs the seeded student in.
            c.Get("Mobile/Login.aspx");
            c.Post(new Dictionary<string, string> { { "hfdLoginType", "2" }, { "tbxUserName", s[0].ToString() }, { "tbxPassword", "pw1" }, { "ValidateCode1$tbxValidateNum", c.Code() }, { "btnPost", "登 录" } });

            c.Get("Mobile/Student/PostLeave.aspx?StuClassID=" + s[1]);
            // The page pre-selects the class named in the query string and lists the coming lesson
            // and the class teacher.
            Assert.Contains("selected=\"selected\" value=\"" + s[1] + "\"", c.Body);
            Assert.Contains("value=\"" + lesson + "\"", c.Body);
            Assert.Contains("系统管理员", c.Body);

            // 未设置 LeaveMaxLessons（为 0）时不收请假
            c.Post(new Dictionary<string, string> { { "tbxContent", "生病" }, { "ddlLessonTime", lesson.ToString() }, { "btnGoto", "提 交" } });
            // The refusal message states a limit of 0 lessons, and no Attend row is written for
            // the class.
            Assert.Contains("一门课程最大请假课时数为0", c.Body);
            Assert.Equal(0L, site.Sql("select count(*) from Attend where StuClassID = " + s[1]));
        }

        [Fact]
        public void Student_reads_an_announcement_and_each_reading_is_counted()
        {
            long[] s = ServiceTests.Seed(site, "读通告生", "80009102", "13800000102");
            // SQLite's || and char(10) put a line break inside the content, so the test can check
            // how the page renders it.
            site.Sql("insert into Ann (Subject, Viewer, Content, DateAndTime, TrueName, UserID) values ('元旦放假', 1, '一月一日' || char(10) || '放假一天', '2026-12-13 08:00:00', '系统管理员', 1)");
            long ann = (long)site.Sql("select max(AnnID) from Ann");
            SiteClient c = new SiteClient(site);
            c.Get("Mobile/Login.aspx");
            c.Post(new Dictionary<string, string> { { "hfdLoginType", "2" }, { "tbxUserName", s[0].ToString() }, { "tbxPassword", "pw1" }, { "ValidateCode1$tbxValidateNum", c.Code() }, { "btnPost", "登 录" } });

            c.Get("Mobile/Student/AnnShow.aspx?AnnID=" + ann);
            // The line break in the stored content is rendered as <br />.
            Assert.Contains("一月一日<br />放假一天", c.Body);
            c.Get("Mobile/Student/AnnShow.aspx?AnnID=" + ann);
            // The row is inserted without BrowseNum, and after two page views both the page and
            // the column show 2, so each view adds one.
            Assert.Contains("浏览 2", c.Body);
            Assert.Equal(2L, Convert.ToInt64(site.Sql("select BrowseNum from Ann where AnnID = " + ann)));
        }

        [Fact]
        public void Pushed_lesson_reminder_is_queued_for_the_student_who_has_a_lesson_today()
        {
            long[] s = ServiceTests.Seed(site, "上课提醒生", "80009103", "13800000103");
            SiteClient c = new SiteClient(site);
            // PostPush with PushType 4 and action s_lesson returns the integer 1. The assertion
            // then checks that exactly one AppSending row (ToType 1) is addressed to the seeded
            // student.
            c.Url = "http://127.0.0.1:" + site.Port + "/webapi/Push.asmx/PostPush";
            // 短信帐号未设置时，推送的帐号与密码为空
            Assert.Contains(">1</int>", c.Post(new Dictionary<string, string> { { "UserName", "" }, { "Password", "" }, { "PushType", "4" }, { "action", "s_lesson" },
                { "DateAndTime", "" }, { "Content", "" }, { "Mobile", "" }, { "parm", "0" }, { "toUserID", "" }, { "fromUserID", "" } }));
            Assert.Equal(1L, site.Sql("select count(*) from AppSending where ToType = 1 and ToID = " + s[0] + " and Content like '上课提醒：上课提醒生同学%'"));
        }

        [Fact]
        public void Pushed_birthday_reminder_is_queued_and_texted_to_the_student_born_on_this_day()
        {
            // A birthday exactly ten years before today matches today's month and day.
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName, Phone, Birthday) values ('寿星生', 1, '总校', '13800000104', '" + DateTime.Today.AddYears(-10).ToString("yyyy-MM-dd") + "')");
            SiteClient c = new SiteClient(site);
            c.Url = "http://127.0.0.1:" + site.Port + "/webapi/Push.asmx/PostPush";
            // parm 为 1：生日祝福也发短信
            c.Post(new Dictionary<string, string> { { "UserName", "" }, { "Password", "" }, { "PushType", "4" }, { "action", "s_birthday" },
                { "DateAndTime", "" }, { "Content", "" }, { "Mobile", "" }, { "parm", "1" }, { "toUserID", "" }, { "fromUserID", "" } });
            // With parm 1 the reminder goes both to the app queue (AppSending) and to the SMS
            // queue (Sending), and the SMS text ends with the school name in brackets.
            Assert.Equal(1L, site.Sql("select count(*) from AppSending where ToType = 1 and ToName = '寿星生' and Content like '生日提醒：寿星生同学%'"));
            Assert.Equal(1L, site.Sql("select count(*) from Sending where TargetNo = '13800000104' and Content like '生日提醒：寿星生同学%【总校】'"));
        }

        [Fact]
        public void Pushed_sms_reply_is_listed_with_the_received_messages_of_the_staff_member_told_of_it()
        {
            // Creates the staff user dx188; the later login uses password pw1.
            site.Member("dx188", 8, 0, 142);
            object staff = site.Sql("select UserID from Users where UserName = 'dx188'");
            SiteClient c = new SiteClient(site);
            c.Url = "http://127.0.0.1:" + site.Port + "/webapi/Push.asmx/PostPush";
            // 短信回复（PushType 1，msg）：toUserID 是收到回复通知的员工
            c.Post(new Dictionary<string, string> { { "UserName", "" }, { "Password", "" }, { "PushType", "1" }, { "action", "msg" },
                { "DateAndTime", "2026-12-14 09:30:00" }, { "Content", "周六改到下午" }, { "Mobile", "13821880021" }, { "parm", "" }, { "toUserID", staff.ToString() }, { "fromUserID", "" } });
            // After signing in as that staff member, the reply text is listed on the mobile
            // received-messages page.
            c.Login("dx188", "pw1");
            Assert.Contains("周六改到下午", c.Get("Mobile/SMS/SmsReceive.aspx"));
        }

        [Fact]
        public void Sms_client_takes_a_queued_message_and_its_sent_result_lists_it_as_sent()
        {
            // Queues one outgoing message directly in Sending.
            site.Sql("insert into Sending (ClientID, ClientName, TargetNo, Content, DateAndTime, UserID, TrueName, SchoolID) values (0, '家长', '13800000201', '明天上午九点上课', '2026-12-13 08:00:00', 1, '系统管理员', 1)");
            long id = Convert.ToInt64(site.Sql("select max(smsID) from Sending"));
            SiteClient c = new SiteClient(site);
            string api = "http://127.0.0.1:" + site.Port + "/webapi/SMS.asmx/";
            c.Url = api + "Login";
            // The SMS client logs in with the MD5 of the password and gets back the integer 1.
            Assert.Contains(">1</int>", c.Post(new Dictionary<string, string> { { "UserName", "admin" }, { "Password", SiteClient.Md5("admin") }, { "SchoolID", "1" }, { "Version", "1" } }));
            c.Url = api + "GetSendings";
            // GetSendings hands queued rows to the client as XML, including the target number.
            Assert.Contains("<TargetNo>13800000201</TargetNo>", c.Post(new Dictionary<string, string> { { "Amount", "10" }, { "macID", "m1" } }));
            c.Url = api + "SendResult";
            // Reporting success for that smsID removes the row from Sending. The message then
            // shows up on the success list page that the administrator reads below.
            c.Post(new Dictionary<string, string> { { "smsID", id.ToString() }, { "Success", "true" }, { "errorNum", "0" } });

            Assert.Equal(0L, site.Sql("select count(*) from Sending"));
            c.Login("admin", "admin");
            Assert.Contains("明天上午九点上课", c.Get("SMS/sys_Success_perform.aspx"));
        }

        [Fact]
        public void Sms_client_gets_the_students_phone_for_the_right_password_and_nothing_for_a_wrong_one()
        {
            long[] s = ServiceTests.Seed(site, "取手机生", "80021701", "13800217001");
            SiteClient c = new SiteClient(site);
            c.Url = "http://127.0.0.1:" + site.Port + "/webapi/SMS.asmx/GetMobileTel";
            // GetMobileTel returns the student's phone only when the password matches; otherwise
            // it returns an empty string element.
            Assert.Contains(">13800217001</string>", c.Post(new Dictionary<string, string> { { "StudentID", s[0].ToString() }, { "Password", "pw1" } }));
            Assert.Contains("<string xmlns=\"http://tempuri.org/\" />", c.Post(new Dictionary<string, string> { { "StudentID", s[0].ToString() }, { "Password", "wrong" } }));
        }

        [Fact]
        public void Staff_member_signs_in_with_the_key_the_wechat_service_pushed()
        {
            SiteClient c = new SiteClient(site);
            c.Url = "http://127.0.0.1:" + site.Port + "/webapi/Push.asmx/PostPush";
            // 微信扫码登录：推送内容为“类型|编号|”，类型 3 为员工（同 wx_Users.UserType）
            c.Post(new Dictionary<string, string> { { "UserName", "" }, { "Password", "" }, { "PushType", "3" }, { "action", "loginv" },
                { "DateAndTime", "" }, { "Content", "3|1|" }, { "Mobile", "" }, { "parm", "wxkey1" }, { "toUserID", "" }, { "fromUserID", "" } });
            // The pushed content "3|1|" with key wxkey1 lets this client's request to
            // loginListening with that key return "1". The frame page that follows shows
            // ddlSchool, so this same client is now signed in.
            Assert.Equal("1", c.Get("weixin/loginListening.ashx?key=wxkey1"));
            Assert.Contains("ddlSchool", c.Get("frame/UserLoginInfo.aspx"));
        }
    }

    /// <summary>
    /// 学员的老师、班级与登录（db.Student，新建的库）
    /// </summary>
    [Collection("001 核心库")]
    public class WebApiDbTests
    {
        [Fact]
        public void Student_sees_the_teachers_and_classes_of_their_own_classes_only()
        {
            // Starts from a new database, so the newest IDs read below belong to the rows inserted
            // here.
            CoreDatabase.NewDatabase();
            db.exc("insert into Student (StudentName, SchoolID, Password, Phone) values ('王五', 1, 'pw1', '13900000001')");
            int sid = db.GetMaxID("Student", "StudentID");
            db.exc("insert into Class (ClassID, ClassName, TeacherID, TeacherName, SchoolID) values (7, '钢琴一班', 1, '系统管理员', 1)");
            db.exc("insert into StuClass (StudentID, StudentName, ClassID, ClassName, SchoolID) values (" + sid + ", '王五', 7, '钢琴一班', 1)");
            int scid = db.GetMaxID("StuClass", "StuClassID");

            // GetStuTeacher yields one row per class of the student, carrying the teacher's UserID
            // and the class name. Any other student ID gets no rows.
            DataTable t = db.Student.GetStuTeacher(sid);
            Assert.Single(t.Rows);
            Assert.Equal(1, (int)t.Rows[0]["UserID"]);
            Assert.Equal("钢琴一班", t.Rows[0]["ClassName"]);
            Assert.Empty(db.Student.GetStuTeacher(sid + 1).Rows);

            // ExistStuClass only holds when the StuClass row belongs to the given student. GetUser
            // resolves the class teacher's name from a StuClassID, and GetStudent matches both ID
            // and password.
            Assert.True(db.Student.ExistStuClass(sid, scid));
            Assert.False(db.Student.ExistStuClass(sid + 1, scid));
            Assert.Equal("系统管理员", db.Student.GetUser(scid).Rows[0]["TrueName"]);
            Assert.Single(db.Student.GetStudent(sid, "pw1").Rows);
            Assert.Empty(db.Student.GetStudent(sid, "bad").Rows);
        }
    }
}
