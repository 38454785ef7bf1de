/*
 * End-to-end tests for student registration, enrolment, leave and class-change pages, run against
 * a live site over HTTP. Each test seeds rows with site.Sql, logs in where needed, and GETs a page
 * so its form is loaded. It then POSTs the fields a browser would send, sometimes first as a
 * postback that names __EVENTTARGET, and checks the returned page or URL and the database.
 * NetRegTests rewrites the site's configuration to turn on online registration and runs against
 * that site. RegisterTests shares one fixture site across its tests, so rows one test leaves
 * behind are visible to later ones; helpers reset students and filler classes wherever a test
 * depends on exact totals. The trial-licence tests show a 16th student refused when 15 exist and a
 * 6th class refused when 5 exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 试用版授权下网上报名页（Mobile/reg、Mobile/allreg）对学员数的限制。网上报名的开关在站点的 Web.config 中，
    /// 故同 SmsServiceTests 改好 Web.config 再启动自己的站点，测试后复原；与别的写 Web.config 的测试不并行。
    /// </summary>
    [Collection("swq")]
    public class NetRegTests
    {
        /// <summary>
        /// 开着网上报名的站点（改好 Web.config 再启动，测试后复原）
        /// </summary>
        private static void OnlineSite(Action<SiteFixture> test)
        {
            // The Replace only takes effect when the configuration holds that exact NetReg element
            // with this spacing; otherwise the text passes through unchanged. The replacement also
            // adds a SupportNetReg key set to true next to it.
            ServiceTests.WithConfig(old => old.Replace("<add key=\"NetReg\" value=\"false\" />", "<add key=\"NetReg\" value=\"true\" /><add key=\"SupportNetReg\" value=\"true\" />"), site =>
            {
                // The test body runs inside WithConfig, so it executes while the rewritten
                // configuration is in force.
                test(site);
            });
        }

        /// <summary>
        /// Seeds 15 students directly, then tries one more registration on each online page and
        /// checks that both pages refuse it.
        /// </summary>
        [Fact]
        public void Trial_licence_refuses_the_16th_student_on_the_online_registration_pages()
        {
            OnlineSite(site =>
            {
                // IDs run from 21040011 to 21040025. Phones are "1350000" followed by 1000 + i, so
                // i = 1 gives 13500001001, which keeps each seeded row distinct.
                for (int i = 1; i <= 15; i++)
                    site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Phone) values (" + (21040010 + i) + ", '网报已有" + i + "', 1, '总校', '1350000" + (1000 + i) + "')");
                // Both pages are checked in one test, so the second page also sees exactly 15
                // students, because the first page's attempt must have been refused.
                foreach (string page in new[] { "Mobile/reg.aspx", "Mobile/allreg.aspx" })
                {
                    // Each page gets a new client, so the second page does not carry over state
                    // from the first page's refusal.
                    SiteClient c = new SiteClient(site);
                    // The form is fetched before posting so the post is made against this page's
                    // loaded form.
                    c.Get(page);
                    c.Post(new Dictionary<string, string> { { "tbxStudentName", "网报第十六个" }, { "tbxPhone", "13500002016" }, { "rblStudentType", "1" }, { "rblSex", "0" },
                        { "ddlSchool", "1" }, { "ddlMedia", "1" }, { "ddlLockState", "1" }, { "cbxXY", "on" }, { "btnPost", "报 名" } });
                    // The refusal text may come back in a redirect's query string or in the page
                    // itself. The URL is decoded and joined with the body so either place
                    // satisfies the check.
                    Assert.Contains("对不起，学员人数超出试用版范围！", HttpUtility.UrlDecode(c.Url) + c.Body);
                }
                // The count is checked after both pages. A refusal that still wrote a row on
                // either page would raise it above 15.
                Assert.Equal(15L, site.Sql("select count(*) from Student"));
            });
        }

        /// <summary>
        /// Posts the same form twice: first without the agreement checkbox, which must be rejected,
        /// then with it, which must register the student.
        /// </summary>
        [Fact]
        public void Online_registration_takes_the_student_who_ticks_the_agreement()
        {
            OnlineSite(site =>
            {
                SiteClient c = new SiteClient(site);
                c.Get("Mobile/reg.aspx");
                // The form leaves out cbxXY at first. Because f is reused, the second post differs
                // only in that one field.
                Dictionary<string, string> f = new Dictionary<string, string> { { "tbxStudentName", "网报同意" }, { "tbxPhone", "13500002151" }, { "rblStudentType", "1" }, { "rblSex", "0" },
                    { "ddlSchool", "1" }, { "ddlMedia", "1" }, { "ddlLockState", "1" }, { "btnPost", "报 名" } };
                // 未勾选“我已阅读并同意”服务条款：不收
                c.Post(f);
                // As with the trial-licence refusal, the message is looked for in the decoded URL
                // and the body together.
                Assert.Contains("未同意协议无法注册。", HttpUtility.UrlDecode(c.Url) + c.Body);
                // No student may be written by the rejected attempt. This also shows the table
                // starts empty on this site.
                Assert.Equal(0L, site.Sql("select count(*) from Student"));
                // 勾选后报名成功
                f["cbxXY"] = "on";
                // The page is fetched again before the second post, so it is made from a freshly
                // loaded form rather than the rejection response.
                c.Get("Mobile/reg.aspx");
                c.Post(f);
                Assert.Contains("报名成功。", c.Body);
                // The count is by name, so it checks that this particular registration was stored
                // exactly once.
                Assert.Equal(1L, site.Sql("select count(*) from Student where StudentName = '网报同意'"));
            });
        }
    }

    /// <summary>
    /// 001 的前台报名：学员报名（Register/PostStudent）、一对一开班并报班（Register/PostOneClass），
    /// 以及试用版授权（无序列号）下页面自身对学员数与班级数的限制，经 HTTP 访问启动的站点。
    /// </summary>
    public class RegisterTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// One site is shared by every test in this class through IClassFixture. Database rows
        /// persist between tests unless a test or helper removes them.
        /// </summary>
        private readonly SiteFixture site;

        /// <summary>
        /// xUnit builds a new instance for each test, so this constructor runs before every test.
        /// The count check on the course is what keeps the seed inserts from repeating.
        /// </summary>
        public RegisterTests(SiteFixture site)
        {
            // Keeps the shared fixture for use by the helpers and tests below.
            this.site = site;
            // 开班要用的课程与教室（各测试共用，只建一次）
            if ((long)site.Sql("select count(*) from Course where CourseName = '钢琴'") == 0)
            {
                // The tests post course, classroom and teacher choices as value 1, so they count
                // on these seeded rows and the site's own default rows being the ones at ID 1.
                site.Sql("insert into Course (CourseName, CourseTypeID, UnitPrice, LessonMinute, Orders, LockState) values ('钢琴', 1, 100, 45, 1, 1)");
                // Classroom seating is 10 and it belongs to school 1, matching the ddlSchool and
                // ddlClassroom value 1 posted when opening classes.
                site.Sql("insert into Classroom (ClassroomName, SchoolID, Seating, Orders, LockState) values ('101', 1, 10, 1, 1)");
                // 课程顾问（员工由站点缓存，在第一个页面读它之前写入）
                site.Sql("insert into Users (UserName, TrueName, Password, UserFace, SchoolID, SchoolName, LockState) values ('ligw', '李顾问', 'x', '1.gif', 1, '总校', 1)");
            }
        }

        #region 辅助
        /// <summary>
        /// 学员表恰为 count 个补上的学员（试用版按学员总数限制：先删去本类其他测试留下的学员）
        /// </summary>
        private void StudentsUpTo(int count)
        {
            // Every student is deleted, not only fillers, because the trial limit counts the whole
            // table. Passing 0 just leaves the table empty.
            site.Sql("delete from Student");
            // For count = 14, IDs run from 209900000 to 209900013 and names from filler0 to
            // filler13.
            for (long i = 0; i < count; i++)
            {
                // InsertTime is fixed rather than the current time, so these rows look like old
                // entries to any page that treats recent students differently.
                site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (" + (209900000 + i) + ", 'filler" + i + "', 1, '总校', 1, 1, '2026-01-01')");
            }
        }

        /// <summary>
        /// 班级表补到 count 个班级（多出的只删补上的）
        /// </summary>
        private void ClassesUpTo(int count)
        {
            // Only rows named filler are removed. Classes other tests created stay and are counted
            // on the next line.
            site.Sql("delete from Class where ClassName like 'filler%'");
            // If n is already at or above count, the loop below adds nothing. With 2 real classes,
            // ClassesUpTo(5) adds fillers 2 to 4 with IDs 20990002 to 20990004.
            long n = (long)site.Sql("select count(*) from Class");
            for (long i = n; i < count; i++)
            {
                // Filler classes point at course 1 and school 1, like the seeded course, so they
                // look like real classes to the pages that count them.
                site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID) values (" + (20990000 + i) + ", 'filler" + i + "', 1, '钢琴', 1)");
            }
        }

        /// <summary>
        /// 以报名页登记一个学员（浏览器会带上的选择与默认值一并提交）
        /// </summary>
        private void PostStudent(SiteClient c, string name, string phone, string query = "")
        {
            // query is appended as-is. An empty string registers a new student, while
            // "?StudentID=..." or "?PotentialID=..." opens the same page for an existing student
            // or a prospect.
            c.Get("Register/PostStudent.aspx" + query);
            // Every select list gets a value, as a browser would send one for each. Callers check
            // the result through the URL, the body or the database.
            c.Post(new Dictionary<string, string>
            {
                { "tbxStudentName", name }, { "tbxPhone", phone }, { "rblStudentType", "1" }, { "rblSex", "1" },
                { "ddlSchool", "1" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "ddlMedia", "1" },
                { "ddlUser", "1" }, { "ddlConsultant", "1" }, { "ddlGrade", "一年级" }, { "ddlFingerState", "0" },
                { "ddlLockState", "1" }, { "btnPost", "保 存" }
            });
        }

        /// <summary>
        /// 学员买了一个 10 课时、用于钢琴课（范围 1 指定课程）的课时包，以一对一开班页用它开班并报班
        /// </summary>
        private void PostOneClass(SiteClient c, int studentID)
        {
            // UseScope 1 limits the package to a named course (course 1 here). It holds 10 lessons
            // at 100 for a fee of 1000.
            site.Sql("insert into StuCourse (StudentID, Title, CourseID, CourseName, TotalFee, Lessons, UnitPrice, UseScope, LockState) values (" + studentID + ", '钢琴10课时', 1, '钢琴', 1000, 10, 100, 1, 1)");
            // The newest StuCourseID is taken as the package just inserted, which holds as long as
            // nothing else inserts packages in between.
            string stuCourseID = site.Sql("select max(StuCourseID) from StuCourse").ToString();
            // The page is opened with StudentID in the query, so the class it creates is for that
            // student.
            c.Get("Register/PostOneClass.aspx?StudentID=" + studentID);
            // The page proposes a class ID in tbxClassID, and it is read back so the post submits
            // the same number. If the input is not found, the match is empty and an empty ID is
            // posted.
            string classID = Regex.Match(c.Body, "value=\"(\\d+)\" name=\"tbxClassID\"").Groups[1].Value;
            // This first post sets __EVENTTARGET to ddlStuCourse, so the page treats it as a
            // change of the package list rather than a submit.
            Dictionary<string, string> f = new Dictionary<string, string>
            {
                { "ddlStuType", "0" }, { "ddlStuCourse", stuCourseID }, { "ddlCourseType", "0" }, { "tbxClassID", classID },
                { "ddlAutoAbsent", "-1" }, { "ddlAbsentDepleteLesson", "-1" }, { "ddlLeaveDepleteLesson", "-1" },
                { "ddlAutoAttendLD", "-1" }, { "ddlContinueReg", "1" }, { "ddlSourceClass", "0" }, { "__EVENTTARGET", "ddlStuCourse" }
            };
            // 选课时包：回发后课程列表只列出课时包可用的课程
            c.Post(f);
            // The course list must come back with course 1 selected. Otherwise the later submit
            // would pick a course the package cannot cover.
            Assert.Contains("<option selected=\"selected\" value=\"1\">钢琴</option>", c.Body);
            // Clearing the event target turns the next post into a button submit driven by
            // btnSubmit.
            f["__EVENTTARGET"] = "";
            // Course type is switched from 0 to 1 only for the submit. The first postback used 0
            // while the package was being chosen.
            f["ddlCourseType"] = "1";
            f["ddlCourse"] = "1";
            f["tbxClassName"] = "钢琴一对一";
            // Lessons and price match the package, 10 × 100 = 1000, so the class is sized to what
            // the package covers.
            f["tbxLessons"] = "10";
            f["tbxUnitPrice"] = "100";
            f["tbxLessonMinute"] = "45";
            f["tbxStartDate"] = DateTime.Today.ToString("yyyy-MM-dd");
            f["ddlTeacher"] = "1";
            f["ddlSchool"] = "1";
            f["ddlClassroom"] = "1";
            f["ddlPostSchool"] = "1";
            f["ddlUser"] = "1";
            f["tbxDateAndTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            f["btnSubmit"] = "创建班级";
            // The outcome, a new class or a refusal, is left for the caller to check from c.Url,
            // c.Body and the tables.
            c.Post(f);
        }
        #endregion

        /// <summary>
        /// Registers one student through the front-desk page and follows the result into the list
        /// and detail pages.
        /// </summary>
        [Fact]
        public void Front_desk_registers_a_student()
        {
            // The student table is emptied first so a leftover student with the same name cannot
            // match the count.
            StudentsUpTo(0);
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            PostStudent(c, "王小明", "13800000001");

            // 新学号为当年年份后接 5 位序号；报名后转到收费（AddStudent）
            Assert.Equal(1L, site.Sql("select count(*) from Student where StudentName = '王小明' and Phone = '13800000001' and SchoolID = 1 and MediaID = 1 and UserID = 1"));
            // The single-row query is cast straight to long, so it depends on exactly one student
            // with this name.
            long id = (long)site.Sql("select StudentID from Student where StudentName = '王小明'");
            // Integer division by 100000 drops the 5-digit serial. For a current-year ID ending in
            // 00001, the quotient is the year itself.
            Assert.Equal(DateTime.Now.Year, id / 100000);
            // Redirecting to the charge page with the new ID shows that registration went straight
            // on to charging.
            Assert.Contains("AddStudent.aspx?StudentID=" + id, c.Url);

            // 学员列表按姓名查得到，点开为学员的基本信息
            c.Get("Register/StudentList.aspx?StudentName=" + HttpUtility.UrlEncode("王小明"));
            // The list must link to the detail page by ID and show the phone, so the name search
            // found the right row.
            Assert.Contains("StudentShow.aspx?StudentID=" + id, c.Body);
            Assert.Contains("13800000001", c.Body);
            c.Get("Register/StudentShow.aspx?StudentID=" + id);
            Assert.Contains("王小明", c.Body);
            // The detail page must show the media name for MediaID 1, which was posted as ddlMedia
            // 1.
            Assert.Contains("网络", c.Body);
        }

        /// <summary>
        /// Deletes one student from the list page and shows that a second student who has a class
        /// enrolment cannot be deleted.
        /// </summary>
        [Fact]
        public void The_student_list_deletes_a_student_in_no_class_and_refuses_one_in_a_class()
        {
            // 录入不久的学员，列表才给出删除按钮
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // InsertTime is the current time here, unlike the fillers. The existing comment says
            // only recent students get a delete button.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21010001, '待删学员', 1, '总校', 1, 1, '" + now + "')");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21010002, '在班学员', 1, '总校', 1, 1, '" + now + "')");
            // This StuClass row is the dependency that must stop the second student from being
            // deleted.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, SchoolID) values (21010002, '在班学员', 21010001, '删学员班', 1)");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // Delete$0 is the GridView command for row 0. Each list is filtered by one name, so
            // row 0 is that student.
            var delete = new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Delete$0" } };

            c.Get("Register/StudentList.aspx?StudentName=" + HttpUtility.UrlEncode("待删学员"));
            c.Post(delete);
            // The first student has no dependent rows, so the delete goes through.
            Assert.Equal(0L, site.Sql("select count(*) from Student where StudentID = 21010001"));

            // 仍有选班的学员不删，页面报出依赖它的表（Constraint.DelStudent）
            c.Get("Register/StudentList.aspx?StudentName=" + HttpUtility.UrlEncode("在班学员"));
            // For the enrolled student the post is expected to throw, and the exception message
            // carries the page's report of the dependent table.
            Exception ex = Assert.ThrowsAny<Exception>(() => c.Post(delete));
            Assert.Contains("选班表(StuClass)", ex.Message);
            // The enrolled student must still be there after the refused delete.
            Assert.Equal(1L, site.Sql("select count(*) from Student where StudentID = 21010002"));
        }

        /// <summary>
        /// Saves a student's details without uploading a photo and checks that the stored photo is
        /// still shown afterwards.
        /// </summary>
        [Fact]
        public void Editing_a_student_without_a_new_photo_keeps_the_photo_shown_on_the_leave_page()
        {
            // DateAndTime and InsertTime are both set to now, so the edit page treats the row like
            // a freshly entered student.
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Photo holds a short blob literal and ExistPhoto is 1, so there is a stored photo for
            // the edit to keep.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, DateAndTime, InsertTime, Photo, ExistPhoto) values (21470001, '有照片', 1, '总校', 1, 1, '" + now + "', '" + now + "', X'89504E47', 1)");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The post carries no file field, so the save must leave Photo and ExistPhoto alone
            // while changing the name.
            PostStudent(c, "有照片改名", "13800000071", "?StudentID=21470001");
            // The rename shows that the edit was actually saved before the photo is checked.
            Assert.Equal(1L, site.Sql("select count(*) from Student where StudentID = 21470001 and StudentName = '有照片改名'"));
            // 老师的请假页按 ExistPhoto 显示学员相片
            Assert.Contains("id=\"imgPhoto\"", c.Get("Teacher/PostLeave.aspx?StudentID=21470001"));
        }

        /// <summary>
        /// Opens an existing student for editing and checks that the stored province, city and area
        /// are selected on the page.
        /// </summary>
        [Fact]
        public void Editing_a_student_at_the_desk_keeps_the_stored_province_city_and_area_selected()
        {
            // 编辑学员时省市区下拉框列出并选中档案中的值（地址默认选值），保存时随表单提交；此前下拉框为空，保存即清空
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // The address values are stored directly so the page has something to preselect when
            // it opens.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, DateAndTime, InsertTime, Province, City, Area) values (22550001, '地址生', 1, '总校', 1, 1, '" + now + "', '" + now + "', '广东省', '深圳市', '南山区')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/PostStudent.aspx?StudentID=22550001");
            // The page writes the selection as one script call that pairs each list with its
            // stored value, so the test matches that exact text.
            Assert.Contains("'ddlProvince','广东省','ddlCity','深圳市','ddlArea','南山区'", c.Body);
        }

        /// <summary>
        /// Opens a student whose stored StudentType matches no listed option and checks which role
        /// the edit page selects.
        /// </summary>
        [Fact]
        public void Editing_a_student_whose_role_is_no_longer_listed_opens_under_the_default_role()
        {
            // 档案中的报名类型已不在列表中（角色已删）：编辑页选上默认角色，省市区照常选中
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // StudentType 2334099 matches no listed role, so the page cannot select the stored
            // value.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, DateAndTime, InsertTime, Province, City, Area) values (2334002, '旧角色生', 1, '总校', 2334099, 1, '" + now + "', '" + now + "', '广东省', '深圳市', '南山区')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/PostStudent.aspx?StudentID=2334002");
            // The first radio, value 1, must be the checked one. The pattern contains no regex
            // metacharacters, so it matches the literal text.
            Assert.Matches("<input id=\"rblStudentType_0\" type=\"radio\" name=\"rblStudentType\" value=\"1\" checked=\"checked\"", c.Body);
            Assert.Contains("'ddlProvince','广东省','ddlCity','深圳市','ddlArea','南山区'", c.Body);
        }

        /// <summary>
        /// Types a name into the short-code box and checks that the matching consultant is
        /// selected.
        /// </summary>
        [Fact]
        public void Typing_the_consultant_name_in_the_short_code_box_chooses_the_consultant()
        {
            // Students are cleared, but the consultant seeded in the constructor stays because it
            // lives in Users.
            StudentsUpTo(0);
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/PostStudent.aspx");
            // Posting the box's own name as __EVENTTARGET simulates the postback a browser sends
            // when the text changes.
            c.Post(new Dictionary<string, string> { { "SimpleCode1$tbxCode", "李顾问" }, { "__EVENTTARGET", "SimpleCode1$tbxCode" } });
            // \d+ accepts any user ID, because the consultant's ID depends on when the constructor
            // inserted it.
            Assert.Matches("<option selected=\"selected\" value=\"\\d+\">李顾问</option>", c.Body);
        }

        /// <summary>
        /// Makes the asynchronous request the school box sends on focus and checks that a
        /// previously stored school comes back.
        /// </summary>
        [Fact]
        public void Focusing_the_school_box_of_the_registration_page_lists_the_schools_typed_before()
        {
            // 字典控件（UserCol/Dictionary）以异步回发取词，词表脚本只随它所在的 UpdatePanel（up）回来
            site.Sql("insert into Dictionary (DictionaryName, DictionaryType, Orders, LockState) values ('实验小学', 8, 1, 1)");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/PostStudent.aspx");
            // ScriptManager1 names the panel twice, and __ASYNCPOST true marks a partial postback,
            // so only that panel's content is returned.
            c.Post(new Dictionary<string, string> { { "ScriptManager1", "Dictionary1$UpdatePanel2|Dictionary1$UpdatePanel2" }, { "__EVENTTARGET", "Dictionary1$UpdatePanel2" }, { "__EVENTARGUMENT", "tbxSchool$8" }, { "__ASYNCPOST", "true" } });
            Assert.Contains("divSelect.innerHTML = links", c.Body);
            // The word is HTML-encoded before matching, because the response carries it encoded.
            Assert.Contains(HttpUtility.HtmlEncode("实验小学"), c.Body);
        }

        /// <summary>
        /// Edits a student to give them a card number a user already holds, and checks where the
        /// card ends up.
        /// </summary>
        [Fact]
        public void Editing_a_student_with_a_users_sign_in_card_takes_the_card_from_the_user()
        {
            // 员工的卡号登记给学员：同报名时一样从员工处清去，卡号只留在学员名下
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // The user's SignInID is the same text that is typed into the student's card box
            // below.
            site.Sql("insert into Users (UserName, TrueName, Password, UserFace, SchoolID, SchoolName, LockState, SignInID) values ('kahao', '卡号员工', 'x', '1.gif', 1, '总校', 1, '23540001')");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, DateAndTime, InsertTime) values (23540001, '换卡生', 1, '总校', 1, 1, '" + now + "', '" + now + "')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/PostStudent.aspx?StudentID=23540001");
            c.Post(new Dictionary<string, string>
            {
                { "tbxStudentName", "换卡生" }, { "tbxPhone", "13800023540" }, { "tbxSignInID", "23540001" }, { "rblStudentType", "1" }, { "rblSex", "1" },
                { "ddlSchool", "1" }, { "tbxDateAndTime", now }, { "ddlMedia", "1" }, { "ddlUser", "1" }, { "ddlConsultant", "1" }, { "ddlGrade", "一年级" },
                { "ddlFingerState", "0" }, { "ddlLockState", "1" }, { "btnPost", "保 存" }
            });
            // The student row must now hold the card number.
            Assert.Equal("23540001", site.Sql("select SignInID from Student where StudentID = 23540001"));
            // The user's card must be cleared to an empty string, not left unchanged, so the card
            // belongs to one record only.
            Assert.Equal("", site.Sql("select SignInID from Users where UserName = 'kahao'"));
        }

        /// <summary>
        /// Registers a student from a prospect record and checks that the prospect is marked as
        /// enrolled and linked to the new student.
        /// </summary>
        [Fact]
        public void Registering_a_prospect_marks_that_prospect_enrolled_though_the_phone_differs()
        {
            // Students are cleared so the StudentID lookup below by name finds exactly one row.
            StudentsUpTo(0);
            // 咨询时留的是家长电话，报名时填学员本人的：按所带的咨询编号认领，不靠电话
            site.Sql("insert into Potential (PotentialName, Phone, StatusID, StatusName, SchoolID, UserID, TrueName, DateAndTime) values ('转正生', '13800000061', 1, '一般', 1, 1, '系统管理员', '2026-12-01')");
            // The newest PotentialID is taken as the prospect just inserted and is passed to the
            // page in the query.
            long pid = Convert.ToInt64(site.Sql("select max(PotentialID) from Potential"));
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The prospect's phone ends in 61 and the student's in 62, so only the PotentialID can
            // link the two.
            PostStudent(c, "转正生", "13800000062", "?PotentialID=" + pid);

            // The prospect's StatusID must change from 1 to 3.
            Assert.Equal(3, Convert.ToInt32(site.Sql("select StatusID from Potential where PotentialID = " + pid)));
            // The prospect must be linked to the student just created, by the same StudentID.
            Assert.Equal(Convert.ToInt64(site.Sql("select StudentID from Student where StudentName = '转正生'")), Convert.ToInt64(site.Sql("select StudentID from Potential where PotentialID = " + pid)));
        }

        /// <summary>
        /// Fills the student table to 14, lets a 15th registration through and checks that a 16th
        /// is refused.
        /// </summary>
        [Fact]
        public void Trial_licence_refuses_the_16th_student_on_the_registration_page()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 14 fillers plus the post below make 15, which must still be accepted.
            StudentsUpTo(14);
            PostStudent(c, "第十五个", "13800000015");
            Assert.Equal(1L, site.Sql("select count(*) from Student where StudentName = '第十五个'"));

            // This is the 16th student, so the page must refuse it.
            PostStudent(c, "第十六个", "13800000016");
            Assert.Contains("对不起，学员人数超出试用版范围！", HttpUtility.UrlDecode(c.Url) + c.Body);
            Assert.Equal(0L, site.Sql("select count(*) from Student where StudentName = '第十六个'"));
            // A total of exactly 15 shows the 15th was written and the 16th was not.
            Assert.Equal(15L, site.Sql("select count(*) from Student"));
        }

        /// <summary>
        /// Shows the same 16th-student limit on the phone page.
        /// </summary>
        [Fact]
        public void Trial_licence_refuses_the_16th_student_on_the_phone_student_page()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // With 15 fillers already present, this first post is the 16th student.
            StudentsUpTo(15);
            c.Get("Mobile/Affairs/PostStudent.aspx");
            // The phone page names its phone field tbxMobileTel instead of tbxPhone.
            c.Post(new Dictionary<string, string>
            {
                { "tbxStudentName", "手机第十六个" }, { "tbxMobileTel", "13800000116" }, { "rblStudentType", "1" }, { "rblSex", "0" }, { "ddlSchool", "1" },
                { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "ddlMedia", "1" }, { "ddlUser", "1" }, { "ddlLockState", "1" }, { "btnPost", "保 存" }
            });
            Assert.Contains("对不起，学员人数超出试用版范围！", HttpUtility.UrlDecode(c.Url) + c.Body);
            Assert.Equal(0L, site.Sql("select count(*) from Student where StudentName = '手机第十六个'"));
        }

        /// <summary>
        /// Posts province, city and area on the phone page and checks that all three are stored.
        /// </summary>
        [Fact]
        public void Phone_student_page_keeps_the_province_city_and_area_chosen()
        {
            // 省市区下拉框由地址脚本在浏览器中填充，保存时按提交的值记下（同电脑版报名页）
            StudentsUpTo(0);
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Mobile/Affairs/PostStudent.aspx");
            c.Post(new Dictionary<string, string>
            {
                { "tbxStudentName", "手机地址生" }, { "tbxMobileTel", "13800000117" }, { "rblStudentType", "1" }, { "rblSex", "0" }, { "ddlSchool", "1" },
                { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "ddlMedia", "1" }, { "ddlUser", "1" }, { "ddlLockState", "1" },
                { "ddlProvince", "广东省" }, { "ddlCity", "深圳市" }, { "ddlArea", "南山区" }, { "btnPost", "保 存" }
            });
            // The three columns are joined with '|' so one comparison checks all three values and
            // their order.
            Assert.Equal("广东省|深圳市|南山区", site.Sql("select Province || '|' || City || '|' || Area from Student where StudentName = '手机地址生'"));
        }

        /// <summary>
        /// Opens a one-to-one class from a lesson package and checks the class and the enrolment
        /// that result.
        /// </summary>
        [Fact]
        public void A_lesson_package_opens_a_one_to_one_class_and_enrols_the_student()
        {
            // Both helpers run so neither the student limit nor the class limit can refuse this
            // class.
            StudentsUpTo(0);
            ClassesUpTo(0);
            // A student is inserted directly after clearing, so the page has one student to open
            // the class for.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Phone) values (209800901, '赵一', 1, '总校', '138')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            PostOneClass(c, 209800901);

            // 开班后转到学员的选班列表，列出新班
            Assert.Contains("StuClass.aspx?StudentID=209800901", c.Url);
            Assert.Contains("钢琴一对一", c.Body);
            // The class must carry the course, teacher and classroom posted as 1.
            Assert.Equal(1L, site.Sql("select count(*) from Class where ClassName = '钢琴一对一' and CourseID = 1 and TeacherID = 1 and ClassroomID = 1"));
            // The join by class name checks that the student was enrolled in the new class, not
            // only that the class was made.
            Assert.Equal(1L, site.Sql("select count(*) from StuClass inner join Class on StuClass.ClassID = Class.ClassID where StuClass.StudentID = 209800901 and Class.ClassName = '钢琴一对一'"));
        }

        /// <summary>
        /// Enrols a student in an existing class using a lesson package and checks that the
        /// enrolment takes the package's lessons and price.
        /// </summary>
        [Fact]
        public void Enrolling_into_a_class_with_a_lesson_package_takes_the_package_lessons_and_price()
        {
            StudentsUpTo(0);
            ClassesUpTo(0);
            // Course 1 is given lesson units here, so the bill item below uses the same unit as
            // the course.
            site.Sql("update Course set UnitID = 1, UnitName = '课时' where CourseID = 1");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21240002, '吴六', 1, '总校', 1, 1, '2026-01-01')");
            // The class has 30 lessons, so a stored 20 can only have come from the package.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, SchoolID, SchoolName, StartDate, Lessons) values (21240002, '钢琴大班', 1, '钢琴', 0, 1, '总校', '2026-12-01', 30)");
            // The package is 20 lessons at 80 (1600 in total), with its fee matching the bill of
            // 1600 below.
            site.Sql("insert into StuCourse (StudentID, Title, CourseID, CourseName, TotalFee, Lessons, UnitPrice, UseScope, LockState, EndDate, InsertTime) values (21240002, '钢琴20课时', 1, '钢琴', 1600, 20, 80, 1, 1, '2027-06-30', '2026-12-01')");
            string stuCourseID = site.Sql("select max(StuCourseID) from StuCourse").ToString();
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, UserID, TrueName, InsertTime) values (212412010001, 21240002, '吴六', '2026-12-01', 1600, 1600, 1600, 1, '系统管理员', '2026-12-01')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName) values (212412010001, 1, '钢琴', 1, 1, 80, 20, 1, '课时')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // GetUrl is URL-encoded, with %3f for ? and %3d for =, so the return address stays
            // inside one query value.
            c.Get("Register/PostStuClass.aspx?StudentID=21240002&ProductID=1&ClassID=21240002&BillItemID=" + site.Sql("select max(BillItemID) from BillItem") + "&GetUrl=StuClass.aspx%3fStudentID%3d21240002");
            Dictionary<string, string> f = new Dictionary<string, string>
            {
                { "ddlStuType", "0" }, { "ddlStuCourse", stuCourseID }, { "ddlLessonClip", "0" }, { "ddlScState", "1" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "__EVENTTARGET", "ddlStuCourse" }
            };
            // This first post, naming ddlStuCourse, is the package-selection postback.
            c.Post(f);
            // 选了课时包，课时与单价框锁住且为空：保存后选班按课时包记 20 课时、单价 80
            f["__EVENTTARGET"] = "";
            f["btnSave"] = "保 存";
            c.Post(f);
            // The stored lessons are 20, taken from the package rather than the class's 30.
            Assert.Equal(20m, Convert.ToDecimal(site.Sql("select Lessons from StuClass where StudentID = 21240002 and ClassID = 21240002")));
            // The stored unit price is 80, taken from the package rather than the course's 100.
            Assert.Equal(80m, Convert.ToDecimal(site.Sql("select UnitPrice from StuClass where StudentID = 21240002 and ClassID = 21240002")));
        }

        /// <summary>
        /// Enrols a student as a normal enrolment and checks which StuType value is stored.
        /// </summary>
        [Fact]
        public void Enrolling_at_the_desk_as_normal_stores_a_formal_enrolment_not_a_trial()
        {
            // 选班类型“正常”存为正式（StuClassType.正式 = 1）；0 是试听，考勤从钱包扣费时记“试听-”
            StudentsUpTo(0);
            ClassesUpTo(0);
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (22270001, '正常生', 1, '总校', 1, 1, '2026-01-01')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, SchoolID, SchoolName, StartDate, Lessons) values (22270001, '正常班', 1, '钢琴', 0, 1, '总校', '2026-12-01', 30)");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, UserID, TrueName, InsertTime) values (22270001, 22270001, '正常生', '2026-12-01', 1000, 1000, 1000, 1, '系统管理员', '2026-12-01')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName) values (22270001, 1, '钢琴', 1, 1, 100, 10, 1, '课时')");
            c.Get("Register/PostStuClass.aspx?StudentID=22270001&ProductID=1&ClassID=22270001&BillItemID=" + site.Sql("select max(BillItemID) from BillItem") + "&GetUrl=StuClass.aspx%3fStudentID%3d22270001");
            // Starting at the ddlStuType list, the pattern lazily skips options until the one
            // whose text is the normal label, and Groups[2] is that option's value. If nothing
            // matches, an empty type is posted.
            string normal = Regex.Match(c.Body, "name=\"ddlStuType\"[^<]*(<option[^>]*>[^<]*</option>\\s*)*?<option[^>]*value=\"(\\d+)\">正常</option>").Groups[2].Value;
            c.Post(new Dictionary<string, string>
            {
                { "ddlStuType", normal }, { "ddlStuCourse", "0" }, { "ddlLessonClip", "0" }, { "tbxLessons", "10" }, { "tbxUnitPrice", "100" }, { "ddlScState", "1" },
                { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" }
            });
            // StuType is read before the class is deleted, and the class is deleted before the
            // assertion, so the class is removed even when the assertion fails.
            object stuType = site.Sql("select StuType from StuClass where StudentID = 22270001 and ClassID = 22270001");
            // Deleting the class keeps this test from adding to the class count that other tests
            // check.
            site.Sql("delete from Class where ClassID = 22270001");
            Assert.Equal(1, Convert.ToInt32(stuType));
        }

        /// <summary>
        /// Edits an existing enrolment and checks the wording of the line written to the system
        /// log.
        /// </summary>
        [Fact]
        public void Editing_an_enrolment_logs_a_readable_line_with_the_user_and_time_filled_in()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21340002, '改班生', 1, '总校', 1, 1, '2026-01-01')");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, SchoolID, SchoolName, StartDate, Lessons) values (21340002, '改班班', 1, '钢琴', 0, 1, '总校', '2026-12-01', 30)");
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, UnitPrice, ScStateID, SchoolID, SchoolName, PostSchoolID, UserID, TrueName) values (21340002, '改班生', 21340002, '改班班', '2026-12-01', 1, 10, 100, 1, 1, '总校', 1, 1, '系统管理员')");
            // The newest StuClassID is taken as the enrolment just inserted and is used both in
            // the URL and in the log lookup.
            long stuClassID = (long)site.Sql("select max(StuClassID) from StuClass");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/PostStuClass.aspx?module=1&StudentID=21340002&StuClassID=" + stuClassID + "&ClassID=21340002");
            c.Post(new Dictionary<string, string>
            {
                { "ddlStuType", "0" }, { "ddlStuCourse", "0" }, { "ddlLessonClip", "0" }, { "tbxLessons", "10" }, { "tbxUnitPrice", "100" }, { "ddlScState", "1" },
                { "tbxDateAndTime", "2026-12-01 00:00:00" }, { "tbxRemark", "周六上课" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" }
            });
            // 首版以 false 传入带 <员工>、<日期> 的内容：日志中也填入员工与时间
            string remark = (string)site.Sql("select Remark from SysLog where SysLogType = 2 and SourceURL like '%StuClassID=" + stuClassID + "&%'");
            // The pattern is anchored at both ends and requires the acting user's name, a full
            // timestamp and the enrolment number in the logged text.
            Assert.Matches("^系统管理员于\\d{4}-\\d{2}-\\d{2} \\d{2}:\\d{2}:\\d{2}编辑了选班号" + stuClassID + "，隶属于学员改班生。$", remark);
        }

        /// <summary>
        /// Opens a suspended enrolment for editing and checks that its state stays selected.
        /// </summary>
        [Fact]
        public void Editing_a_suspended_enrolment_keeps_its_state_selected()
        {
            // 休学（4）的选班打开编辑：状态列表选中休学，照原样保存不会把学员改回在读（1）
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, SchoolID, SchoolName, StartDate, Lessons) values (21360001, '休学班', 1, '钢琴', 0, 1, '总校', '2026-12-01', 30)");
            // StuClassID is fixed at 21360001, so the URL below can name it without a lookup.
            site.Sql("insert into StuClass (StuClassID, StuCourseID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (21360001, 0, 21360001, '休学生', 21360001, '休学班', 4, 100, 0, 1, '2026-12-01', 1, '总校')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/PostStuClass.aspx?module=1&StudentID=21360001&StuClassID=21360001&ClassID=21360001");
            // The state list must come back with option 4 selected.
            Assert.Contains("<option selected=\"selected\" value=\"4\">休学</option>", c.Body);
        }

        /// <summary>
        /// Stores a unit-price lesson package and checks that the one-to-one page offers it.
        /// </summary>
        [Fact]
        public void The_one_to_one_page_offers_a_package_bought_at_the_desk_for_its_unit_price()
        {
            // 前台开单买课（不选班）生成的课时包为“指定单价”（UseScope 2）；开班前尚未选课程，照样列出供选用
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Phone) values (21180031, '单价包生', 1, '总校', '138')");
            // UseScope is 2 here, unlike the course-bound packages elsewhere in this class.
            site.Sql("insert into StuCourse (StudentID, Title, CourseID, CourseName, TotalFee, Lessons, UnitPrice, UseScope, LockState) values (21180031, '钢琴-(6课时)', 1, '钢琴', 600, 6, 100, 2, 1)");
            string stuCourseID = site.Sql("select max(StuCourseID) from StuCourse").ToString();
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/PostOneClass.aspx?StudentID=21180031");
            // The option value is the package's ID. Its text joins the title, the remaining
            // lessons (6 of 6, since none are used) and the scope label.
            Assert.Contains("<option value=\"" + stuCourseID + "\">钢琴-(6课时)(余课6)-指定单价</option>", c.Body);
        }

        /// <summary>
        /// Opens a one-to-one class on the phone page from a bill item and checks the lessons that
        /// carry through.
        /// </summary>
        [Fact]
        public void Phone_affairs_page_opens_a_one_to_one_class_for_a_bought_lesson_item()
        {
            // Only filler classes are cleared. This test does not depend on an exact class total.
            ClassesUpTo(0);
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Phone) values (21040001, '手机一对一', 1, '总校', '136')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (21040001, 21040001, '手机一对一', '2026-12-01', 1, '总校', 1, '系统管理员')");
            // The package is given an explicit StuCourseID, which the bill item's ServiceID below
            // refers to.
            site.Sql("insert into StuCourse (StuCourseID, BillItemID, StudentID, CourseID, CourseName, Lessons, UnitPrice, UnitID, UnitName) values (21040001, 0, 21040001, 1, '钢琴', 8, 90, 1, '课时')");
            // The bill item's Amount of 8 is the lesson count the page must propose.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitID, UnitName, ServiceID) values (21040001, 1, '钢琴', 1, 90, 8, 1, '课时', 21040001)");
            string item = site.Sql("select max(BillItemID) from BillItem").ToString();
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 明细的数量（money 列）即班级的总课时
            c.Get("Mobile/Affairs/PostOneClass.aspx?StudentID=21040001&ProductID=1&BillItemID=" + item);
            // The tbxLessons input tag is isolated first, so value="8" must belong to that input
            // and not to any other field.
            Assert.Contains("value=\"8\"", Regex.Match(c.Body, "<input[^>]*name=\"tbxLessons\"[^>]*>").Value);
            c.Post(new Dictionary<string, string>
            {
                { "tbxClassID", "21040001" }, { "tbxClassName", "手机一对一班" }, { "ddlCourse", "1" }, { "tbxStartDate", "2026-12-20" }, { "ddlTeacher", "1" }, { "ddlSchool", "1" },
                { "ddlClassroom", "1" }, { "tbxLessons", "8" }, { "tbxLessonMinute", "45" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                { "ddlContinueReg", "1" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSubmit", "创建班级" }
            });
            // The join finds the new class by name and checks that the enrolment holds 8 lessons.
            Assert.Equal(8m, Convert.ToDecimal(site.Sql("select StuClass.Lessons from StuClass inner join Class on StuClass.ClassID = Class.ClassID where StuClass.StudentID = 21040001 and Class.ClassName = '手机一对一班'")));
        }

        /// <summary>
        /// Registers a leave for a student and checks how it is stored and where the page goes
        /// afterwards.
        /// </summary>
        [Fact]
        public void Front_desk_registers_a_leave_and_lists_it()
        {
            StudentsUpTo(0);
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Phone, StudentType, UserID, InsertTime) values (209800903, '孙三', 1, '总校', '137', 1, 1, '2026-01-01')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/PostLeave.aspx?StudentID=209800903");
            // Opening the page with StudentID must prefill the student's name.
            Assert.Contains("value=\"孙三\"", c.Body);
            // The end date is posted as a date without a time, and the remark is posted as
            // date-like text.
            c.Post(new Dictionary<string, string>
            {
                { "tbxStudentID", "209800903" }, { "tbxStudentName", "孙三" }, { "tbxStartDate", "2026-12-15" }, { "tbxEndDate", "2026-12-16" },
                { "tbxRemark", "2026-12-20" }, { "ddlSchool", "1" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" }
            });

            // 备注是文字，写成日期也照原样保存；结束日期记到当天最后一秒；保存后转到请假列表
            Assert.Equal(1L, site.Sql("select count(*) from Leave where StudentID = 209800903 and Remark = '2026-12-20' and PostSchoolID = 1 and UserID = 1"));
            // A posted end date without a time is stored as 23:59:59 on the same day.
            Assert.Equal(new DateTime(2026, 12, 16, 23, 59, 59), Convert.ToDateTime(site.Sql("select EndDate from Leave where StudentID = 209800903")));
            // After saving, the page moves to the leave list, which shows the new entry.
            Assert.Contains("Leave.aspx", c.Url);
            Assert.Contains("孙三", c.Body);
        }

        /// <summary>
        /// Edits a leave and checks that the change is saved and written to the system log.
        /// </summary>
        [Fact]
        public void Editing_a_leave_writes_the_update_to_the_system_log_before_going_to_the_list()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21340001, '改假生', 1, '总校', 1, 1, '2026-01-01')");
            // The seeded leave covers a single day, from 00:00:00 to 23:59:59, the form a saved
            // leave takes.
            site.Sql("insert into Leave (StudentID, StudentName, DateAndTime, StartDate, EndDate, PostSchoolID, PostSchoolName, UserID, TrueName, Remark, InsertTime) " +
                "values (21340001, '改假生', '2026-12-14 00:00:00', '2026-12-22 00:00:00', '2026-12-22 23:59:59', 1, '总校', 1, '系统管理员', '感冒', '2026-12-14 00:00:00')");
            long leaveID = (long)site.Sql("select max(LeaveID) from Leave");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/PostLeave.aspx?LeaveID=" + leaveID + "&StudentID=21340001");
            c.Post(new Dictionary<string, string>
            {
                { "tbxDateAndTime", "2026-12-14 09:00:00" }, { "tbxStartDate", "2026-12-22" }, { "tbxEndDate", "2026-12-22" },
                { "tbxRemark", "发烧" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" }
            });
            Assert.Equal("发烧", site.Sql("select Remark from Leave where LeaveID = " + leaveID));
            // The trailing & matches the query order used in the GET, so the log entry found is
            // for this LeaveID and not one that merely begins with the same digits.
            Assert.Equal(1L, site.Sql("select count(*) from SysLog where SysLogType = 2 and UserID = 1 and SourceURL like '%PostLeave.aspx?LeaveID=" + leaveID + "&%'"));
        }

        /// <summary>
        /// Types a student number on two pages and checks that each page loads that student.
        /// </summary>
        [Fact]
        public void Typing_a_student_number_on_the_leave_and_change_pages_loads_that_student()
        {
            StudentsUpTo(0);
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21240001, '周五', 1, '总校', 1, 1, '2026-01-01')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 学号框改动即回发（tbxStudentID_TextChanged）：按学号重载本页，填上姓名，请假不会存成无名
            foreach (string page in new[] { "Register/PostLeave.aspx", "Affairs/PostChange.aspx" })
            {
                c.Get(page);
                // tbxStudentName is sent empty so the name in the response can only come from the
                // lookup by student number.
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "tbxStudentID" }, { "tbxStudentID", "21240001" }, { "tbxStudentName", "" } });
                // The page reloads itself with the typed number in its URL.
                Assert.Contains("StudentID=21240001", c.Url);
                Assert.Contains("value=\"周五\"", c.Body);
            }
        }

        /// <summary>
        /// Looks up a leave on two list pages by a card number that begins with zeros.
        /// </summary>
        [Fact]
        public void The_leave_list_finds_a_leave_by_a_card_number_with_leading_zeros()
        {
            StudentsUpTo(0);
            // The card is stored as the text '0012345'.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, SignInID, InsertTime) values (209800905, '钱四', 1, '总校', 1, 1, '0012345', '2026-01-01')");
            site.Sql("insert into Leave (StudentID, StudentName, DateAndTime, StartDate, EndDate, PostSchoolID, PostSchoolName, UserID, TrueName, Remark, InsertTime) " +
                "values (209800905, '钱四', '2026-12-14 00:00:00', '2026-12-21 00:00:00', '2026-12-21 23:59:59', 1, '总校', 1, '系统管理员', '牙疼', '2026-12-14 00:00:00')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 签到卡号是文字：按原样比较，前导零不丢
            Assert.Contains("牙疼", c.Get("Register/Leave.aspx?SignInID=0012345"));
            Assert.Contains("牙疼", c.Get("Affairs/Leave.aspx?SignInID=0012345"));
        }

        /// <summary>
        /// Logs in as a clerk who did not enter a leave and checks that the list shows it without
        /// an edit link.
        /// </summary>
        [Fact]
        public void A_clerk_sees_no_edit_link_on_a_leave_another_user_entered()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21250001, '他人假生', 1, '总校', 1, 1, '2026-01-01')");
            site.Sql("insert into Leave (StudentID, StudentName, DateAndTime, StartDate, EndDate, PostSchoolID, PostSchoolName, UserID, TrueName, Remark, InsertTime) " +
                "values (21250001, '他人假生', '2026-12-14 00:00:00', '2026-12-22 00:00:00', '2026-12-22 23:59:59', 1, '总校', 1, '系统管理员', '他人的假', '2026-12-14 00:00:00')");
            // 前台文员只有“学员请假登记”（19）：管理员录入的请假行照列，编辑与删除都不给
            site.Member("qj125", 1, 0, 19);
            // The clerk logs in with the credentials set up through Member.
            SiteClient c = new SiteClient(site);
            c.Login("qj125", "pw1");
            Assert.Contains("他人的假", c.Get("Register/Leave.aspx"));
            // The link is matched with &amp; because in the page HTML the & in the link's query is
            // encoded.
            Assert.DoesNotContain("PostLeave.aspx?module=0&amp;LeaveID=", c.Body);
        }

        /// <summary>
        /// Drops a one-to-one class with unused lessons and follows the refund through the change
        /// record, the enrolment, the bill item and the payments.
        /// </summary>
        [Fact]
        public void Dropping_a_one_to_one_class_refunds_the_unused_lessons_at_their_purchase_price()
        {
            StudentsUpTo(0);
            // 学员付现金 1000，以一笔 10 课时 ×100 的消费报了一对一班
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Phone, StudentType, UserID, InsertTime, ConsumedMoney) values (209800904, '李四', 1, '总校', '136', 1, 1, '2026-01-01', 1000)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, SchoolID, SchoolName, StartDate, Lessons) values (20980904, '李四钢琴', 1, '钢琴', 1, 1, '系统管理员', 1, '总校', '2026-12-01', 10)");
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, UnitPrice, ScStateID, SchoolID, SchoolName, UserID, TrueName) values (209800904, '李四', 20980904, '李四钢琴', '2026-12-01', 1, 10, 100, 1, 1, '总校', 1, '系统管理员')");
            long stuClassID = (long)site.Sql("select max(StuClassID) from StuClass");
            site.Sql("update Course set UnitID = 1, UnitName = '课时' where CourseID = 1");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, UserID, TrueName, InsertTime) values (209812010001, 209800904, '李四', '2026-12-01', 1000, 1000, 1000, 1, '系统管理员', '2026-12-01')");
            // ServiceID ties the bill item to the enrolment, and the next line ties the enrolment
            // back to this bill item, so each can be found from the other.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName, ServiceID, ServiceState) values (209812010001, 1, '钢琴', 1, 1, 100, 10, 1, '课时', " + stuClassID + ", 1)");
            site.Sql("update StuClass set LastBillItemID = (select max(BillItemID) from BillItem) where StuClassID = " + stuClassID);
            // Cash of 1000 comes in first, then a wallet payment of -1000 spends it on the bill.
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMoney, DateAndTime, UserID, TrueName, InsertTime) values (209800904, '李四', 1, '现金', 1, 1000, '2026-12-01', 1, '系统管理员', '2026-12-01')");
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMoney, DateAndTime, BillID, UserID, TrueName, InsertTime) values (209800904, '李四', 11, '钱包消费', 0, -1000, '2026-12-01', 209812010001, 1, '系统管理员', '2026-12-01')");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The change page is opened for this enrolment only, by StuClassID.
            c.Get("Affairs/PostChange.aspx?StuClassID=" + stuClassID);
            // 未上课的 10 课时按购买课价退：系统推荐退 1000
            Assert.Contains("系统推荐退费：￥1,000.00", c.Body);
            // All 10 lessons are dropped in this change.
            c.Post(new Dictionary<string, string>
            {
                { "ddlChangeType", "5" }, { "QuantifiedCol1$colLessons", "10" }, { "QuantifiedCol1$colExpiryDate", "" },
                { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "家长要求退班" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" }
            });

            // The change record must hold 10 lessons and a refund into the account of 1000, that
            // is 10 × 100.
            Assert.Equal(1L, site.Sql("select count(*) from Change where StuClassID = " + stuClassID + " and ChangeType = '5' and Lessons = 10 and IntoAccount = 1000"));
            // The bill item's BackAmount becomes -10, recording the 10 returned lessons as a
            // negative amount.
            Assert.Equal(-10m, Convert.ToDecimal(site.Sql("select BackAmount from BillItem where BillID = 209812010001")));
            // The enrolment's lessons fall from 10 to 0.
            Assert.Equal(0m, Convert.ToDecimal(site.Sql("select Lessons from StuClass where StuClassID = " + stuClassID)));
            // The enrolment's state moves from 1 to 5.
            Assert.Equal(5L, Convert.ToInt64(site.Sql("select ScStateID from StuClass where StuClassID = " + stuClassID)));
            // A payment of type 6 for 1000 must be written for the student.
            Assert.Equal(1000m, Convert.ToDecimal(site.Sql("select PayMoney from Payment where StudentID = 209800904 and PaymentTypeID = 6")));
            // 保存后转到异动列表，列出这次退班
            Assert.Contains("Affairs/Change.aspx", c.Url);
            Assert.Contains("家长要求退班", c.Body);
        }

        /// <summary>
        /// Types a negative refund on the change page and checks for an immediate warning.
        /// </summary>
        [Fact]
        public void Typing_a_negative_refund_on_the_change_page_warns_at_once()
        {
            StudentsUpTo(0);
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21240003, '郑七', 1, '总校', 1, 1, '2026-01-01')");
            // 按期计费的课程：选班的计费方式（QType 2）与课程单位相同，退费金额可填
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, LessonMinute, Orders, LockState) values (21240003, '声乐', 1, 1000, 2, '期', 45, 1, 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, SchoolID, SchoolName, StartDate, Lessons) values (21240003, '声乐期班', 21240003, '声乐', 0, 1, '总校', '2026-12-01', 10)");
            // QType 2 on the enrolment matches the course's UnitID 2.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, UnitPrice, ScStateID, SchoolID, SchoolName, UserID, TrueName) values (21240003, '郑七', 21240003, '声乐期班', '2026-12-01', 2, 10, 100, 1, 1, '总校', 1, '系统管理员')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Affairs/PostChange.aspx?StuClassID=" + site.Sql("select StuClassID from StuClass where StudentID = 21240003"));
            // 退费金额框改动即回发（tbxIntoAccount_TextChanged），当场提示
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "tbxIntoAccount" }, { "tbxIntoAccount", "-5" }, { "ddlChangeType", "5" }, { "ddlUser", "1" } });
            // The warning must come back from this text-changed postback alone, with no submit
            // button posted.
            Assert.Contains("退费金额不能为负数", c.Body);
        }

        /// <summary>
        /// Fills the class table to 5 and checks that the one-to-one page refuses a sixth class.
        /// </summary>
        [Fact]
        public void Trial_licence_refuses_the_6th_class_on_the_one_to_one_page()
        {
            StudentsUpTo(0);
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Phone) values (209800902, '钱二', 1, '总校', '139')");
            // Five classes already exist, so the class PostOneClass tries to open is the sixth.
            ClassesUpTo(5);
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The helper's package-selection check still has to pass before the submit is refused.
            PostOneClass(c, 209800902);

            // The refusal is looked for in the decoded URL and the body, as with the student
            // limit.
            Assert.Contains("对不起，班级人数超出试用版范围！", HttpUtility.UrlDecode(c.Url) + c.Body);
            // Exactly 5 classes remain, so no class was created.
            Assert.Equal(5L, site.Sql("select count(*) from Class"));
            // No enrolment was written for the student, because the class was never made.
            Assert.Equal(0L, site.Sql("select count(*) from StuClass where StudentID = 209800902"));
        }
    }
}
