/*
 * Runs a live site over HTTP to check student mobile self-service, the WeChat admin pages, payment
 * callbacks and the JSON data handlers, asserting on page bodies, final URLs and rows read back
 * through site.Sql. StudentWeixinTests shares one SiteFixture and database across its tests, so
 * each test seeds its own rows under distinct names, IDs and phone numbers, and a few delete their
 * rows afterwards so that list order stays stable for other tests. Seed and StudentLogin give an
 * enrolled, signed-in student; BrowserGet, Md5Hex and Query build requests by hand.
 * WeixinSignInTests starts a site with edited configuration for each test through
 * ServiceTests.WithConfig, pointing the WeChat API address at a local HttpListener from Listen
 * that answers every request with one fixed JSON body and must keep running until the test body
 * has finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 学员手机自助（约课、上课记录、子帐号、图文、优惠券）、支付宝通知、微信页面（红包、提醒、关注用户、菜单）与
    /// wxweb 数据接口，经 HTTP 访问启动的站点。
    /// </summary>
    public class StudentWeixinTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// The single fixture xUnit hands to every test of this class, so all tests read and write
        /// the same site and database.
        /// </summary>
        private readonly SiteFixture site;

        /// <summary>
        /// xUnit builds a new instance for each test but passes the same fixture each time, so no
        /// state is kept between tests except what lives in the site.
        /// </summary>
        public StudentWeixinTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// 一名学员（密码 pw1）报一个一对一班（老师为系统管理员，每课时 45 分钟）；返回学号、选班号、班号
        /// </summary>
        private long[] Seed(string name, string card, string phone)
        {
            // ServiceTests.Seed gives the student ID in s[0] and the enrolment (StuClass) ID in
            // s[1]; the class ID is not in its result and is looked up next.
            long[] s = ServiceTests.Seed(site, name, card, phone);
            // The enrolment row is the link from the seeded student to the class, so the class is
            // found through StuClassID rather than by name.
            long classID = Convert.ToInt64(site.Sql("select ClassID from StuClass where StuClassID = " + s[1]));
            // Booking tests post ddlTeacher 1 and expect lessons for this class, so the class must
            // be one-to-one (ClassType 1) with teacher 1; no head teacher is set here, which the
            // no-assistant tests depend on.
            site.Sql("update Class set ClassType = 1, TeacherID = 1, TeacherName = '系统管理员', LessonMinute = 45 where ClassID = " + classID);
            // Callers index this array by position: [0] student, [1] enrolment, [2] class, so the
            // order must not change.
            return new long[] { s[0], s[1], classID };
        }

        /// <summary>
        /// Signs a student in through the phone login page and returns the client holding that
        /// session; if login fails, the assertion fails the calling test here.
        /// </summary>
        private SiteClient StudentLogin(long studentID, string password)
        {
            SiteClient c = new SiteClient(site);
            // The GET comes first so the client holds the login form and a validation code before
            // posting; Post takes no URL and goes to the page last loaded.
            c.Get("Mobile/Login.aspx");
            // hfdLoginType 2 picks the student login on the shared phone login page, and c.Code()
            // supplies the value for the validation-code box.
            c.Post(new Dictionary<string, string> { { "hfdLoginType", "2" }, { "tbxUserName", studentID.ToString() }, { "tbxPassword", password }, { "ValidateCode1$tbxValidateNum", c.Code() }, { "btnPost", "登 录" } });
            // A successful student login ends on the student index page; any other URL means the
            // credentials or the login type were not accepted.
            Assert.EndsWith("/Mobile/Student/index.aspx", c.Url);
            return c;
        }

        [Fact]
        public void Student_books_a_lesson_day_of_the_one_to_one_class_and_sees_it_in_the_lesson_list()
        {
            // Each test uses its own name, card and phone number so that rows from other tests in
            // the shared database do not collide with its lookups.
            long[] s = Seed("约课生", "80023001", "13800023001");
            // Binds a WeChat OpenID to user 1, the class teacher, so the booking has a recipient
            // for its notice; UserType 3 is the value this file also uses for staff bindings.
            site.Sql("insert into wx_Binds (OpenID, CID, UserType) values ('o-teacher1', 1, 3)");
            SiteClient c = StudentLogin(s[0], "pw1");
            // The same yyyy-MM-dd string goes into the query string and into the LIKE prefix on
            // StartDate, so the page and the check agree on the day.
            string tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");

            // The GET loads the booking form for that day and enrolment, and the following Post
            // submits it.
            c.Get("Mobile/Student/BookLessonDay.aspx?today=" + tomorrow + "&StuClassID=" + s[1]);
            // Books 2 lessons with teacher 1; the check below matches on Lessons = 2 and the
            // remark the page writes for student bookings.
            c.Post(new Dictionary<string, string> { { "ddlLessons", "2" }, { "ddlTeacher", "1" }, { "btnSave", "约 课" } });
            // Exactly one row is expected, so a double save or a row on the wrong day fails here.
            Assert.Equal(1L, site.Sql("select count(*) from LessonTime where ClassID = " + s[2] + " and Lessons = 2 and Remark = '学员约课' and StartDate like '" + tomorrow + "%'"));
            // 老师收到约课申请（微信待发队列），发往老师绑定的公众号，称呼为老师的姓名
            Assert.Equal(1L, site.Sql("select count(*) from wx_Sending where UserID = 1 and Json like '%\"touser\":\"o-teacher1\"%系统管理员老师-约课申请。%'"));

            c.Get("Mobile/Student/LessonList.aspx");
            // The lesson list shows dates as month and day without leading zeros, so tomorrow is
            // searched in that M月d日 form.
            Assert.Contains(DateTime.Today.AddDays(1).ToString("M月d日"), c.Body);

            // 今天不是可约的日子：不保存
            c.Get("Mobile/Student/BookLessonDay.aspx?today=" + DateTime.Today.ToString("yyyy-MM-dd") + "&StuClassID=" + s[1]);
            // Booking for today is refused with an error page rather than a form, and nothing is
            // saved for that day.
            Assert.Contains("非法参数", c.Body);
        }

        [Fact]
        public void Lesson_booked_in_a_class_without_head_teacher_has_no_assistant()
        {
            // Seed does not set a head teacher, so this class has none.
            long[] s = Seed("无班主任生", "80023002", "13800023002");
            SiteClient c = StudentLogin(s[0], "pw1");
            // Two days ahead keeps this booking clear of the day used by the first booking test.
            string day = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd");

            c.Get("Mobile/Student/BookLessonDay.aspx?today=" + day + "&StuClassID=" + s[1]);
            // One lesson with teacher 1; the check below tests only the assistant column of the
            // resulting row.
            c.Post(new Dictionary<string, string> { { "ddlLessons", "1" }, { "ddlTeacher", "1" }, { "btnSave", "约 课" } });
            // 班级无班主任（Seed 不设）：约的课不记助教（不是 -1）
            Assert.Equal(1L, site.Sql("select count(*) from LessonTime where ClassID = " + s[2] + " and Remark = '学员约课' and AssistantID is null"));
        }

        [Fact]
        public void Lesson_booked_on_a_term_enrolment_without_expiry_is_made()
        {
            // Starts from an ordinary one-to-one enrolment and then turns it into a term
            // enrolment.
            long[] s = Seed("期约课生", "80021990", "13800021990");
            // 按期（QType 2）报的一对一选班，没有到期日（自助购课、开单选班都不写）
            site.Sql("update StuClass set QType = 2, ExpiryDate = null where StuClassID = " + s[1]);
            SiteClient c = StudentLogin(s[0], "pw1");
            // Four days ahead is a day that is neither today nor one of the days used by the other
            // booking tests in this class.
            c.Get("Mobile/Student/BookLessonDay.aspx?today=" + DateTime.Today.AddDays(4).ToString("yyyy-MM-dd") + "&StuClassID=" + s[1]);
            c.Post(new Dictionary<string, string> { { "ddlLessons", "1" }, { "ddlTeacher", "1" }, { "btnSave", "约 课" } });
            // A row carrying the student-booking remark proves the page accepted the booking
            // although the enrolment has no expiry date.
            Assert.Equal(1L, site.Sql("select count(*) from LessonTime where ClassID = " + s[2] + " and Remark = '学员约课'"));
        }

        [Fact]
        public void Students_month_lesson_table_shows_a_first_that_falls_on_a_sunday()
        {
            long[] s = Seed("周日生", "80023011", "13800023011");
            // Adds a 2-lesson entry on the first day of the month that the lesson table is asked
            // for below, bypassing the booking page.
            site.Sql("insert into LessonTime (ClassID, StartDate, EndDate, Lessons) values (" + s[2] + ", '2026-11-01 10:00:00', '2026-11-01 11:30:00', 2)");
            SiteClient c = StudentLogin(s[0], "pw1");
            // 2026 年 11 月 1 日是周日：月课表首行的周日格有当天的课
            Assert.Matches("calendar_day_lesson'[^>]*>1<", c.Get("Mobile/Student/LessonTable.aspx?DateAndTime=2026-11-15"));
        }

        [Fact]
        public void Student_reads_the_article_published_in_weixin_for_the_class()
        {
            long[] s = Seed("读图文生", "80023002", "13800023002");
            // A separate admin client posts the article, so the student session below is not mixed
            // with the admin session.
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            // classid in the query string ties the new article to the student's class, which is
            // what lets the student's article list show it.
            a.Get("weixin/articlePost.aspx?classid=" + s[2]);
            a.Post(new Dictionary<string, string> { { "tbxArticleName", "期末汇报" }, { "tbxContent", "十二月二十日下午汇报演出" }, { "ddlAction", "0" }, { "tbxOrders", "1" }, { "btnPost", "保 存" } });

            SiteClient c = StudentLogin(s[0], "pw1");
            c.Get("Mobile/Student/articleList.aspx");
            // The link is taken from the list page and is relative, so it is prefixed with the
            // Mobile/Student folder before being fetched.
            string show = Regex.Match(c.Body, @"articleShow\.aspx\?ArticleID=\d+").Value;
            Assert.Contains("期末汇报", c.Body);
            // Opening the linked article proves the content is served to the student, not just the
            // title in the list.
            c.Get("Mobile/Student/" + show);
            Assert.Contains("十二月二十日下午汇报演出", c.Body);
        }

        [Fact]
        public void Photo_of_the_student_and_of_the_staff_is_sent_to_the_desk_as_the_image_alone()
        {
            long[] s = Seed("照片生", "80023010", "13800023010");
            // 学员在 Basic.aspx 上传的照片（JPEG 文件头）
            site.Sql("update Student set Photo = X'FFD8FFE0000A4A464946' where StudentID = " + s[0]);
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            // Fetched by the admin client, since the desk pages serve the photo to a signed-in
            // staff user.
            a.Get("GetStudentPhoto.aspx?StudentID=" + s[0]);
            // The body must end with the last stored bytes, i.e. the response is the stored image
            // with no page markup after it.
            Assert.EndsWith("JFIF", a.Body);
            // 没有照片的员工为 pic.gif（以 ';' 结束）
            a.Get("GetUserPhoto.aspx?UserID=1");
            // A staff member without a photo gets the default image, whose bytes end with the
            // character checked here.
            Assert.EndsWith(";", a.Body);
        }

        [Fact]
        public void Student_sent_from_a_portal_page_to_the_phone_login_signs_in_as_a_student()
        {
            // 学号不是 9 位数字（登录页不会自动当作学号）：学员页把未登录的学员转到 mobile/login.aspx?default=2
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Phone, Password, Sex, DateAndTime, InsertTime) values (2278001, '转登录生', 1, '总校', '13822780001', 'pw1', 0, '2026-12-01', '2026-12-01')");
            SiteClient c = new SiteClient(site);
            // An anonymous request to a student page is redirected to the phone login with the
            // student login preselected.
            c.Get("Mobile/Student/Cover.aspx");
            Assert.Contains("login.aspx?default=2", c.Url);
            // Unlike StudentLogin, no hfdLoginType field is posted: the test relies on the
            // default=2 page to choose the student login for a 7-digit ID.
            c.Post(new Dictionary<string, string> { { "tbxUserName", "2278001" }, { "tbxPassword", "pw1" }, { "ValidateCode1$tbxValidateNum", c.Code() }, { "btnPost", "登 录" } });
            Assert.EndsWith("/Mobile/Student/index.aspx", c.Url);
            // The index page shows the student's name followed by the ID in full-width brackets,
            // proving who is signed in.
            Assert.Contains("转登录生（2278001）", c.Body);
        }

        [Fact]
        public void Student_picks_the_student_login_on_the_desk_login_page_and_reaches_the_student_centre()
        {
            // The student is inserted directly with a fixed 7-digit ID so the login below can use
            // known credentials.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Phone, Password, Sex, DateAndTime, InsertTime) values (2278002, '桌面登录生', 1, '总校', '13822780002', 'pw1', 0, '2026-12-01', '2026-12-01')");
            SiteClient c = new SiteClient(site);
            c.Get("Login.aspx");
            // 开启了学员登录（StuLogin）：登录页给出员工、学员两种登录
            Match link = Regex.Match(c.Body, "<a href=\"(Login\\.aspx\\?default=2)\">学员登录</a>");
            Assert.True(link.Success);
            c.Get(link.Groups[1].Value);
            // The desk form's submit button is btnSubmit, unlike btnPost on the phone form, and a
            // student signing in here is sent to the phone student centre.
            c.Post(new Dictionary<string, string> { { "tbxUserName", "2278002" }, { "tbxPassword", "pw1" }, { "ValidateCode1$tbxValidateNum", c.Code() }, { "btnSubmit", "登 录" } });
            Assert.EndsWith("/Mobile/Student/index.aspx", c.Url);
            Assert.Contains("桌面登录生（2278002）", c.Body);
        }

        [Fact]
        public void Student_binds_a_sub_account_with_its_password_and_switches_to_it()
        {
            long[] s = Seed("家长甲", "80023003", "13800023003");
            // The child gets an identity ID from the database, so its number is read back on the
            // next line.
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName, Phone, Password, Sex) values ('孩子乙', 1, '总校', '13800023004', 'pw2', 0)");
            // Taking the highest StudentID assumes the child is the row just inserted.
            object child = site.Sql("select max(StudentID) from Student");
            SiteClient c = StudentLogin(s[0], "pw1");

            c.Get("Mobile/Student/SubAccount.aspx");
            // A wrong password must leave no SubStuAccount row for the parent, checked right
            // after.
            c.Post(new Dictionary<string, string> { { "tbxUserName", child.ToString() }, { "tbxPassword", "wrong" }, { "btnPost", "绑 定" } });
            Assert.Equal(0L, site.Sql("select count(*) from SubStuAccount where StudentID = " + s[0]));
            // The page is loaded again so the second attempt is posted from a fresh copy of the
            // form.
            c.Get("Mobile/Student/SubAccount.aspx");
            c.Post(new Dictionary<string, string> { { "tbxUserName", child.ToString() }, { "tbxPassword", "pw2" }, { "btnPost", "绑 定" } });
            // After a successful bind the page lists the child by name.
            Assert.Contains("孩子乙", c.Body);

            // Raises the postback of the select link in the repeater's first item (ctl00), which
            // is the only sub-account bound.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repBlock$ctl00$lbnSelect" }, { "__EVENTARGUMENT", "" } });
            c.Get("Mobile/Student/index.aspx");
            // The index page now shows the child's name and ID, so the session has switched to the
            // sub-account.
            Assert.Contains("孩子乙（" + child + "）", c.Body);
        }

        [Fact]
        public void Student_unbinds_the_wechat_bound_by_the_helper_scan_on_the_password_page()
        {
            long[] s = Seed("解绑生", "21580002", "13821580002");
            // A binding of type 1 (student) with UsingFor 1, inserted as the helper scan would
            // leave it; the nickname is what the page shows.
            site.Sql("insert into wx_Binds (OpenID, NickName, CID, UserType, UsingFor) values ('o-unbind-1', '解绑家长', " + s[0] + ", 1, 1)");
            SiteClient c = StudentLogin(s[0], "pw1");
            c.Get("Mobile/Student/Password.aspx");
            Assert.Contains("解绑家长", c.Body);
            // Postback of the unbind link on the first binding row of the password page.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repBinds$ctl00$lbnUnBind" }, { "__EVENTARGUMENT", "" } });
            // No binding is left for the student.
            Assert.Equal(0L, site.Sql("select count(*) from wx_Binds where CID = " + s[0]));
        }

        [Fact]
        public void Student_changing_the_password_with_a_wrong_old_one_is_told_so_and_keeps_it()
        {
            long[] s = Seed("改密生", "81560101", "13815600101");
            SiteClient c = StudentLogin(s[0], "pw1");
            c.Get("Mobile/Student/Password.aspx");
            // New password and confirmation match, so the old password is the only reason the save
            // can be refused.
            c.Post(new Dictionary<string, string> { { "tbxOldPassword", "wrong" }, { "tbxPassword", "pw2" }, { "tbxPassword2", "pw2" }, { "btnPost", "保 存" } });
            Assert.Contains("原始密码不正确", c.Body);
            // The stored password is still the original one.
            Assert.Equal("pw1", site.Sql("select Password from Student where StudentID = " + s[0]));
        }

        [Fact]
        public void Student_who_changes_the_password_in_the_profile_stays_signed_in()
        {
            long[] s = Seed("改资料生", "81560102", "13815600102");
            SiteClient c = StudentLogin(s[0], "pw1");
            c.Get("Mobile/Student/Basic.aspx");
            // The whole profile form is posted because the page saves every field; ddlGrade is
            // left empty and tbxPassword carries the new password.
            c.Post(new Dictionary<string, string> { { "tbxStudentName", "改资料生" }, { "rblSex", "1" }, { "rblStudentType", "1" }, { "ddlSchool", "1" }, { "tbxPassword", "pw2" },
                { "tbxTel", "02081560102" }, { "ddlMedia", "1" }, { "ddlGrade", "" }, { "ddlLockState", "1" }, { "btnPost", "保 存" } });
            // The password was changed through the profile page.
            Assert.Equal("pw2", site.Sql("select Password from Student where StudentID = " + s[0]));
            // Landing back on Basic.aspx rather than a login page shows the session survived the
            // password change.
            Assert.EndsWith("/Mobile/Student/Basic.aspx", c.Url);
        }

        [Fact]
        public void Coupon_group_made_in_weixin_is_taken_once_by_a_student_and_listed_as_hers()
        {
            long[] s = Seed("领券生", "80023005", "13800023005");
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            a.Get("weixin/couponGroupPost.aspx");
            // The group opens yesterday and ends in 30 days so it is open today; each coupon is
            // worth 50, with a 500 purchase figure and 10 coupons.
            a.Post(new Dictionary<string, string> { { "tbxCouponGroupName", "新年立减" }, { "tbxStartDate", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") }, { "tbxEndDate", DateTime.Today.AddDays(30).ToString("yyyy-MM-dd") },
                { "tbxAmountOfMoney", "50" }, { "tbxMaxBuyMoney", "500" }, { "tbxAmount", "10" }, { "ddlTakeType", "0" }, { "tbxOrders", "1" }, { "btnPost", "保 存" } });
            // A successful save redirects to the coupon group list, which must then show the new
            // group.
            Assert.EndsWith("/weixin/couponGroupList.aspx", a.Url);
            Assert.Contains("新年立减", a.Body);
            // The group ID is read by name for the take links below.
            long group = Convert.ToInt64(site.Sql("select CouponGroupID from wx_CouponGroup where CouponGroupName = '新年立减'"));

            SiteClient c = StudentLogin(s[0], "pw1");
            // BrowserGet sends a non-WeChat User-Agent; the first take must report success.
            Assert.Contains("领券成功", BrowserGet(c, "Mobile/Student/CouponList.aspx?action=add&id=" + group));
            // A second take of the same group answers that it is already taken rather than issuing
            // another coupon.
            Assert.Contains("已领", BrowserGet(c, "Mobile/Student/CouponList.aspx?action=add&id=" + group));
            // Only one coupon row exists, carrying the group's amount of 50.
            Assert.Equal(1L, site.Sql("select count(*) from wx_Coupon where StudentID = " + s[0] + " and CouponGroupID = " + group + " and AmountOfMoney = 50"));
            // The student's own coupon list shows the amount with two decimals.
            Assert.Contains("50.00", BrowserGet(c, "Mobile/Student/StuCoupon.aspx"));
        }

        [Fact]
        public void Coupon_group_saved_with_the_count_left_empty_is_listed()
        {
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            a.Get("weixin/couponGroupPost.aspx");
            // Same form as the previous test but with tbxAmount empty; the save must still succeed
            // and list the group.
            a.Post(new Dictionary<string, string> { { "tbxCouponGroupName", "空张数券" }, { "tbxStartDate", DateTime.Today.ToString("yyyy-MM-dd") }, { "tbxEndDate", DateTime.Today.AddDays(30).ToString("yyyy-MM-dd") },
                { "tbxAmountOfMoney", "20" }, { "tbxMaxBuyMoney", "200" }, { "tbxAmount", "" }, { "ddlTakeType", "0" }, { "tbxOrders", "1" }, { "btnPost", "保 存" } });
            Assert.EndsWith("/weixin/couponGroupList.aspx", a.Url);
            Assert.Contains("空张数券", a.Body);
        }

        [Fact]
        public void Coupon_group_without_a_cover_is_taken_by_a_student_and_listed_as_text()
        {
            // This test's own card number and phone keep its student apart from the other coupon
            // test's student.
            long[] s = Seed("无图券生", "2333003", "13823330003");
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            a.Get("weixin/couponGroupPost.aspx");
            a.Post(new Dictionary<string, string> { { "tbxCouponGroupName", "无图立减" }, { "tbxStartDate", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") }, { "tbxEndDate", DateTime.Today.AddDays(30).ToString("yyyy-MM-dd") },
                { "tbxAmountOfMoney", "30" }, { "tbxMaxBuyMoney", "300" }, { "tbxAmount", "10" }, { "ddlTakeType", "0" }, { "tbxOrders", "1" }, { "btnPost", "保 存" } });
            // 封面图在库里为空值（不是空串）
            site.Sql("update wx_CouponGroup set Cover = null where CouponGroupName = '无图立减'");
            // Group ID read after the cover is cleared so the student pages below see the null
            // cover.
            long group = Convert.ToInt64(site.Sql("select CouponGroupID from wx_CouponGroup where CouponGroupName = '无图立减'"));

            SiteClient c = StudentLogin(s[0], "pw1");
            // Taking a coupon whose group has no cover still succeeds.
            Assert.Contains("领券成功", BrowserGet(c, "Mobile/Student/CouponList.aspx?action=add&id=" + group));
            // The coupon is listed with its amount of 30 although there is no image to show.
            Assert.Contains("30.00", BrowserGet(c, "Mobile/Student/StuCoupon.aspx"));
        }

        [Fact]
        public void Student_runs_a_saved_query_with_its_search_button()
        {
            long[] s = Seed("查询学员", "80023006", "13800023006");
            // A saved query (SearchType 0, enabled) that the page fills in: {@StudentID} with the
            // signed-in student and {@key1:姓名} with a search box labelled 姓名; the doubled quotes
            // are SQL escapes inside the literal.
            site.Sql("insert into Search (SearchName, SearchType, Content, SetGroup, LockState) values ('我的报班', 0, 'select StuClass.ClassID as 班号, StuClass.StudentName as 姓名 from StuClass where StuClass.StudentID = {@StudentID} and StuClass.StudentName like ''%''+{@key1:姓名}+''%''', '20', 1)");
            SiteClient c = StudentLogin(s[0], "pw1");
            c.Get("Mobile/Student/searchList.aspx");
            // The first Search.aspx link on the list page opens the query; the link is relative to
            // Mobile/Student.
            c.Get("Mobile/Student/" + Regex.Match(c.Body, @"Search\.aspx\?SearchID=\d+").Value);
            // Before the search is posted no result rows are shown, so the student's name is
            // absent.
            Assert.DoesNotContain("查询学员", c.Body);
            // 浏览器一并送回勾选的列（第一项为“全选”）
            c.Post(new Dictionary<string, string> { { "tbxKey1", "查询" }, { "cblColumn$0", "全选" }, { "cblColumn$1", "班号" }, { "cblColumn$2", "姓名" }, { "btnPost", "查 询" } });
            // Expected result row: class ID then name, matching the query's two columns, reached
            // because the key 查询 is part of the student's name.
            Assert.Contains("<td>" + s[2] + "</td><td>查询学员</td>", c.Body);
        }

        /// <summary>
        /// 带浏览器的 User-Agent 取页面（优惠券页按 User-Agent 区分是否在微信中）
        /// </summary>
        private string BrowserGet(SiteClient c, string path)
        {
            // A separate HttpWebRequest is used so the User-Agent can be set; it shares the
            // client's CookieContainer, so the session carries over.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + site.Port + "/" + path);
            // Without the shared cookies the request would be anonymous and the student pages
            // would not answer as for the student.
            req.CookieContainer = c.Cookies;
            req.UserAgent = "Mozilla/5.0";
            // GetResponse throws a WebException on an error status, so a failing page fails the
            // test with that exception; c.Url and c.Body are not updated by this call.
            using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
            using (System.IO.StreamReader r = new System.IO.StreamReader(res.GetResponseStream()))
            {
                return r.ReadToEnd();
            }
        }

        [Fact]
        public void WeChat_member_takes_one_voucher_and_sees_its_code()
        {
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            // A voucher group of 5 vouchers worth 20 each, running from today for 10 days, so it
            // is open now.
            site.Sql("insert into VoucherGroup (VoucherGroupName, AdTitle, Remark, Money, Amount, StartDate, EndDate) values ('开学红包', '开学领红包', '每人一份', 20, 5, '" + today + "', '" + DateTime.Today.AddDays(10).ToString("yyyy-MM-dd") + "')");
            // The highest VoucherGroupID is taken as the group just inserted.
            long group = Convert.ToInt64(site.Sql("select max(VoucherGroupID) from VoucherGroup"));
            // 微信网页授权后 oauth_response 写下的会员身份
            SiteClient w = new SiteClient(site);
            // These cookies carry the member identity: CID 7, user type 1 and an OpenID, all
            // scoped to the loopback host the client talks to.
            w.Cookies.Add(new Cookie("cid_", "7", "/", "127.0.0.1"));
            w.Cookies.Add(new Cookie("usertype_", "1", "/", "127.0.0.1"));
            w.Cookies.Add(new Cookie("openid_", "o-member-7", "/", "127.0.0.1"));

            w.Get("weixin/Voucher.aspx");
            Assert.Contains("开学红包", w.Body);
            // Postback of the take link in the first repeater row, the only open group listed.
            w.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repBlock$ctl00$lbnAdd" }, { "__EVENTARGUMENT", "" } });
            // After one take the group's Progress column reads 1.
            Assert.Equal(1, site.Sql("select Progress from VoucherGroup where VoucherGroupID = " + group));
            // Exactly one voucher for member 7 is expected; its code is the value the code page
            // must show.
            string code = (string)site.Sql("select Code from Voucher where VoucherGroupID = " + group + " and CID = 7");

            // 领过的活动不再列出，只列出自己的红包
            string mine = Regex.Match(w.Body, @"VoucherCode\.aspx\?VoucherID=\d+").Value;
            Assert.DoesNotContain("lbnAdd", w.Body);
            w.Get("weixin/" + mine);
            // The code page shows the code stored for the voucher.
            Assert.Contains(code, w.Body);
        }

        [Fact]
        public void WeChat_member_sees_the_code_of_his_own_voucher_but_not_of_another_members()
        {
            // 已结束的活动，两名会员各领到一份红包
            site.Sql("insert into VoucherGroup (VoucherGroupName, AdTitle, Remark, Money, Amount, Progress, StartDate, EndDate) values ('寒假红包', '寒假领红包', '每人一份', 20, 5, 2, '" + DateTime.Today.AddDays(-20).ToString("yyyy-MM-dd") + "', '" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + "')");
            long group = Convert.ToInt64(site.Sql("select max(VoucherGroupID) from VoucherGroup"));
            // Member 21's voucher, with a code that appears nowhere else in this test.
            site.Sql("insert into Voucher (VoucherGroupID, CID, OpenID, UnionID, Money, Code, DateAndTime) values (" + group + ", 21, 'o-member-21', '', 20, '880021', '" + DateTime.Today.AddDays(-5).ToString("yyyy-MM-dd") + "')");
            long his = Convert.ToInt64(site.Sql("select max(VoucherID) from Voucher"));
            // A second voucher for member 22, read back as other; its code must never reach member
            // 21.
            site.Sql("insert into Voucher (VoucherGroupID, CID, OpenID, UnionID, Money, Code, DateAndTime) values (" + group + ", 22, 'o-member-22', '', 20, '880022', '" + DateTime.Today.AddDays(-5).ToString("yyyy-MM-dd") + "')");
            long other = Convert.ToInt64(site.Sql("select max(VoucherID) from Voucher"));
            SiteClient w = new SiteClient(site);
            w.Cookies.Add(new Cookie("cid_", "21", "/", "127.0.0.1"));
            w.Cookies.Add(new Cookie("usertype_", "1", "/", "127.0.0.1"));
            w.Cookies.Add(new Cookie("openid_", "o-member-21", "/", "127.0.0.1"));

            w.Get("weixin/Voucher.aspx");
            // The trailing quote stops an ID that is a prefix of a longer ID from matching, e.g.
            // VoucherID 5 inside VoucherID=51.
            Assert.Contains("VoucherCode.aspx?VoucherID=" + his + "'", w.Body);
            Assert.DoesNotContain("VoucherCode.aspx?VoucherID=" + other + "'", w.Body);
            Assert.Contains("880021", w.Get("weixin/VoucherCode.aspx?VoucherID=" + his));
            // With code=1 the page answers with the barcode image, recognised by its leading BM
            // bytes.
            Assert.StartsWith("BM", w.Get("weixin/VoucherCode.aspx?code=1&VoucherID=" + his));

            // 把链接中的编号改成别人的红包：不显示核销码与条码
            Assert.DoesNotContain("880022", w.Get("weixin/VoucherCode.aspx?VoucherID=" + other));
            // The barcode request for another member's voucher must not return that image.
            Assert.False(w.Get("weixin/VoucherCode.aspx?code=1&VoucherID=" + other).StartsWith("BM"));
        }

        [Fact]
        public void Alipay_return_and_notify_leave_the_payment_unpaid_whether_the_signature_matches_or_not()
        {
            long[] s = Seed("支付宝生", "80023006", "13800023006");
            // An unpaid payment record (PayState 0) for 300 whose string ID is the out_trade_no in
            // the callback below.
            site.Sql("insert into PaymentLog (PaymentLogID, StudentID, StudentName, Money, PayType, BillID, PayState, DateAndTime) values ('2026121323000001', " + s[0] + ", '支付宝生', 300, 1, 0, 0, '2026-12-13')");
            // The Ordinal comparer sorts keys by character code, so pairs come out as body,
            // buyer_email, notify_id, out_trade_no, total_fee, trade_no, trade_status.
            SortedDictionary<string, string> p = new SortedDictionary<string, string>(StringComparer.Ordinal) { { "body", "学费" }, { "buyer_email", "a@b.c" }, { "notify_id", "n1" }, { "out_trade_no", "2026121323000001" },
                { "total_fee", "300.00" }, { "trade_no", "AL001" }, { "trade_status", "TRADE_SUCCESS" } };
            List<string> pairs = new List<string>();
            // Signing uses the raw values; only the URL built by Query escapes them.
            foreach (KeyValuePair<string, string> kv in p) pairs.Add(kv.Key + "=" + kv.Value);
            // 本地 MD5 签名（安全校验码为空）：与 Mobile/Payment 算出的相同
            string sign = Md5Hex(string.Join("&", pairs));
            SiteClient c = new SiteClient(site);

            // The return page is given the computed signature and must still report verification
            // failure.
            c.Get("Mobile/Payment/return_url.aspx?" + Query(p) + "&sign=" + sign + "&sign_type=MD5");
            Assert.Contains("验证失败", c.Body);
            // The notify handler is called once with the computed signature and once with the text
            // bad; each must answer with fail.
            foreach (string badOrGood in new string[] { sign, "bad" })
            {
                // Url and Body are set by hand in place of a GET, so Post goes to the notify
                // handler with an empty previous page.
                c.Url = "http://127.0.0.1:" + site.Port + "/Mobile/Payment/notify_url.aspx";
                c.Body = "";
                // The form is the sorted parameters plus sign and sign_type, posted as form fields
                // rather than a query string.
                Dictionary<string, string> form = new Dictionary<string, string>(p) { { "sign", badOrGood }, { "sign_type", "MD5" } };
                Assert.StartsWith("fail", c.Post(form));
            }
            // Neither callback marked the payment as paid.
            Assert.Equal(0, site.Sql("select PayState from PaymentLog where PaymentLogID = '2026121323000001'"));
        }

        private static string Md5Hex(string text)
        {
            // The MD5 instance is disposed after the single hash.
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // UTF-8 bytes are hashed; BitConverter gives pairs like AB-CD, and removing dashes
                // and lowercasing gives 32 hex characters such as abcd….
                return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// Builds key=value pairs joined with &amp;, escaping values but not keys, in the
        /// dictionary's own iteration order.
        /// </summary>
        private static string Query(IDictionary<string, string> p)
        {
            List<string> q = new List<string>();
            foreach (KeyValuePair<string, string> kv in p) q.Add(kv.Key + "=" + Uri.EscapeDataString(kv.Value));
            return string.Join("&", q);
        }

        [Fact]
        public void Reminder_is_posted_and_rescheduled_and_the_read_state_of_a_message_is_listed()
        {
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            // The add page for reminders is loaded before posting its form.
            a.Get("weixin/remindPost3.aspx");
            // 模板列表取自（不可用的）短信网关：页面显示原因，仍可手填模板 ID
            Assert.Contains("获取模板失败", a.Body);
            a.Post(new Dictionary<string, string> { { "tbxRemindName", "期末考试提醒" }, { "ddlRemindType", "ann" }, { "tbxTemplateID", "TPL-1" }, { "tbxFirst", "{姓名}同学：" }, { "tbxFirstColor", "#000000" },
                { "tbxKeyword1Name", "考试" }, { "tbxKeyword1Coder", "{姓名}" }, { "tbxKeyword1Color", "#173177" }, { "tbxRemark", "请准时参加" }, { "tbxRemarkColor", "#000000" },
                { "ddlDetails", "1" }, { "tbxContent", "十二月二十日考试" }, { "ddlArticle", "0" }, { "ddlLockState", "1" }, { "btnPost", "保 存" } });
            object id = site.Sql("select RemindID from wx_Remind where RemindName = '期末考试提醒'");
            // Keyword1 is stored as $-separated fields: the coder {姓名}, the colour, the name 考试,
            // then two empty fields; the other reminder test in this file fills the last two with
            // a type and a number.
            Assert.Equal("{姓名}$#173177$考试$$", site.Sql("select Keyword1 from wx_Remind where RemindID = " + id));
            // 提醒对象按名存（手机端 Mobile/sendmsg 以 RemindType in ('ann', …) 筛选）
            Assert.Equal("ann", site.Sql("select RemindType from wx_Remind where RemindID = " + id));

            a.Get("weixin/remind.aspx");
            Assert.Contains("期末考试提醒", a.Body);
            // Edit$0 opens the first grid row for editing, which must be this reminder; that is
            // why other tests remove the reminder rows they add.
            a.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$0" } });
            // Controls in the first data row of GridView1 are named with this prefix.
            const string row = "GridView1$ctl02$";
            // Sets template, hour 8, minute 30 and other row values, then posts back through the
            // edit row's control named in __EVENTTARGET to save them.
            a.Post(new Dictionary<string, string> { { row + "tbxTemplate_id", "TPL-2" }, { row + "ddlStartDays", "0" }, { row + "ddlHour", "8" }, { row + "ddlMin", "30" }, { row + "ddlHS", "0" }, { row + "ddlHE", "0" },
                { row + "ddlMaxCount", "3" }, { row + "cbxSMS", "on" }, { row + "ddlLockState", "1" }, { "__EVENTTARGET", row + "ctl01" }, { "__EVENTARGUMENT", "" } });
            // Hour 8 and minute 30 are saved as 8:30, with no leading zero on the hour.
            Assert.Equal("8:30", site.Sql("select RemindTime from wx_Remind where RemindID = " + id));
            Assert.Equal("TPL-2", site.Sql("select template_id from wx_Remind where RemindID = " + id));

            // 阅读记录由微信中的消息页（weixin/msg，不在构建中）写入
            site.Sql("insert into wx_Read (msgID, CID, UserType, OpenID, DateAndTime, LastTime, Reads) values (91, 7, 1, 'o-reader-7', '2026-12-13 09:00:00', '2026-12-13 10:00:00', 2)");
            a.Get("weixin/readstate.aspx?msgID=91");
            // The read-state page for message 91 lists the reader's OpenID.
            Assert.Contains("o-reader-7", a.Body);
        }

        [Fact]
        public void Reminder_opened_for_editing_shows_its_saved_opening_and_closing_text()
        {
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            a.Get("weixin/remindPost3.aspx");
            // Opening and closing text are saved with their colours; no keywords are posted.
            a.Post(new Dictionary<string, string> { { "tbxRemindName", "寒假提醒" }, { "ddlRemindType", "ann" }, { "tbxTemplateID", "TPL-9" }, { "tbxFirst", "寒假通知：" }, { "tbxFirstColor", "#000000" },
                { "tbxRemark", "祝寒假愉快" }, { "tbxRemarkColor", "#000000" }, { "ddlDetails", "1" }, { "ddlArticle", "0" }, { "ddlLockState", "1" }, { "btnPost", "保 存" } });
            // The ID is read back so both edit pages can be opened for this reminder.
            object id = site.Sql("select RemindID from wx_Remind where RemindName = '寒假提醒'");
            // 开头、结尾存为“文字$颜色$…”，两个编辑页都显示其中的文字（再保存时不致清掉）
            foreach (string page in new[] { "weixin/remindPost3.aspx", "weixin/remindAdd.aspx" })
            {
                // Each edit page is opened on the saved reminder and must fill both text boxes
                // with the saved text.
                a.Get(page + "?remindID=" + id);
                Assert.Contains("value=\"寒假通知：\"", a.Body);
                Assert.Contains("value=\"祝寒假愉快\"", a.Body);
            }
        }

        [Fact]
        public void Reminder_keyword_pages_offer_each_variable_of_the_class_enrolment_reminder_and_open_without_a_reminder_id()
        {
            // 内置的 10 号提醒（报班成功提醒）：其支持的变量以“、”分隔；测后删去，以免占了提醒列表的首行
            site.Sql("insert into wx_Remind (RemindID, RemindName, RemindType, template_id, Details, LockState) values (10, '报班成功提醒', 'stuclass', 'TPL-10', 1, 1)");
            try
            {
                SiteClient a = new SiteClient(site);
                a.Login("admin", "admin");
                // Both keyword pages are checked the same way: first for reminder 10, then without
                // any reminder ID.
                foreach (string page in new[] { "weixin/remindAdd.aspx", "weixin/remindPost2.aspx" })
                {
                    // 关键字下拉框逐个列出变量，而非一整串；{keyword1} 等占位不作选项
                    a.Get(page + "?remindID=10");
                    // Each supported variable is its own option, with value and text both the
                    // variable name.
                    Assert.Contains("<option value=\"学号\">学号</option>", a.Body);
                    Assert.Contains("<option value=\"姓名\">姓名</option>", a.Body);
                    Assert.DoesNotContain("value=\"keyword1\"", a.Body);
                    // 不带 remindID 也能打开
                    a.Get(page);
                    // Without remindID the page still renders its keyword drop-down.
                    Assert.Contains("ddlKeyword1", a.Body);
                }
            }
            finally
            {
                site.Sql("delete from wx_Remind where RemindID = 10");
            }
        }

        [Fact]
        public void Template_ids_pasted_with_spaces_after_their_names_are_all_recognised()
        {
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            a.Get("weixin/remind_adds.aspx");
            // 模板名与模板编号之间为空格（而非制表符）
            a.Post(new Dictionary<string, string> { { "tbxAdds", "学员考勤通知 OPENTM-abcdefghijklmnopqrstu1\r\n上课提醒通知  OPENTM-abcdefghijklmnopqrstu2" }, { "btnF", "识 别" } });
            // The page reports how many template IDs it found, here 2.
            Assert.Contains("成功识别到2个模板ID。", a.Body);
        }

        [Fact]
        public void Wechat_notice_sent_from_the_phone_puts_the_reminders_opening_and_each_keyword_in_its_field_for_the_student()
        {
            long[] s = Seed("通知生", "21160002", "13821160002");
            // Binds the student's OpenID so the queued notice has a recipient.
            site.Sql("insert into wx_Binds (OpenID, CID, UserType) values ('o-notice', " + s[0] + ", 1)");
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            a.Get("weixin/remindPost3.aspx");
            // The opening text uses the {姓名} variable and the closing text is empty.
            a.Post(new Dictionary<string, string> { { "tbxRemindName", "停课通知" }, { "ddlRemindType", "ann" }, { "tbxTemplateID", "TPL-3" }, { "tbxFirst", "{姓名}同学：" }, { "tbxFirstColor", "#000000" },
                { "tbxRemark", "" }, { "tbxRemarkColor", "#000000" }, { "ddlDetails", "1" }, { "ddlArticle", "0" }, { "ddlLockState", "1" }, { "btnPost", "保 存" } });
            object id = site.Sql("select RemindID from wx_Remind where RemindName = '停课通知'");
            // The admin sends from the phone notice page for this student.
            a.Get("Mobile/sendmsg.aspx?StudentID=" + s[0]);
            // rblMsgType is the reminder ID; keyword 1 is the {姓名} variable and keyword 2 is
            // literal text.
            a.Post(new Dictionary<string, string> { { "rblMsgType", id.ToString() }, { "tbxKeyword1Coder", "{姓名}" }, { "tbxKeyword2Coder", "明天停课" }, { "btnPost", "发送" } });
            // The notice is queued in wx_Sending as JSON, not sent straight away.
            string json = (string)site.Sql("select Json from wx_Sending where StudentID = " + s[0]);
            Assert.Contains("\"touser\":\"o-notice\"", json);
            // Variables are filled per student: {姓名}同学： becomes 通知生同学：.
            Assert.Contains("\"first\":{\"value\":\"通知生同学：\"", json);
            // Keyword 1 holds only the variable, so it becomes just the student's name, while
            // keyword 2 below keeps its literal text.
            Assert.Contains("\"keyword1\":{\"value\":\"通知生\"", json);
            Assert.Contains("\"keyword2\":{\"value\":\"明天停课\"", json);
            // 队列记下提醒类型，发送日志（weixin/sendlog.aspx）按它筛选
            Assert.Equal(Convert.ToInt64(id), Convert.ToInt64(site.Sql("select MsgType from wx_Sending where StudentID = " + s[0])));
        }

        [Fact]
        public void Wechat_notice_keyword_with_a_double_quote_is_escaped_in_the_queued_json()
        {
            // A student with a fixed ID, inserted directly without a login or enrolment.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Password) values (21900031, '引号生', 1, '总校', 'pw1')");
            site.Sql("insert into wx_Binds (OpenID, CID, UserType) values ('o-21900031', 21900031, 1)");
            // 关键词 1 带模板的数据类型与序号（thing1），消息体按它写出
            site.Sql("insert into wx_Remind (RemindID, RemindName, RemindType, template_id, Keyword1, Details, LockState) values (21900003, '引号通知', 'ann', 'TPL-T', '$$事由$thing$1', 1, 1)");
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            a.Get("Mobile/sendmsg.aspx?StudentID=21900031");
            // The keyword text contains two double quotes that must be escaped in the queued JSON.
            a.Post(new Dictionary<string, string> { { "rblMsgType", "21900003" }, { "tbxKeyword1Coder", "明天\"停课\"" }, { "btnPost", "发送" } });
            string json = (string)site.Sql("select Json from wx_Sending where StudentID = 21900031");
            // 提醒列表（weixin/remind）按 RemindID 排列，别的测试改其第一行：不留这一行
            site.Sql("delete from wx_Remind where RemindID = 21900003");
            // The field is named thing1, built from the stored type and number, and each quote
            // appears with a backslash before it; this writer puts a space after the opening
            // brace.
            Assert.Contains("\"thing1\":{ \"value\":\"明天\\\"停课\\\"\"}", json);
        }

        [Fact]
        public void Wechat_notice_sent_by_a_media_member_is_in_his_own_sending_queue()
        {
            // Recipient student and binding used only by this test.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Password) values (21900011, '队列生', 1, '总校', 'pw1')");
            site.Sql("insert into wx_Binds (OpenID, CID, UserType) values ('o-21900011', 21900011, 1)");
            // A reminder with no keywords, used only as the message type to send.
            site.Sql("insert into wx_Remind (RemindID, RemindName, RemindType, template_id, Details, LockState) values (21900001, '队列通知', 'ann', 'TPL-Q', 1, 1)");
            // 媒体部门的员工，只有“查看正在发送微信”（媒体用户）
            site.Member("wx190", 8, 0, 126);
            SiteClient m = new SiteClient(site);
            // Signs in as the restricted member, not admin, so the queue page shows what that
            // member may see.
            m.Login("wx190", "pw1");
            m.Get("Mobile/sendmsg.aspx?StudentID=21900011");
            // The member sends a notice from the phone page.
            m.Post(new Dictionary<string, string> { { "rblMsgType", "21900001" }, { "tbxKeyword1Coder", "停课" }, { "btnPost", "发送" } });
            // type=1 is the member's own view of the sending queue.
            m.Get("weixin/sending.aspx?type=1");
            // The queued notice to the student's OpenID is listed for the member who sent it.
            Assert.Contains("o-21900011", m.Body);
        }

        [Fact]
        public void Wechat_message_list_and_send_log_offer_all_staff_as_their_first_choice()
        {
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            // Both pages must offer the value -1, labelled 全部, in their staff drop-down.
            foreach (string page in new[] { "weixin/msglist.aspx", "weixin/sendlog.aspx" })
            {
                a.Get(page);
                Assert.Contains("value=\"-1\">全部</option>", a.Body);
            }
        }

        [Fact]
        public void Wechat_message_list_of_the_user_view_shows_only_the_own_messages()
        {
            site.Sql("insert into wx_Msgs (Title, Content, DateAndTime, UserID) values ('自己发的消息', '', '2026-12-13 09:00:00', 1)");
            // A message by another user ID, which the own-messages view must hide.
            site.Sql("insert into wx_Msgs (Title, Content, DateAndTime, UserID) values ('别人发的消息', '', '2026-12-13 09:00:00', 2336001)");
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            // type=1 selects the signed-in user's own view; admin is user 1, the sender of the
            // first message.
            a.Get("weixin/msglist.aspx?type=1");
            Assert.Contains("自己发的消息", a.Body);
            Assert.DoesNotContain("别人发的消息", a.Body);
        }

        [Fact]
        public void Wechat_message_list_searched_by_campus_shows_only_that_campus()
        {
            site.Sql("insert into wx_Msgs (Title, Content, DateAndTime, SchoolID, UserID) values ('总校发的消息', '', '2026-12-13 09:00:00', 1, 1)");
            // Same sender, different school ID, so only the campus filter can hide this message.
            site.Sql("insert into wx_Msgs (Title, Content, DateAndTime, SchoolID, UserID) values ('分校发的消息', '', '2026-12-13 09:00:00', 2352001, 1)");
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            // The SchoolID in the query string limits the list to school 1.
            a.Get("weixin/msglist.aspx?SchoolID=1");
            Assert.Contains("总校发的消息", a.Body);
            Assert.DoesNotContain("分校发的消息", a.Body);
        }

        [Fact]
        public void Wechat_send_log_of_the_user_view_shows_only_the_own_log()
        {
            site.Sql("insert into wx_SendLog (msgID, UserID, Json, Result, Msg, SendTime) values (0, 1, '{}', 1, '自己的发送日志', '2026-12-13 09:00:00')");
            // A log row from another user ID that the own view must hide.
            site.Sql("insert into wx_SendLog (msgID, UserID, Json, Result, Msg, SendTime) values (0, 2336001, '{}', 1, '别人的发送日志', '2026-12-13 09:00:00')");
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            // 带 type 为媒体用户查看：员工下拉框锁定在自己
            a.Get("weixin/sendlog.aspx?type=1");
            Assert.Contains("自己的发送日志", a.Body);
            Assert.DoesNotContain("别人的发送日志", a.Body);
        }

        [Fact]
        public void Keyword_reply_added_on_the_site_can_be_renamed()
        {
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            a.Get("weixin/replyPost.aspx");
            // Adds a keyword reply with text content; the new ID comes after the built-in range.
            a.Post(new Dictionary<string, string> { { "tbxKeywordName", "课表" }, { "ddlAction", "0" }, { "ddlArticle", "0" }, { "tbxContent", "回复课表" }, { "btnPost", "保 存" } });
            // The ID is read back to reopen the same keyword for editing.
            object id = site.Sql("select KeywordID from wx_Keyword where KeywordName = '课表'");
            // 编号 1–100 为内置关键字，名称不可改；站点上新增的编号在其后
            a.Get("weixin/replyPost.aspx?KeywordID=" + id);
            // The regex takes the whole input tag of the name box; it must have no disabled
            // attribute, so the name can be edited.
            Assert.DoesNotContain("disabled", Regex.Match(a.Body, "<input[^>]*tbxKeywordName[^>]*>").Value);
            // Only name and content are posted on the edit, and the new name must be saved.
            a.Post(new Dictionary<string, string> { { "tbxKeywordName", "本周课表" }, { "tbxContent", "回复本周课表" }, { "btnPost", "保 存" } });
            Assert.Equal("本周课表", site.Sql("select KeywordName from wx_Keyword where KeywordID = " + id));
        }

        [Fact]
        public void Slide_moved_up_in_the_ad_board_list_is_listed_before_the_one_above()
        {
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            // Two slides are created in order, so the second one is listed after the first until
            // it is moved.
            foreach (string name in new[] { "幻灯甲", "幻灯乙" })
            {
                a.Get("MicroSite/SlidePost.aspx");
                a.Post(new Dictionary<string, string> { { "tbxSlideName", name }, { "rblSlideMode", "0" }, { "ddlLockSite", "1" }, { "btnPost", "保 存" } });
            }
            // Both slide IDs are read back by name to find their rows in the list.
            object first = site.Sql("select SlideID from Slide where SlideName = '幻灯甲'"), second = site.Sql("select SlideID from Slide where SlideName = '幻灯乙'");
            a.Get("MicroSite/SlideList.aspx");
            // From the second slide's link, the lazy match runs to the next up-button postback,
            // whose target sits HTML-encoded in the page; the group captures that button's control
            // name.
            string up = Regex.Match(a.Body, "SlideID=" + second + "\"[\\s\\S]*?__doPostBack\\(&#39;(GridView1\\$ctl\\d+\\$btnUp)").Groups[1].Value;
            // Posting back that button moves the second slide up.
            a.Post(new Dictionary<string, string> { { "__EVENTTARGET", up }, { "__EVENTARGUMENT", "" } });
            // The second slide's link now appears before the first slide's link in the page.
            Assert.True(a.Body.IndexOf("SlideID=" + second + "\"") < a.Body.IndexOf("SlideID=" + first + "\""));
        }

        [Fact]
        public void Subscriber_list_shows_the_bound_WeChat_users()
        {
            // A subscriber bound to student 1 with user type 1.
            site.Sql("insert into wx_Users (OpenID, NickName, CID, CName, DateAndTime, UserType) values ('o-parent-1', '甲的家长', 1, '学生甲', '2026-12-13 10:00:00', 1)");
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            // The subscriber list shows both the nickname and the OpenID.
            a.Get("weixin/subscribeList.aspx");
            Assert.Contains("甲的家长", a.Body);
            Assert.Contains("o-parent-1", a.Body);
        }

        [Fact]
        public void WeChat_menu_pages_report_the_unreachable_server_and_payment_pages_report_wechat_pay_off()
        {
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            // wx_ApiUrl 指向本机没有服务的端口：读菜单与保存菜单都走页面自己的错误提示
            a.Get("weixin/menu.aspx");
            // The page shows its own setup error with code -1 when the configured WeChat server
            // cannot be reached.
            Assert.Contains("微信设置错误。错误码-1", a.Body);
            a.Get("weixin/menucode.aspx");
            // Saving a menu with an empty button list also reaches the unreachable server and
            // shows the save error with code -1.
            a.Post(new Dictionary<string, string> { { "tbxCode", "{\"button\":[]}" }, { "btnPost", "保 存" } });
            Assert.Contains("保存错误。错误码-1", a.Body);

            // 账单页链接的 wxpayment.aspx 即 weixin/payment 的支付页：未开启微信支付时转到学员的提示页
            long[] s = Seed("微信付款生", "80023007", "13800023007");
            SiteClient c = StudentLogin(s[0], "pw1");
            // Student, price and bill ID as the bill page's link would pass them.
            c.Get("wxpayment.aspx?studentid=" + s[0] + "&price=300&billid=1");
            // With WeChat Pay off, the student lands on the student error page with the message
            // checked next.
            Assert.Contains("/Mobile/Student/Error.aspx", c.Url);
            Assert.Contains("管理员未开启微信支付", c.Body);
        }

        [Fact]
        public void Wxweb_data_handler_lists_the_class_and_its_lessons_for_a_signed_in_user_only()
        {
            long[] s = Seed("接口生", "80023008", "13800023008");
            // 与学员约的课相同：没有助教（AssistantID -1，AssistantName 为空）
            site.Sql("update LessonTime set TeacherID = 1, TeacherName = '系统管理员', AssistantID = -1, Remark = '学员约课' where ClassID = " + s[2]);
            SiteClient n = new SiteClient(site);
            // An anonymous client is asked first.
            n.Get("wxweb/data.ashx?action=getclasslist&ClassID=" + s[2]);
            // Without a session the handler answers with errcode -1 instead of class data.
            Assert.Contains("\"errcode\":-1", n.Body);

            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            // A signed-in admin gets the class record with its ID.
            a.Get("wxweb/data.ashx?action=getclasslist&ClassID=" + s[2]);
            Assert.Contains("\"classid\":" + s[2], a.Body);
            // The lesson list is asked for with a lowercase classid parameter.
            a.Get("wxweb/data.ashx?action=getlessontimelist&classid=" + s[2]);
            // An assistant ID of -1 is listed with an empty assistant name rather than failing the
            // row.
            Assert.Contains("\"assistantname\":\"\"", a.Body);
            Assert.Contains("\"classid\":" + s[2], a.Body);
        }

        [Fact]
        public void Wxweb_basic_handler_lists_the_staff_to_a_signed_in_user_only()
        {
            // 未登录者得到“您尚未登录。”，而不是员工的姓名与编号
            SiteClient n = new SiteClient(site);
            // The anonymous request is refused with the not-signed-in message.
            n.Get("wxweb/basic.ashx?datas=user");
            Assert.Contains("您尚未登录。", n.Body);
            // No staff names leak to an anonymous caller.
            Assert.DoesNotContain("系统管理员", n.Body);

            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            a.Get("wxweb/basic.ashx?datas=user");
            // After admin login the staff list includes the administrator's name.
            Assert.Contains("系统管理员", a.Body);
        }

        [Fact]
        public void Data_handlers_list_and_show_a_lesson_booked_by_the_student_without_an_assistant()
        {
            long[] s = Seed("手机接口生", "80023170", "13800023170");
            // Lessons already on the class are removed so the booked lesson is the only one and
            // the highest ID.
            site.Sql("delete from LessonTime where ClassID = " + s[2]);
            SiteClient c = StudentLogin(s[0], "pw1");
            c.Get("Mobile/Student/BookLessonDay.aspx?today=" + DateTime.Today.AddDays(3).ToString("yyyy-MM-dd") + "&StuClassID=" + s[1]);
            // A one-lesson booking three days ahead, made through the student page like the other
            // booking tests.
            c.Post(new Dictionary<string, string> { { "ddlLessons", "1" }, { "ddlTeacher", "1" }, { "btnSave", "约 课" } });
            // The highest LessonTimeID on the class is the lesson just booked.
            long lesson = Convert.ToInt64(site.Sql("select max(LessonTimeID) from LessonTime where ClassID = " + s[2]));

            // 班级无班主任时学员约的课没有助教（AssistantID 为空）：三个数据接口的列表与明细都列出它
            SiteClient a = new SiteClient(site);
            a.Login("admin", "admin");
            // Each of the three handlers must both list the lesson and return it by ID.
            foreach (string h in new[] { "Mobile/data.ashx", "weixin/data.ashx", "wxweb/data.ashx" })
            {
                // The lesson ID must be followed directly by the class ID, so the JSON field order
                // is part of the check.
                Assert.Contains("\"lessontimeid\":" + lesson + ",\"classid\":" + s[2], a.Get(h + "?action=getlessontimelist&classid=" + s[2]));
                // The single-lesson answer carries the student-booking remark.
                Assert.Contains("\"remark\":\"学员约课\"", a.Get(h + "?action=getlessontime&lessontimeid=" + lesson));
            }
        }
    }
    /// <summary>
    /// 学员在微信中签到（weixin/signIn）与微信时钟发送队列中的通知。开关 StuWXSignIn、AutoPPAttend、wx 与微信接口地址 wx_ApiUrl 在站点的 Web.config 中（见 SmsServiceTests），
    /// 故改好再启动自己的站点，测试后复原；本机一个 HttpListener 代替微信服务器答 access_token 与 jsapi ticket。
    /// </summary>
    [Collection("swq")]
    public class WeixinSignInTests
    {
        /// <summary>
        /// 学员 21590061（密码 pw1）以微信登录后打开签到页，再做 body
        /// </summary>
        private static void Run(Action<SiteFixture, SiteClient> body)
        {
            int port;
            // The fake WeChat server starts first so its port can go into the configuration.
            HttpListener wx = Listen(out port);
            try
            {
                // Points wx_Ap iUrl at the local listener by replacing the existing setting, and
                // adds StuWXSignIn and AutoPPAttend at the start of appSettings.
                ServiceTests.WithConfig(old => Regex.Replace(old, "<add key=\"wx_ApiUrl\" value=\"[^\"]*\" />", "<add key=\"wx_ApiUrl\" value=\"http://127.0.0.1:" + port + "\" />")
                    .Replace("<appSettings>", "<appSettings><add key=\"StuWXSignIn\" value=\"1\" /><add key=\"AutoPPAttend\" value=\"1\" />"), site =>
                {
                    // The student is created inside the configured site, since WithConfig hands
                    // over its own site.
                    site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Password) values (21590061, '微信签到生', 1, '总校', 'pw1')");
                    SiteClient c = new SiteClient(site);
                    c.Get("Mobile/Login.aspx");
                    // Same phone student login as StudentLogin but against this site, with the
                    // form loaded first.
                    c.Post(new Dictionary<string, string> { { "hfdLoginType", "2" }, { "tbxUserName", "21590061" }, { "tbxPassword", "pw1" }, { "ValidateCode1$tbxValidateNum", c.Code() }, { "btnPost", "登 录" } });
                    // The openid_ cookie gives the session a WeChat identity for the sign-in
                    // pages.
                    c.Cookies.Add(new Cookie("openid_", "o-21590061", "/", "127.0.0.1"));
                    // A MicroMessenger User-Agent makes the pages treat the request as coming from
                    // inside WeChat.
                    c.UserAgent = "Mozilla/5.0 MicroMessenger/8.0";
                    body(site, c);
                });
            }
            finally
            {
                // Stopping in finally ends the listener even when the body fails, and lets the
                // responder loop exit.
                wx.Stop();
            }
        }

        /// <summary>
        /// 本机代替微信服务器的 HttpListener（答 access_token、jsapi ticket、发送成功与网页授权的用户 o-wx），port 为其端口
        /// </summary>
        internal static HttpListener Listen(out int port)
        {
            // Binding to port 0 lets the operating system choose a free loopback port, which is
            // read back and then released for HttpListener.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            HttpListener wx = new HttpListener();
            // HttpListener prefixes must end with a slash; this one covers every path on the
            // chosen port.
            wx.Prefixes.Add("http://127.0.0.1:" + port + "/");
            wx.Start();
            new Thread(() =>
            {
                // One fixed JSON body answers every request regardless of path, serving as token,
                // ticket, send result and authorised user o-wx at once.
                byte[] b = Encoding.UTF8.GetBytes("{\"access_token\":\"t\",\"errcode\":\"0\",\"ticket\":\"k\",\"openid\":\"o-wx\",\"sex\":\"1\"}");
                // Requests are served one at a time until the listener is stopped;
                // HttpListenerException is ignored and the loop then checks IsListening again.
                while (wx.IsListening)
                {
                    try { HttpListenerContext x = wx.GetContext(); x.Response.OutputStream.Write(b, 0, b.Length); x.Response.Close(); } catch (HttpListenerException) { }
                }
            }) { IsBackground = true }.Start();
            return wx;
        }

        [Fact]
        public void Wechat_notices_queued_one_after_another_are_each_sent_and_logged()
        {
            int port;
            HttpListener wx = Listen(out port);
            try
            {
                // Same fake server address as Run, but this site turns the wx switch from 0 to 1
                // and leaves sign-in off.
                ServiceTests.WithConfig(old => Regex.Replace(old, "<add key=\"wx_ApiUrl\" value=\"[^\"]*\" />", "<add key=\"wx_ApiUrl\" value=\"http://127.0.0.1:" + port + "\" />")
                    .Replace("<add key=\"wx\" value=\"0\" />", "<add key=\"wx\" value=\"1\" />"), site =>
                {
                    site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Password) values (21900021, '发送生', 1, '总校', 'pw1')");
                    site.Sql("insert into wx_Binds (OpenID, CID, UserType) values ('o-21900021', 21900021, 1)");
                    site.Sql("insert into wx_Remind (RemindID, RemindName, RemindType, template_id, Details, LockState) values (21900002, '发送通知', 'ann', 'TPL-S', 1, 1)");
                    SiteClient a = new SiteClient(site);
                    a.Login("admin", "admin");
                    // 微信时钟每 5 秒发一批：时钟见过空的队列之后排的一条也发出
                    for (long n = 1; n <= 2; n++)
                    {
                        // Waiting 6 seconds, longer than the 5-second batch period, makes sure the
                        // clock has seen an empty queue before each notice is queued.
                        Thread.Sleep(6000);
                        a.Get("Mobile/sendmsg.aspx?StudentID=21900021");
                        a.Post(new Dictionary<string, string> { { "rblMsgType", "21900002" }, { "tbxKeyword1Coder", "第" + n + "条" }, { "btnPost", "发送" } });
                        // Polls every 500 ms, at most 40 times (20 seconds), until the n-th
                        // successful send is logged.
                        for (int i = 0; i < 40 && (long)site.Sql("select count(*) from wx_SendLog where StudentID = 21900021 and Result = 1") < n; i++) Thread.Sleep(500);
                        // Exactly n successes: 1 after the first notice and 2 after the second, so
                        // neither is lost nor sent twice.
                        Assert.Equal(n, site.Sql("select count(*) from wx_SendLog where StudentID = 21900021 and Result = 1"));
                    }
                });
            }
            finally
            {
                wx.Stop();
            }
        }

        [Fact]
        public void Wechat_user_already_bound_binds_a_second_student_with_the_bind_scan()
        {
            Run((site, c) =>
            {
                site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Password) values (21940002, '二宝', 1, '总校', 'pw2')");
                // The OpenID the fake server returns is already bound to the first student.
                site.Sql("insert into wx_Users (OpenID, CID, CName, Password, UserType) values ('o-wx', 21590061, '微信签到生', 'pw1', 1)");
                // 扫码绑定（weixin/bindwx、loginv 的 oauth_login.ashx?action=bind）经微信授权回到绑定页：已绑定的微信号再绑定一名学员
                SiteClient p = new SiteClient(site);
                // The code c1 is exchanged at the fake server, which answers with OpenID o-wx, and
                // the bind page is shown.
                p.Get("weixin/oauth_response.aspx?action=bind&code=c1");
                p.Post(new Dictionary<string, string> { { "tbxUserName", "21940002" }, { "tbxPassword", "pw2" }, { "btnPost", "绑 定" } });
                // A second row now binds o-wx to the second student as a student binding.
                Assert.Equal(1L, site.Sql("select count(*) from wx_Users where OpenID = 'o-wx' and CID = 21940002 and UserType = 1"));
            });
        }

        [Fact]
        public void Staff_signing_in_through_WeChat_keeps_the_campus_chosen_on_the_phone()
        {
            Run((site, c) =>
            {
                site.Member("wx21940003", 1, 0);
                // The new member's user ID is needed for the group and WeChat binding rows.
                object uid = site.Sql("select UserID from Users where UserName = 'wx21940003'");
                // 员工的用户组在全局（0）与总校（1）；手机首页上选过总校（Mobile/frame/index 记下 DefaultSchoolID）
                site.Sql("insert into GroupUsers (UserGroupID, UserID, SchoolID) values ((select max(UserGroupID) from UserGroup), " + uid + ", 1)");
                // A staff binding (UserType 3) of o-wx, the OpenID the fake server hands back, to
                // the new member.
                site.Sql("insert into wx_Users (OpenID, CID, CName, Password, UserType) values ('o-wx', " + uid + ", 'wx21940003', 'pw1', 3)");
                SiteClient p = new SiteClient(site);
                // The cookie stands for the campus chosen earlier on the phone.
                p.Cookies.Add(new Cookie("DefaultSchoolID", "1", "/", "127.0.0.1"));
                // Authorisation without action signs the staff member in through WeChat.
                p.Get("weixin/oauth_response.aspx?code=c2");
                // The campus drop-down keeps school 1 selected.
                Assert.Contains("<option selected=\"selected\" value=\"1\">总校</option>", p.Body);
            });
        }

        [Fact]
        public void Student_opens_the_WeChat_sign_in_page_with_the_places_of_the_schools()
        {
            Run((site, c) =>
            {
                // Longitude and latitude of school 1 as the school page would store them.
                site.Sql("update School set Longitude = 114.3, Latitude = 30.5 where SchoolID = 1");
                // Opens the sign-in page as the WeChat student set up by Run.
                c.Get("weixin/signIn.aspx");
                Assert.Contains("微信签到生(21590061)", c.Body);
                // 校区的纬度、经度（基础资料的校区页所写）供定位找最近的校区
                Assert.Contains("var _schools = new Array(\"30.5,114.3,1,总校\");", c.Body);
            });
        }

        [Fact]
        public void Student_with_two_one_to_one_classes_signs_in_on_WeChat_to_the_class_chosen()
        {
            Run((site, c) =>
            {
                foreach (int k in new[] { 1, 2 })
                {
                    // Two one-to-one classes, 21590061 and 21590062, each with 10 lessons of 60
                    // minutes for teacher 1 at school 1.
                    site.Sql("insert into Class (ClassID, ClassName, CourseID, ClassroomID, Lessons, ClassType, AutoLT, StartDate, LessonMinute, TeacherID, SchoolID, SchoolName) values (2159006" + k + ", '微信一对一" + k + "', 0, 0, 10, 1, -1, '2026-01-01', 60, 1, 1, '总校')");
                    // Enrolments 21590071 and 21590072 put the student in both classes.
                    site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, QType, Lessons, DateAndTime, SchoolID, SchoolName) values (2159007" + k + ", 21590061, '微信签到生', 2159006" + k + ", '微信一对一" + k + "', 1, 1, 10, '2026-01-01', 1, '总校')");
                }
                c.Get("weixin/signIn.aspx");
                // 定位后页面填上校区与坐标再签到
                c.Post(new Dictionary<string, string> { { "hfdZB", "1" }, { "hfSchoolID", "1" }, { "btnPost", "签 到" } });
                // With two one-to-one enrolments the page asks which class to sign in to instead
                // of signing in.
                Assert.Contains("发现多门一对一课程，请选择！", c.Body);
                // ctl01 is the repeater's second item; the check expects attendance on 21590072,
                // the second enrolment inserted.
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repOne$ctl01$lbnSelect" } });
                // Exactly one attendance row is written for the chosen enrolment.
                Assert.Equal(1L, site.Sql("select count(*) from Attend where StuClassID = 21590072"));
            });
        }
    }
}
