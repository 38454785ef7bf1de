/*
 * Drives the running site over HTTP to check system tools and services: announcements, student and
 * custom fields, campus courses, history clearing, the student analyser, attendance price recount,
 * campus merging, class charts, error reports, and the class and consult web services.
 * ConfiguredSiteFixture rewrites the site's Web.config before starting a second site and restores
 * it afterwards. SystemToolsConfigTests uses that second site for the data service, the JSON api
 * handlers, SMS timers, grade upgrades, automatic absence and automatic backup. Many tests poll
 * the database for up to a minute or more, because the site's own timers do the work. NewClass and
 * SiteRoot are shared with the config tests so both site instances build classes and find files
 * the same way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 系统工具与服务的页面（公告、学员字段、校区课程、系统清理、学员数据分析、合并校区、班级统计、错误报告、
    /// 班级与咨询的 Web 服务），经 HTTP 访问启动的站点。
    /// </summary>
    public class SystemToolsTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// Shared by all tests in this class, so seeded rows and settings carry over between tests.
        /// </summary>
        private readonly SiteFixture site;

        public SystemToolsTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// A new logged-in client per call, so tests never share a session.
        /// </summary>
        private SiteClient Admin()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            return c;
        }

        /// <summary>
        /// 新建一个班（经 Class/PostClass：先选课程分类与课程，再保存），返回班号
        /// </summary>
        internal static long NewClass(SiteFixture site, SiteClient c, string course)
        {
            // NewClass needs at least one classroom; one is created only when the table is empty,
            // and later calls reuse the newest room.
            if ((long)site.Sql("select count(*) from Classroom") == 0) site.Sql("insert into Classroom (ClassroomName, SchoolID, Seating) values ('一号教室', 1, 30)");
            // The course is inserted directly, and its new ID is read back as the largest CourseID
            // just after the insert.
            site.Sql("insert into Course (CourseName, CourseTypeID, CourseTypeName, UnitID, UnitName, LessonMinute, Lessons, Price, UnitPrice) values ('" + course + "', 1, '默认类别', 1, '课时', 45, 20, 1000, 50)");
            long courseID = (long)site.Sql("select max(CourseID) from Course");
            long room = (long)site.Sql("select max(ClassroomID) from Classroom");
            // 课程与教室由站点缓存
            c.Get("Admin/SystemCache.aspx");
            // Posts the lbnCear link on the cache page so the class form reloads courses and
            // classrooms instead of using cached lists.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "lbnCear" } });
            c.Get("Class/PostClass.aspx");
            // Two postbacks follow the page's cascade: choosing a course type fills the course
            // list, then choosing a course fills the form, including a suggested class ID.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlCourseType" }, { "ddlCourseType", "1" }, { "ddlClassType", "0" }, { "ddlSchool", "0" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlCourse" }, { "ddlCourseType", "1" }, { "ddlCourse", courseID.ToString() }, { "ddlClassType", "0" }, { "ddlSchool", "0" } });
            // Reads the value attribute of the tbxClassID input; the inner regex isolates that one
            // tag so another input's value isn't picked up.
            string classID = Regex.Match(Regex.Match(c.Body, "<input[^>]*name=\"tbxClassID\"[^>]*>").Value, "value=\"(\\d+)\"").Groups[1].Value;
            // The many -1 values keep automatic absence and lesson deduction options off, and the
            // class is named after the course plus a fixed suffix.
            c.Post(new Dictionary<string, string> { { "tbxClassID", classID }, { "tbxClassName", course + "班" }, { "ddlCourseType", "1" }, { "ddlCourse", courseID.ToString() }, { "ddlClassType", "0" },
                { "ddlTeacher", "1" }, { "tbxStartDate", "2026-03-01" }, { "tbxTimeRule", "周六上午" }, { "ddlSchool", "1" }, { "tbxPlanCount", "10" }, { "ddlClassroom", room.ToString() },
                { "tbxLessons", "20" }, { "tbxLessonMinute", "45" }, { "cbxOpenDisplay", "on" }, { "ddlAutoAbsent", "-1" }, { "ddlAbsentDepleteLesson", "-1" }, { "ddlLeaveDepleteLesson", "-1" }, { "ddlAutoAttendLD", "-1" },
                { "ddlUser", "1" }, { "btnSubmit", "保 存" } });
            // Checks that the class was saved with the chosen course before returning the ID, so a
            // failed save stops the calling test here.
            Assert.Equal(courseID, Convert.ToInt64(site.Sql("select CourseID from Class where ClassID = " + classID)));
            return long.Parse(classID);
        }

        [Fact]
        public void Announcement_is_posted_listed_changed_and_deleted()
        {
            SiteClient c = Admin();
            c.Get("Admin/AnnPost.aspx");
            // A new announcement; after saving, the page is expected to redirect to the
            // announcement list.
            c.Post(new Dictionary<string, string> { { "tbxSubject", "放假通知" }, { "ddlViewer", "2" }, { "tbxContent$hidContent", "<p>元旦放假</p>" }, { "tbxDateAndTime", "2026-12-20 08:00" }, { "ddlUser", "1" }, { "btnPost", "提 交" } });
            Assert.EndsWith("/Admin/AnnList.aspx", c.Url);
            Assert.Contains("放假通知", c.Body);
            long ann = (long)site.Sql("select AnnID from Ann where Subject = '放假通知'");
            // The content is stored as HTML, unchanged.
            Assert.Equal("<p>元旦放假</p>", site.Sql("select Content from Ann where AnnID = " + ann));

            c.Get("Admin/AnnPost.aspx?AnnID=" + ann);
            // In the edit form the HTML is escaped in the input's value. Mapping &gt; back to >
            // lets one expected string match whether or not > was escaped.
            Assert.Contains("value=\"&lt;p>元旦放假&lt;/p>\"", c.Body.Replace("&gt;", ">"));
            c.Post(new Dictionary<string, string> { { "tbxSubject", "放假通知（改）" }, { "ddlViewer", "3" }, { "tbxContent$hidContent", "<p>元旦放假三天</p>" }, { "tbxDateAndTime", "2026-12-20 08:00" }, { "ddlUser", "1" }, { "btnPost", "提 交" } });
            Assert.Equal(3L, Convert.ToInt64(site.Sql("select Viewer from Ann where AnnID = " + ann)));

            // 主题为空时不保存
            c.Get("Admin/AnnPost.aspx");
            c.Post(new Dictionary<string, string> { { "tbxSubject", "" }, { "ddlViewer", "1" }, { "tbxContent$hidContent", "无主题" }, { "tbxDateAndTime", "2026-12-20 08:00" }, { "ddlUser", "1" }, { "btnPost", "提 交" } });
            Assert.Equal(0L, site.Sql("select count(*) from Ann where Content = '无主题'"));

            c.Get("Admin/AnnList.aspx");
            // Counts the <tr tags before the announcement's text, minus one for the header row. If
            // it sits in the first data row, two tags precede it, row is 1, and the delete link is
            // ctl02.
            int row = Regex.Matches(c.Body.Substring(0, c.Body.IndexOf("放假通知（改）")), "<tr").Count - 1;
            // ToString("00") pads the row number to two digits, matching the grid's naming: row 1
            // becomes ctl02.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl" + (row + 1).ToString("00") + "$lbnDelete" } });
            Assert.Equal(0L, site.Sql("select count(*) from Ann where AnnID = " + ann));
        }

        [Fact]
        public void Announcement_in_plain_text_shows_its_lines_on_the_staff_home_page()
        {
            SiteClient c = Admin();
            c.Get("Admin/AnnPost.aspx");
            // Plain text with a space and a newline, posted with no date field.
            c.Post(new Dictionary<string, string> { { "tbxSubject", "两行通告" }, { "ddlViewer", "2" }, { "tbxContent$hidContent", "周一 开会\n周二 放假" }, { "ddlUser", "1" }, { "btnPost", "提 交" } });
            // 首页的通告链到 User/AnnShow
            string link = Regex.Match(c.Get("frame/ReadMe.aspx"), "'\\.\\./(User/AnnShow\\.aspx\\?AnnID=\\d+)'\\)\">两行通告<").Groups[1].Value;
            // The spaces come back as &nbsp; and the newline as <br />, so the two lines stay
            // apart on the show page.
            Assert.Contains("周一&nbsp;开会<br />周二&nbsp;放假", c.Get(link));
        }

        [Fact]
        public void Student_role_list_opens_the_fields_of_a_role()
        {
            SiteClient c = Admin();
            c.Get("Admin/StuRole.aspx");
            // Follows the page's own link to the registration field page of the first matching
            // role; the link is relative to Admin/.
            c.Get("Admin/" + Regex.Match(c.Body, "href='([^']+)'>报名表字段<").Groups[1].Value);
            Assert.Contains("<span id=\"labRoleName\">普通学员</span>", c.Body);
        }

        [Fact]
        public void Fields_left_out_for_a_student_role_are_hidden_on_the_registration_form()
        {
            SiteClient c = Admin();
            c.Get("Admin/SetStuField.aspx?StuRoleID=1");
            Dictionary<string, string> fields = new Dictionary<string, string> { { "btnSave", "保 存" } };
            // Each cblField checkbox gives its form name and its field number; all but two are put
            // in the post as checked.
            foreach (Match m in Regex.Matches(c.Body, "name=\"(cblField\\$\\d+)\"[^>]*value=\"(\\d+)\""))
            {
                // 不选 QQ（第 18 行）与状态（第 58 行）
                if (m.Groups[2].Value != "18" && m.Groups[2].Value != "58") fields[m.Groups[1].Value] = m.Groups[2].Value;
            }
            c.Post(fields);
            string states = (string)site.Sql("select FieldStates from StuRole where StuRoleID = 1");
            // Commas are added at both ends so a number like 18 can't match inside 118 or 181.
            Assert.DoesNotContain(",18,", "," + states + ",");
            Assert.Contains(",19,", "," + states + ",");

            c.Get("Register/PostStudent.aspx");
            Assert.Contains("id=\"tr_19\"", c.Body);
            // Fields left out of the role must not render at all on the registration form, not
            // just be hidden.
            Assert.DoesNotContain("id=\"tr_18\"", c.Body);
            Assert.DoesNotContain("id=\"tr_58\"", c.Body);
        }

        [Fact]
        public void Class_custom_field_named_on_the_fields_page_shows_on_the_class_page()
        {
            // The class row carries a value in Custom1 so the label set next has a value to show
            // beside it.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, Lessons, SchoolID, SchoolName, Custom1) values (20269901, '字段班', 0, '钢琴', 10, 1, '总校', '八级证书')");
            SiteClient c = Admin();
            c.Get("Admin/Fields.aspx");
            // Chooses the Class field type; every later post repeats ddlFieldType, so the grid
            // stays on that type across postbacks.
            c.Post(new Dictionary<string, string> { { "ddlFieldType", "Class" }, { "btnGoto", "查 看" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$0" }, { "ddlFieldType", "Class" } });
            // Row ctl02, the first data row, is saved through ctl00 with a new label, a width and
            // state 1.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$ctl00" }, { "ddlFieldType", "Class" },
                { "GridView1$ctl02$ctl03", "乐器等级" }, { "GridView1$ctl02$tbxCustomWidth", "120" }, { "GridView1$ctl02$ddlCustomState", "1" } });
            c.Get("Register/Class.aspx?ClassID=20269901");
            Assert.Contains("乐器等级", c.Body);
            Assert.Contains("八级证书", c.Body);
        }

        [Fact]
        public void Employee_custom_field_named_on_the_fields_page_shows_on_the_personnel_page()
        {
            // 自定义字段页“全部”按 CustomID 排列：员工（Users）第 1 个字段所在的行
            long i = (long)site.Sql("select count(*) from CustomFields where CustomID < (select min(CustomID) from CustomFields where TableName = 'Users')");
            // Grid control names start data rows at ctl02, so index i maps to ctl(i+2); for i = 3
            // this gives GridView1$ctl05.
            string row = "GridView1$ctl" + (i + 2).ToString("00");
            SiteClient c = Admin();
            c.Get("Admin/Fields.aspx");
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$" + i } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", row + "$ctl00" }, { row + "$ctl03", "工号" }, { row + "$tbxCustomWidth", "120" }, { row + "$ddlCustomState", "1" } });
            c.Get("Personnel/PostUser.aspx");
            Assert.Contains("工号", c.Body);
        }

        [Fact]
        public void Campus_list_opens_the_courses_of_a_campus()
        {
            SiteClient c = Admin();
            c.Get("Admin/School.aspx");
            // The link comes from an href, where & is HTML-encoded, so it is decoded before being
            // requested.
            c.Get("Admin/" + System.Net.WebUtility.HtmlDecode(Regex.Match(c.Body, "href=\"([^\"]+)\">课程<").Groups[1].Value));
            Assert.Contains("<span id=\"labSchoolName\">总校</span>", c.Body);
            // The courses page must link back to the campus list.
            Assert.Contains("href=\"School.aspx\">返回<", c.Body);
        }

        [Fact]
        public void Course_list_of_a_campus_shows_the_courses_chosen_for_it()
        {
            // Two courses, one chosen for the campus and one not, so the list can be shown to
            // filter by the campus's choice.
            site.Sql("insert into Course (CourseName, CourseTypeID, CourseTypeName, UnitID, UnitName, LessonMinute, Lessons, Price) values ('校区书法', 1, '默认类别', 1, '课时', 45, 20, 900)");
            site.Sql("insert into Course (CourseName, CourseTypeID, CourseTypeName, UnitID, UnitName, LessonMinute, Lessons, Price) values ('校区围棋', 1, '默认类别', 1, '课时', 45, 20, 700)");
            long course = (long)site.Sql("select CourseID from Course where CourseName = '校区围棋'");
            SiteClient c = Admin();
            c.Get("Admin/SystemCache.aspx");
            // Clears the cache so the selection page sees the new courses.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "lbnCear" } });
            c.Get("Admin/SchoolAddCourses.aspx?SchoolID=1");
            // The course is moved into the selected list first, then saved with a separate post.
            c.Post(new Dictionary<string, string> { { "ddlCourseType", "0" }, { "lbxCourses", course.ToString() }, { "btnAdd", "< 加入" } });
            c.Post(new Dictionary<string, string> { { "ddlCourseType", "0" }, { "btnSubmit", "保 存" } });
            // With one course chosen, School.Courses holds just that course ID.
            Assert.Equal(course.ToString(), site.Sql("select Courses from School where SchoolID = 1"));

            c.Get("Admin/SchoolCourses.aspx?SchoolID=1");
            Assert.Contains("校区围棋", c.Body);
            Assert.DoesNotContain("校区书法", c.Body);
            // Resets the campus's course list so later tests see no chosen courses.
            site.Sql("update School set Courses = '' where SchoolID = 1");
        }

        [Fact]
        public void Courses_of_a_course_type_locked_on_the_phone_show_it_as_disabled_on_the_campus_list()
        {
            SiteClient c = Admin();
            c.Get("Mobile/Admin/CourseType.aspx");
            // Adds a course type on the phone page; it starts in the state that does not show the
            // disabled marker, as checked below.
            c.Post(new Dictionary<string, string> { { "tbxCourseTypeName", "停开类" }, { "btnAdd", "新 增" } });
            string type = site.Sql("select CourseTypeID from CourseType where CourseTypeName = '停开类'").ToString();
            site.Sql("insert into Course (CourseName, CourseTypeID, CourseTypeName, UnitID, UnitName, LessonMinute, Lessons, Price) values ('停开课程', " + type + ", '停开类', 1, '课时', 45, 20, 800)");
            // Makes the new course the campus's only chosen course.
            site.Sql("update School set Courses = (select CourseID from Course where CourseName = '停开课程') where SchoolID = 1");
            c.Get("Admin/SchoolCourses.aspx?SchoolID=1");
            Assert.DoesNotContain("已禁用的课程分类", c.Body);

            c.Get("Mobile/Admin/CourseType.aspx");
            // Repeater items are numbered from ctl00, so n types with LockState 1 put the last one
            // at ctl(n-1); this assumes the new type is the last one listed.
            string row = "repBlock$ctl" + (Convert.ToInt32(site.Sql("select count(*) from CourseType where LockState = 1")) - 1).ToString("00") + "$";
            // The first post opens the row for editing, and the second saves it with ddlLockState
            // 0.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", row + "lbnEdit" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", row + "lbnUpdate" }, { row + "tbxCourseTypeName", "停开类" }, { row + "ddlLockState", "0" } });
            Assert.Equal(0, Convert.ToInt32(site.Sql("select LockState from CourseType where CourseTypeID = " + type)));
            c.Get("Admin/SchoolCourses.aspx?SchoolID=1");
            // Once its type has LockState 0, the course's type is shown with the disabled title on
            // the campus course list.
            Assert.Matches("title=\"已禁用的课程分类\"[^>]*>停开类<", c.Body);
            // Resets the campus's course list for the other tests.
            site.Sql("update School set Courses = '' where SchoolID = 1");
        }

        [Fact]
        public void System_clear_deletes_the_chosen_history_older_than_the_given_days_only()
        {
            // One timestamp 40 days back and one 2 days back, on either side of the 30-day limit
            // posted below.
            string old = DateTime.Now.AddDays(-40).ToString("yyyy-MM-dd HH:mm:ss"), recent = DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd HH:mm:ss");
            foreach (string t in new[] { old, recent })
            {
                // Rows with SendTo 1 and SendTo 0 are both inserted, so the check can show the
                // clear removes only one kind.
                site.Sql("insert into SendLog (smsID, TargetNo, Content, Result, SendTo, SendTime) values (1, '13911110001', '短信历史', 1, 1, '" + t + "')");
                site.Sql("insert into SendLog (smsID, TargetNo, Content, Result, SendTo, SendTime) values (1, 'a@example.com', '邮件历史', 1, 0, '" + t + "')");
                site.Sql("insert into AppSending (ToID, ToName, Title, Content, SendTime) values (1, '系统管理员', '队列', '队列消息', '" + t + "')");
            }
            SiteClient c = Admin();
            c.Get("Admin/SystemClear.aspx");
            // Two separate clears with the same 30-day limit; each button only affects its own
            // history.
            c.Post(new Dictionary<string, string> { { "tbxDay4", "30" }, { "btnSubmit4", "清 除" } });
            c.Post(new Dictionary<string, string> { { "tbxDay1", "30" }, { "btnSubmit1", "清 除" } });

            // Of the two SendTo 1 rows only the recent one is left, and the next assertion
            // confirms which one.
            Assert.Equal(1L, site.Sql("select count(*) from SendLog where Content = '短信历史'"));
            Assert.Equal(1L, site.Sql("select count(*) from SendLog where Content = '短信历史' and SendTime = '" + recent + "'"));
            // Both SendTo 0 rows remain, so neither clear touched them.
            Assert.Equal(2L, site.Sql("select count(*) from SendLog where Content = '邮件历史'"));
            // The old queued app message is gone and the recent one stays.
            Assert.Equal(1L, site.Sql("select count(*) from AppSending where Content = '队列消息'"));
        }

        [Fact]
        public void Home_page_hourly_clean_up_deletes_downloaded_pictures_of_wechat_messages_older_than_fifteen_days()
        {
            // An old message with DownLoad 1 and one picture code in PicUrls.
            site.Sql("insert into wx_Msgs (Title, DateAndTime, PicUrls, DownLoad) values ('旧图文', '2026-11-01 08:00:00', 'p21070001', 1)");
            // 下载的微信图片在站点的 weixin/downmedia 中（AsyncClass.DownWXMedia 存入，首页每小时的清理删去）
            string file = Path.Combine(SiteRoot(), "weixin", "downmedia", site.Sql("select max(msgID) from wx_Msgs") + "_p21070001.jpg");
            File.WriteAllText(file, "jpg");
            // Putting the last clear two hours back makes the next home page visit run its hourly
            // cleanup.
            site.Sql("update SysInfo set LastClearDate = '" + DateTime.Now.AddHours(-2).ToString("yyyy-MM-dd HH:mm:ss") + "'");
            try
            {
                Admin().Get("frame/ReadMe.aspx");
                Assert.False(File.Exists(file));
            }
            finally
            {
                // Deletes the file if the page left it. File.Delete does nothing when the file is
                // already gone.
                File.Delete(file);
            }
        }

        [Fact]
        public void Student_analyzer_shows_the_students_classes_attendance_and_back_lessons()
        {
            // As Seed's array is used here, s[0] is the student ID, s[1] the enrolment
            // (StuClassID) and s[2] the lesson (LessonTimeID).
            long[] s = ServiceTests.Seed(site, "分析生", "80021001", "13800021001");
            site.Sql("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons, Remark) values (" + s[2] + ", " + s[1] + ", 1, 2, '专心听讲')");
            site.Sql("insert into StuCourse (StudentID, CourseName, Lessons, UnitPrice) values (" + s[0] + ", '钢琴', 10, 50)");
            // The newest StuCourse row is the one just inserted, and the back-lessons row is tied
            // to it.
            long stuCourse = (long)site.Sql("select max(StuCourseID) from StuCourse");
            site.Sql("insert into BackLessons (StuCourseID, Lessons, UnitPrice, TotalPrice, Remark, TrueName) values (" + stuCourse + ", 1, 50, 50, '退一节课', '系统管理员')");
            SiteClient c = Admin();
            c.Get("Admin_Tools/AnalyzerStudent.aspx");
            // Shows the analysis for a student typed into the box, by posting the ID with the show
            // button.
            c.Post(new Dictionary<string, string> { { "tbxStudentID", s[0].ToString() }, { "btnShow", "查 看" } });
            Assert.Contains("分析生", c.Body);
            Assert.Contains("钢琴班", c.Body);
            Assert.Contains("专心听讲", c.Body);
            Assert.Contains("退一节课", c.Body);

            // 从分析页删除这条考勤
            c.Get("Admin_Tools/AnalyzerStudent.aspx?StudentID=" + s[0]);
            // Only the text from the attendance grid onward is searched, so a delete link in
            // another grid doesn't count.
            string grid = c.Body.Substring(c.Body.IndexOf("id=\"gdvAttend\""));
            Assert.Contains("gdvAttend$ctl02$lbnDelete", grid);
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "gdvAttend$ctl02$lbnDelete" } });
            // The attendance row is removed from the database and from the page returned by the
            // postback.
            Assert.Equal(0L, site.Sql("select count(*) from Attend where StuClassID = " + s[1]));
            Assert.DoesNotContain("专心听讲", c.Body);
        }

        [Fact]
        public void Student_analyzer_deletes_a_service_of_the_student_typed_in_the_box()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName) values (21520002, '服务生', 1, '总校')");
            // StuServiceID is set equal to the student ID so the delete can be checked by that
            // fixed key.
            site.Sql("insert into StuService (StuServiceID, StudentID, StudentName, Amount, DateAndTime) values (21520002, 21520002, '服务生', 1, '2026-01-01')");
            SiteClient c = Admin();
            c.Get("Admin_Tools/AnalyzerStudent.aspx");
            c.Post(new Dictionary<string, string> { { "tbxStudentID", "21520002" }, { "btnShow", "查 看" } });
            // Deletes the first service row (ctl02) in the grid shown for the student typed in.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "gdvStuService$ctl02$lbnDelete" } });
            Assert.Equal(0L, site.Sql("select count(*) from StuService where StuServiceID = 21520002"));
        }

        [Fact]
        public void Attendance_price_recount_writes_each_attendance_its_own_new_price()
        {
            // LastBillItemID ties the enrolment to the bill item that sets its price: 10 lessons
            // at a unit price of 50.
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, QType, Lessons, DateAndTime, SchoolID, SchoolName, LastBillItemID) values (21520001, 21520001, '课价生', 21520001, '课价班', 1, 1, 10, '2026-01-01', 1, '总校', 21520001)");
            site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName, ServiceID) values (21520001, 21520001, 1, '钢琴', 1, 1, 50, 10, 1, '课时', 21520001)");
            // Two lessons of 1.5 and 2 lessons; both attendance rows start at a price of 0, so any
            // nonzero price comes from the recount.
            site.Sql("insert into LessonTime (LessonTimeID, ClassID, StartDate, EndDate, Lessons) values (21520001, 21520001, '2026-01-02 09:00', '2026-01-02 10:30', 1.5), (21520002, 21520001, '2026-01-09 09:00', '2026-01-09 11:00', 2)");
            site.Sql("insert into Attend (AttendID, LessonTimeID, StuClassID, AtStateID, Lessons, Price) values (21520001, 21520001, 21520001, 1, 1.5, 0), (21520002, 21520002, 21520001, 1, 2, 0)");
            SiteClient c = Admin();
            c.Get("Admin_Tools/AttendPrice.aspx?StudentID=21520001&StuClassID=21520001");
            c.Post(new Dictionary<string, string> { { "tbxStudentID", "21520001" }, { "btnRe", "重 算" } });
            // 第一次考勤占 1.5 课时（半课时按半价），第二次占其后的 2 课时
            Assert.Equal("75|100", site.Sql("select group_concat(cast(Price as int), '|') from (select Price from Attend where StuClassID = 21520001 order by AttendID)"));
        }

        [Fact]
        public void Merging_a_campus_backs_up_the_database_and_moves_its_classes_and_students()
        {
            // A new campus with one class and one student, both to be moved by the merge.
            site.Sql("insert into School (SchoolName, Orders, LockState) values ('合并分校', 9, 1)");
            long school = (long)site.Sql("select max(SchoolID) from School");
            site.Sql("insert into Class (ClassID, ClassName, SchoolID, SchoolName) values (20265001, '分校美术班', " + school + ", '合并分校')");
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName) values ('分校学员', " + school + ", '合并分校')");
            string backup = Path.Combine(SiteRoot(), "App_Data", "Backup");
            // Remembers whether the Backup folder already existed, so cleanup removes the folder
            // only if this test created it.
            bool made = !Directory.Exists(backup);
            Directory.CreateDirectory(backup);
            try
            {
                SiteClient c = Admin();
                c.Get("Admin/SystemCache.aspx");
                // Clears the cache so the merge page lists the new campus.
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "lbnCear" } });
                c.Get("Admin_Tools/MergeClass.aspx");
                // 同一校区不合并
                c.Post(new Dictionary<string, string> { { "ddlSourceSchool", school.ToString() }, { "ddlTargetSchool", school.ToString() }, { "btnPost", "合 并" } });
                // With the same source and target, the class is still on its own campus.
                Assert.Equal(school, Convert.ToInt64(site.Sql("select SchoolID from Class where ClassID = 20265001")));

                c.Post(new Dictionary<string, string> { { "ddlSourceSchool", school.ToString() }, { "ddlTargetSchool", "1" }, { "btnPost", "合 并" } });
                // The result message counts 2 records moved: the class and the student.
                Assert.Contains("成功转移2条数据", c.Body);
                // The class takes on the target campus's name as well as its ID.
                Assert.Equal("1|总校", site.Sql("select SchoolID || '|' || SchoolName from Class where ClassID = 20265001"));
                Assert.Equal(1L, Convert.ToInt64(site.Sql("select SchoolID from Student where StudentName = '分校学员'")));
                // Exactly one backup file with this suffix is written before the merge.
                Assert.Single(Directory.GetFiles(backup, "*合并校区前备份.bak"));
            }
            finally
            {
                // Removes only the backups this test's suffix matches, so other files in the
                // folder stay.
                foreach (string f in Directory.GetFiles(backup, "*合并校区前备份.bak")) File.Delete(f);
                if (made) Directory.Delete(backup);
            }
        }

        /// <summary>
        /// 站点根目录（001_VELLEREN/src）
        /// </summary>
        internal static string SiteRoot()
        {
            // The site root is taken as the folder holding the Web.config that ServiceTests points
            // to.
            return Path.GetDirectoryName(ServiceTests.WebConfigPath());
        }

        [Fact]
        public void Class_statistics_page_opens_its_charts_in_the_report_page()
        {
            SiteClient c = Admin();
            // The class is made through the real form so it has a course and classroom like any
            // class the page would show.
            long classID = NewClass(site, c, "统计钢琴");
            for (int i = 0; i < 3; i++)
            {
                // Three students in the class; only the first has ContinueReg 1, so the chart
                // should count 2 not continued and 1 continued.
                site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, ScStateID, QType, Lessons, ContinueReg, SchoolID) values (" + (900 + i) + ", '统计生', " + classID + ", '统计钢琴班', 1, 1, 10, " + (i == 0 ? 1 : 0) + ", 1)");
            }
            c.Get("Chart/Affairs_Class.aspx?ClassID=" + classID);
            Assert.Contains("统计钢琴班", c.Body);
            // The chart page comes from the iframe's src. Decoding turns &amp; back into &, so the
            // Type value can be replaced in plain text.
            string chart = WebUtility.HtmlDecode(Regex.Match(c.Body, "id=\"ifReport\"[^>]*src=\"([^\"]+)\"").Groups[1].Value);
            Assert.Contains("ClassID=" + classID, chart);

            // 统计图只回应从统计页打开的请求；按选班统计续报
            SiteClient r = Admin();
            // A second client sends the statistics page as Referer, because the chart responds
            // only to requests opened from that page.
            r.Referer = c.Url;
            // Type=1 switches the chart to continued enrolment.
            r.Get("Chart/" + chart.Replace("&Type=0", "&Type=1"));
            // 未续报 2 人、续报 1 人
            Assert.Contains("<td>2</td>", r.Body);
            Assert.Contains("<td>1</td>", r.Body);
            r.Referer = null;
            // With the Referer removed, the same request must not return the counts.
            Assert.DoesNotContain("<td>2</td>", r.Get("Chart/" + chart.Replace("&Type=0", "&Type=1")));
        }

        [Fact]
        public void Error_report_page_sends_the_report_to_the_vendor_service()
        {
            // The log sits in the fixture's data folder, so each run writes to its own file.
            string log = Path.Combine(site.DataDir, "bug.log");
            // A local listener on port 3368 writes whatever it receives to the log, and the
            // assertions read that log.
            BugServer.Server server = new BugServer.Server(3368, log);
            server.Start();
            try
            {
                SiteClient c = Admin();
                c.Get("bug.aspx");
                // The success text may appear in the redirect URL, which is URL-decoded here, or
                // in the body, so both are searched together.
                Assert.Contains("发送成功", WebUtility.UrlDecode(c.Url) + c.Body);
                string sent = File.ReadAllText(log);
                Assert.Contains("InsertMessage", sent);
                Assert.Contains("trueName: 系统管理员", sent);
                Assert.Contains("stu:15", sent);
            }
            finally
            {
                // Stops the listener even if an assertion failed, so the next test can bind the
                // same port.
                server.Stop();
            }
        }

        [Fact]
        public void Phone_error_report_page_sends_a_report_when_no_error_was_recorded()
        {
            string log = Path.Combine(site.DataDir, "bug-mobile.log");
            // Uses the same port as the desktop test, so the two must not run at the same time.
            BugServer.Server server = new BugServer.Server(3368, log);
            server.Start();
            try
            {
                // 没有记下的出错（如找不到文件的提示页上的“发送错误报告”，或报告已发出后再点）：同电脑版，只发送站点信息
                SiteClient c = Admin();
                c.Get("Mobile/SendBug.aspx");
                Assert.Contains("发送成功", WebUtility.UrlDecode(c.Url) + c.Body);
                Assert.Contains("trueName: 系统管理员", File.ReadAllText(log));
            }
            finally
            {
                server.Stop();
            }
        }

        /// <summary>
        /// 以 HTTP POST 调用 Web 服务的方法（cookie 随客户端保存）
        /// </summary>
        private string Call(SiteClient c, string method, Dictionary<string, string> args)
        {
            // Sets the client's URL to the service method and clears Body before posting, so the
            // call doesn't start from the last page loaded.
            c.Url = "http://127.0.0.1:" + site.Port + "/" + method;
            c.Body = "";
            return c.Post(args);
        }

        [Fact]
        public void Class_service_returns_classes_to_a_user_signed_in_with_api_rights()
        {
            SiteClient a = Admin();
            long classID = NewClass(site, a, "接口舞蹈");
            SiteClient c = new SiteClient(site);
            // Before login, GetClass1 returns a nil result.
            Assert.Contains("xsi:nil=\"true\"", Call(c, "WebService/Class.asmx/GetClass1", new Dictionary<string, string> { { "ClassID", classID.ToString() } }));
            // Passwords go to the service as MD5 from SiteClient.Md5. A wrong one returns -1.
            Assert.Contains(">-1</int>", Call(c, "WebService/Class.asmx/Login", new Dictionary<string, string> { { "UserName", "admin" }, { "Password", SiteClient.Md5("wrong") }, { "SchoolID", "1" }, { "Version", "0" } }));
            Assert.Contains(">1</int>", Call(c, "WebService/Class.asmx/Login", new Dictionary<string, string> { { "UserName", "admin" }, { "Password", SiteClient.Md5("admin") }, { "SchoolID", "1" }, { "Version", "0" } }));
            // After a successful login the same client's cookies carry the session, so the class
            // is returned.
            Assert.Contains("<ClassName>接口舞蹈班</ClassName>", Call(c, "WebService/Class.asmx/GetClass1", new Dictionary<string, string> { { "ClassID", classID.ToString() } }));

            // 分页的一种以引用传入分页设置，只能以 SOAP 调用
            string soap = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<GetClass2 xmlns=\"http://tempuri.org/\"><record><PageSize>10</PageSize><CurrentPageIndex>0</CurrentPageIndex></record><SchoolID>1</SchoolID><TeacherID>0</TeacherID>"
                + "<ClassID>0</ClassID><ClassName>接口</ClassName><CourseTypeID>0</CourseTypeID><CourseID>0</CourseID><ClassType>-1</ClassType><StartDate></StartDate><EndDate></EndDate><StateID>0</StateID></GetClass2>"
                + "</soap:Body></soap:Envelope>";
            // Sent by hand as SOAP, because the paging record is a by-reference argument that the
            // plain HTTP POST form of the call can't carry.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + site.Port + "/WebService/Class.asmx");
            req.Method = "POST";
            req.ContentType = "text/xml; charset=utf-8";
            // The SOAPAction header must name the method in the service namespace, quoted.
            req.Headers["SOAPAction"] = "\"http://tempuri.org/GetClass2\"";
            // Reuses the client's cookie container, so the request carries the session from the
            // Login call.
            req.CookieContainer = c.Cookies;
            byte[] b = Encoding.UTF8.GetBytes(soap);
            using (Stream s = req.GetRequestStream()) s.Write(b, 0, b.Length);
            using (WebResponse res = req.GetResponse())
            using (StreamReader r = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
            {
                string body = r.ReadToEnd();
                Assert.Contains("<ClassID>" + classID + "</ClassID>", body);
                // The name filter matches only the class made here, so one record is counted.
                Assert.Contains("<RecordCount>1</RecordCount>", body);
            }
        }

        [Fact]
        public void Consult_service_stores_a_prospect_sent_by_a_signed_in_caller()
        {
            SiteClient c = new SiteClient(site);
            Dictionary<string, string> prospect = new Dictionary<string, string> { { "PotentialName", "官网客户" }, { "CourseID", "1" }, { "CourseName", "钢琴" }, { "Sex", "1" }, { "Appellation", "" },
                { "Tel", "" }, { "MobileTel", "13600021001" }, { "QQ", "" }, { "Email", "" }, { "TimeRule", "周末" }, { "MediaID", "1" }, { "MediaName", "网络" }, { "Remark", "官网登记" }, { "SchoolID", "1" }, { "SchoolName", "总校" } };
            // Before login the insert is refused with false.
            Assert.Contains(">false</boolean>", Call(c, "WebService/Consult.asmx/InsertPotentialTran", prospect));
            Assert.Contains(">1</int>", Call(c, "WebService/Consult.asmx/Login", new Dictionary<string, string> { { "UserName", "admin" }, { "Password", SiteClient.Md5("admin") }, { "SchoolID", "1" }, { "Version", "0" } }));
            Assert.Contains(">true</boolean>", Call(c, "WebService/Consult.asmx/InsertPotentialTran", prospect));

            Assert.Equal(1L, site.Sql("select count(*) from Potential where PotentialName = '官网客户'"));
            // Phone holds the posted mobile number, and TrueName is the logged-in user's name.
            Assert.Equal("13600021001|周末|官网登记|系统管理员", site.Sql("select Phone || '|' || TimeRule || '|' || Remark || '|' || TrueName from Potential where PotentialName = '官网客户'"));
        }
    }

    /// <summary>
    /// 改过 Web.config 后启动的站点：短信开启（经 stubs/SmsService 发送，发不出）、短信帐号（也是数据接口与云存储的帐号）、
    /// 微信开启（数据接口）、接口密钥 AccessTokenKey、每 3 秒一次的自动备份、可暂不支付（NoPay）、
    /// 升年级日期为今天（UpgradeDate）、一对一课后自动缺勤（AutoAbsent1v1）。Web.config 一改，Mono 的主机就重启运行中的站点，
    /// 故先改好再启动，测试后停下站点、复原 Web.config、删去自动备份的文件。
    /// </summary>
    public sealed class ConfiguredSiteFixture : IDisposable
    {
        /// <summary>
        /// The site this fixture starts; test classes use it as their SiteFixture.
        /// </summary>
        public readonly SiteFixture Site;
        private readonly string config = ServiceTests.WebConfigPath();
        /// <summary>
        /// The Web.config text as it was before any change, written back on failure or on Dispose.
        /// </summary>
        private readonly string old;

        public ConfiguredSiteFixture()
        {
            // Reads the original text before changing anything, so it can always be restored.
            old = File.ReadAllText(config);
            // Each Replace changes a key only if its line appears exactly as written, so a
            // differently formatted line is left as it is. The new keys go in before the closing
            // appSettings tag. autoBackupInterval 0.05 minutes is 3 seconds.
            string s = old.Replace("<add key=\"SMSState\" value=\"false\" />", "<add key=\"SMSState\" value=\"1\" />")
                .Replace("<add key=\"smsAccount\" value=\"\" />", "<add key=\"smsAccount\" value=\"school21\" />")
                .Replace("<add key=\"smsPassword\" value=\"\" />", "<add key=\"smsPassword\" value=\"secret21\" />")
                .Replace("<add key=\"wx\" value=\"0\" />", "<add key=\"wx\" value=\"1\" />")
                .Replace("</appSettings>", "<add key=\"smsSendMode\" value=\"1\" /><add key=\"AccessTokenKey\" value=\"token21\" />"
                    + "<add key=\"autoBackup\" value=\"true\" /><add key=\"autoBackupInterval\" value=\"0.05\" /><add key=\"NoPay\" value=\"1\" />"
                    + "<add key=\"UpgradeDate\" value=\"" + DateTime.Today.ToString("yyyy-MM-dd") + "\" /><add key=\"AutoAbsent1v1\" value=\"1\" /></appSettings>");
            // The file is written before the site starts, so the site starts with these settings
            // instead of restarting mid-run.
            File.WriteAllText(config, s);
            try
            {
                Site = new SiteFixture();
            }
            catch
            {
                // If the site fails to start, the original config is restored before rethrowing,
                // so a failed fixture leaves no changed file behind.
                File.WriteAllText(config, old);
                throw;
            }
        }

        public void Dispose()
        {
            // Stops the site before restoring the config, since changing Web.config under a
            // running site restarts it.
            Site.Dispose();
            File.WriteAllText(config, old);
            // Removes both backup file names the automatic backup may leave. File.Delete does
            // nothing when a file is absent.
            foreach (string f in new[] { "autoBackup.bak", "~autoBackup.bak" }) File.Delete(Path.Combine(SystemToolsTests.SiteRoot(), "App_Data", f));
        }
    }

    /// <summary>
    /// 依设置工作的服务与时钟：数据接口 webapi/DATA.asmx、api 的 JSON 处理程序、短信发送失败后的失败列表、自动备份。
    /// </summary>
    [Collection("swq")]
    public class SystemToolsConfigTests : IClassFixture<ConfiguredSiteFixture>
    {
        private readonly SiteFixture site;

        public SystemToolsConfigTests(ConfiguredSiteFixture fixture)
        {
            // Uses the site started by ConfiguredSiteFixture, which runs with the changed
            // Web.config.
            site = fixture.Site;
        }

        private string Call(SiteClient c, string method, Dictionary<string, string> args)
        {
            c.Url = "http://127.0.0.1:" + site.Port + "/" + method;
            c.Body = "";
            return c.Post(args);
        }

        /// <summary>
        /// 32 位 MD5（数据接口的 APIID、Secret 是短信帐号、密码的 32 位 MD5）
        /// </summary>
        private static string Md5_32(string text)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // BitConverter gives upper-case hex pairs split by dashes; removing the dashes and
                // lowering the case gives the 32-character lower-case form the service compares.
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
            }
        }

        [Fact]
        public void Data_service_runs_queries_only_after_login_with_the_api_id_and_secret()
        {
            SiteClient c = new SiteClient(site);
            Dictionary<string, string> count = new Dictionary<string, string> { { "sql", "select count(*) from Users where UserName = 'admin'" } };
            // Before login the scalar call returns -1, not the query's result.
            Assert.Contains(">-1</anyType>", Call(c, "webapi/DATA.asmx/SimpleExecuteScalar", count));
            // APIID and Secret are the MD5 of the SMS account and password set by the fixture. A
            // wrong secret returns -1.
            Assert.Contains(">-1</int>", Call(c, "webapi/DATA.asmx/Login", new Dictionary<string, string> { { "APIID", Md5_32("school21") }, { "Secret", Md5_32("wrong") } }));
            Assert.Contains(">1</int>", Call(c, "webapi/DATA.asmx/Login", new Dictionary<string, string> { { "APIID", Md5_32("school21") }, { "Secret", Md5_32("secret21") } }));

            // After login the count of admin users comes back as 1.
            Assert.Contains(">1</anyType>", Call(c, "webapi/DATA.asmx/SimpleExecuteScalar", count));
            Assert.Contains("<TrueName>系统管理员</TrueName>", Call(c, "webapi/DATA.asmx/GetSimpleDataTable", new Dictionary<string, string> { { "sql", "select UserName, TrueName from Users" } }));
        }

        [Fact]
        public void Api_handlers_list_campuses_users_and_open_classes_for_the_access_token()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            long classID = SystemToolsTests.NewClass(site, c, "接口钢琴");
            // A wrong access token is answered with errcode 40001.
            Assert.Contains("\"errcode\":40001", c.Get("api/_basic.ashx?access_token=wrong&action=getschoollist"));
            Assert.Contains("\"schoolname\":\"总校\"", c.Get("api/_basic.ashx?access_token=token21&action=getschoollist"));
            Assert.Contains("\"truename\":\"系统管理员\"", c.Get("api/_basic.ashx?access_token=token21&action=getuser&id=1"));
            // The JSON is matched as exact text, so classid must be followed directly by
            // classname.
            Assert.Contains("\"classid\":" + classID + ",\"classname\":\"接口钢琴班\"", c.Get("api/_class.ashx?access_token=token21&action=getclasslist"));
            Assert.Contains("\"classname\":\"接口钢琴班\"", c.Get("api/_basic.ashx?access_token=token21&action=getclasslist&schoolid=1"));
            // 班级的科目编号与科目名随班级列出
            string course = "\"courseid\":" + site.Sql("select CourseID from Class where ClassID = " + classID) + ",\"coursename\":\"接口钢琴\"";
            Assert.Contains("\"classname\":\"接口钢琴班\"," + course, c.Get("api/_basic.ashx?access_token=token21&action=getclasslist&schoolid=1"));
            Assert.Contains("\"classname\":\"接口钢琴班\"," + course, c.Get("api/_class.ashx?access_token=token21&action=getclasslist"));
            // 不公开招生的班（班级页“公开招生”未勾）不列出（opendisplay 默认 1）
            site.Sql("update Class set OpenDisplay = 0 where ClassID = " + classID);
            // After OpenDisplay is set to 0, the class is left out of the _class.ashx list.
            Assert.DoesNotContain("接口钢琴班", c.Get("api/_class.ashx?access_token=token21&action=getclasslist"));
        }

        [Fact]
        public void Api_photo_link_of_a_staff_member_sends_the_photo_to_a_client_not_signed_in()
        {
            // The user is inserted with an empty password and a small Photo blob, and is fetched
            // through the api without signing in.
            site.Sql("insert into Users (UserID, UserName, TrueName, Password, SchoolID, SchoolName, LockState, Sex, Photo) values (21700001, 'photo217', '照片员工', '', 1, '总校', 1, 0, X'FFD8FFE0000A4A464946')");
            SiteClient c = new SiteClient(site);
            // 接口给出的照片地址带 sin（外访的校验），不用登录
            string face = Regex.Match(c.Get("api/_basic.ashx?access_token=token21&action=getuser&id=21700001"), "\"face\":\"[^\"]*/(GetUserPhoto[^\"]+)\"").Groups[1].Value;
            // The link carries the user ID and a sin value, which the photo page checks instead of
            // a login.
            Assert.StartsWith("GetUserPhoto.aspx?userid=21700001&sin=", face);
            c.Get(face);
            // The body is expected to end with the same text the stored Photo bytes end with,
            // which shows the stored photo was sent.
            Assert.EndsWith("JFIF", c.Body);
        }

        [Fact]
        public void Bill_page_offers_paying_later_when_the_setting_allows_it()
        {
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName) values ('暂不支付生', 1, '总校')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // NoPay 开启时收费页的收款方式中有 5“暂不支付”
            c.Get("Register/PostSellBill.aspx?StudentID=" + site.Sql("select max(StudentID) from Student"));
            Assert.Contains("<option value=\"5\">暂不支付</option>", c.Body);
        }

        [Fact]
        public void Event_message_of_an_enrolment_is_taken_by_the_sms_clock_at_once()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 发送时钟见到队列中没有待发的短信（并记入缓存）之后，才有事件短信排队
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!c.Get("SMS/sys_Account_perform.aspx").Contains("短信:False") && DateTime.Now < end) System.Threading.Thread.Sleep(1000);
            // 在短信事件设置页开启“录入学员信息后”（第 3 行），再在报名页登记一个有手机的学员
            c.Get("SMS/sys_SendEvent.aspx");
            // Edit$2 opens the third row, which in grid naming is ctl04.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$2" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl04$ctl02" }, { "__EVENTARGUMENT", "" }, { "GridView1$ctl04$ctl00", "录入学员信息后" },
                { "GridView1$ctl04$ddlLockState", "1" }, { "GridView1$ctl04$tbxContent", "欢迎报名" }, { "GridView1$ctl04$ctl01", "0" }, { "ddlMBType", "0" } });
            c.Get("Register/PostStudent.aspx");
            // The student is saved with a phone number, so the enrolment event has somewhere to
            // send.
            c.Post(new Dictionary<string, string> { { "tbxStudentName", "事件报名生" }, { "tbxPhone", "13821880001" }, { "rblStudentType", "1" }, { "rblSex", "1" }, { "ddlSchool", "1" },
                { "tbxDateAndTime", "2026-12-01 08:00:00" }, { "ddlMedia", "1" }, { "ddlUser", "1" }, { "ddlConsultant", "1" }, { "ddlFingerState", "0" }, { "ddlLockState", "1" }, { "btnPost", "保 存" } });

            // 时钟每 5 秒试发一次，替身网关不收，三次后转入失败记录
            end = DateTime.Now.AddSeconds(60);
            while ((long)site.Sql("select count(*) from SendLog where TargetNo = '13821880001'") == 0 && DateTime.Now < end) System.Threading.Thread.Sleep(1000);
            // Result 0 shows the message was logged as failed, with the event's content as text.
            Assert.Equal("欢迎报名", site.Sql("select Content from SendLog where TargetNo = '13821880001' and Result = 0"));
        }

        [Fact]
        public void Home_page_moves_students_up_a_grade_once_a_year_in_the_upgrade_months()
        {
            // 升级日期（UpgradeDate）在本月：首页（上次清理在 30 秒到一小时前时）把此前登记的学员升一个年级，并记下年份
            // 学员在报名页登记，年级从页面的年级表中选（升年级按首版的年级名称走）
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/PostStudent.aspx");
            c.Post(new Dictionary<string, string> { { "tbxStudentName", "升级生" }, { "tbxPhone", "13821750001" }, { "rblStudentType", "1" }, { "rblSex", "1" }, { "ddlSchool", "1" },
                { "tbxDateAndTime", "2020-01-01 08:00:00" }, { "ddlMedia", "1" }, { "ddlUser", "1" }, { "ddlConsultant", "1" }, { "ddlGrade", "七年级" }, { "ddlFingerState", "0" },
                { "ddlLockState", "1" }, { "btnPost", "保 存" } });
            // A last clear ten minutes ago puts the home page inside its window for the yearly
            // upgrade.
            site.Sql("update SysInfo set LastClearDate = '" + DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss") + "'");
            c.Get("frame/ReadMe.aspx");
            // The grade chosen at enrolment moves one step up the page's grade list.
            Assert.Equal("八年级", site.Sql("select Grade from Student where StudentName = '升级生'"));
            // The year of the upgrade is stored, which keeps the same student from being upgraded
            // twice in one year.
            Assert.Equal(DateTime.Today.Year, Convert.ToInt32(site.Sql("select Upgrade from Student where StudentName = '升级生'")));
        }

        [Fact]
        public void Home_page_marks_a_one_to_one_student_absent_from_a_lesson_past_with_no_roll_call()
        {
            // AutoAbsent1v1 为 1：下课两小时后（七天内）仍未点名的一对一课次，首页为未签到的学员记旷课（4）
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, ClassroomID, Lessons, SchoolID, SchoolName) values (21070001, '自动缺勤班', 0, '钢琴', 1, 0, 10, 1, '总校')");
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName) values ('缺勤生', 1, '总校')");
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, ScStateID, QType, Lessons, DateAndTime, SchoolID, SchoolName) values ((select max(StudentID) from Student), '缺勤生', 21070001, '自动缺勤班', 1, 1, 10, '2026-01-01', 1, '总校')");
            string day = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            // The lesson ended yesterday morning, more than two hours ago and within seven days,
            // and has no attendance.
            site.Sql("insert into LessonTime (ClassID, StartDate, EndDate, Lessons, LessonType) values (21070001, '" + day + " 08:00:00', '" + day + " 09:30:00', 2, 1)");
            // Clearing LastAutoAttendDate makes the home page run the automatic absence pass on
            // this visit.
            site.Sql("update SysInfo set LastAutoAttendDate = null");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("frame/ReadMe.aspx");
            // The student is recorded with state 4 and the remark the automatic pass writes.
            Assert.Equal("4|自动处理", site.Sql("select Attend.AtStateID || '|' || Attend.Remark from Attend inner join StuClass on Attend.StuClassID = StuClass.StuClassID where StuClass.ClassID = 21070001"));
            // ExeAbsent 1 marks the lesson as handled, so the pass won't record it again.
            Assert.Equal(1, Convert.ToInt32(site.Sql("select ExeAbsent from LessonTime where ClassID = 21070001")));
        }

        [Fact]
        public void Home_page_absence_of_a_one_to_one_student_is_counted_on_the_lesson_package()
        {
            // 课时包付的一对一：自动记的旷课如点名所记，课时包重算其旷课课时（KLessons）
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, ClassroomID, Lessons, SchoolID, SchoolName) values (21650001, '包缺勤班', 0, '钢琴', 1, 0, 10, 1, '总校')");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName) values (21650001, '包缺勤生', 1, '总校')");
            // The lesson package: 10 lessons at a unit price of 100, tied to the enrolment through
            // StuClassID.
            site.Sql("insert into StuCourse (StuCourseID, StuClassID, StudentID, Title, CourseID, CourseName, TotalFee, Lessons, UnitPrice, UseScope, LockState) values (21650001, 21650001, 21650001, '钢琴10课时', 0, '钢琴', 1000, 10, 100, 1, 1)");
            site.Sql("insert into StuClass (StuClassID, StuCourseID, StudentID, StudentName, ClassID, ClassName, ScStateID, QType, UnitPrice, Lessons, DateAndTime, SchoolID, SchoolName) values (21650001, 21650001, 21650001, '包缺勤生', 21650001, '包缺勤班', 1, 1, 100, 10, '2026-01-01', 1, '总校')");
            string day = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            site.Sql("insert into LessonTime (ClassID, StartDate, EndDate, Lessons, LessonType) values (21650001, '" + day + " 08:00:00', '" + day + " 09:30:00', 2, 1)");
            site.Sql("update SysInfo set LastAutoAttendDate = null");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("frame/ReadMe.aspx");
            // The automatic absence is charged to the package, so its StuCourseID is filled in.
            Assert.Equal("4|21650001", site.Sql("select AtStateID || '|' || StuCourseID from Attend where StuClassID = 21650001"));
            // KLessons becomes 2, the Lessons value of the one missed lesson.
            Assert.Equal(2m, Convert.ToDecimal(site.Sql("select KLessons from StuCourse where StuCourseID = 21650001")));
        }

        [Fact]
        public void Phone_roll_call_wechat_link_carries_the_students_called_in_this_lesson()
        {
            // 考勤通知页（sendmsg.aspx?action=attend）只列出这次课有考勤的选班，链接须带已点名的学员而不是待点名的学员
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, ClassroomID, TeacherID, TeacherName, Lessons, SchoolID, SchoolName) values (21350001, '通知班', 0, '钢琴', 2, 0, 1, '系统管理员', 10, 1, '总校')");
            // Two students in the class; only the first gets an attendance row for the lesson.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, ScStateID, QType, Lessons, DateAndTime, SchoolID, SchoolName) values (21350001, '已点名', 21350001, '通知班', 1, 1, 10, '2026-01-01', 1, '总校'), (21350002, '未点名', 21350001, '通知班', 1, 1, 10, '2026-01-01', 1, '总校')");
            site.Sql("insert into LessonTime (ClassID, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName) values (21350001, '2026-03-02 08:00:00', '2026-03-02 09:30:00', 2, 1, 1, '系统管理员')");
            string lessonTimeID = site.Sql("select LessonTimeID from LessonTime where ClassID = 21350001").ToString();
            string called = site.Sql("select StuClassID from StuClass where StudentID = 21350001").ToString();
            site.Sql("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons, Remark) values (" + lessonTimeID + ", " + called + ", 1, 2, '')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Mobile/Teacher/Attend.aspx?ClassID=21350001&LessonTimeID=" + lessonTimeID);
            // In the page's HTML the & between query parameters is written as &amp;. The link must
            // end with only the called student's StuClassID.
            Assert.Contains("sendmsg.aspx?action=attend&amp;classid=21350001&amp;LessonTimeID=" + lessonTimeID + "&amp;StuClassID=" + called + "\"", c.Body);
        }

        [Fact]
        public void Message_the_sms_service_fails_to_send_is_listed_with_the_failures_and_sent_again()
        {
            long[] s = ServiceTests.Seed(site, "失败短信生", "80021101", "13800021101");
            site.Sql("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons) values (" + s[2] + ", " + s[1] + ", 1, 2)");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("SMS/SendHighToStudent.aspx?action=attend&StuClassID=" + s[1] + "&LessonTimeID=" + s[2]);
            // Sends to the student's enrolment through gangway 2. The message is first queued in
            // Sending.
            c.Post(new Dictionary<string, string> { { "tbxContent", "{姓名}同学，今天有课。" }, { "ddlUserLevel", "1" }, { "ddlGangway", "2" }, { "btnPost", "发 送" } });
            Assert.Equal(1L, site.Sql("select count(*) from Sending where TargetNo = '13800021101'"));

            // 发送时钟每 5 秒发一次，短信网关的替身不收；错三次后记入失败的发送记录
            DateTime end = DateTime.Now.AddSeconds(90);
            while ((long)site.Sql("select count(*) from SendLog where TargetNo = '13800021101'") == 0 && DateTime.Now < end) System.Threading.Thread.Sleep(1000);
            // Result 0 marks a failed send, and the message has left the queue.
            Assert.Equal(0L, Convert.ToInt64(site.Sql("select Result from SendLog where TargetNo = '13800021101'")));
            Assert.Equal(0L, site.Sql("select count(*) from Sending where TargetNo = '13800021101'"));

            c.Get("SMS/sys_Failure_perform.aspx");
            Assert.Contains("失败短信生同学，今天有课。", c.Body);
            // The retry link of the first failure row (ctl02) moves the message from SendLog back
            // into Sending.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$lbtRe" } });
            Assert.Equal(0L, site.Sql("select count(*) from SendLog where TargetNo = '13800021101'"));
            Assert.Equal(1L, site.Sql("select count(*) from Sending where TargetNo = '13800021101'"));
        }

        [Fact]
        public void Event_messages_of_a_desk_top_up_and_a_card_swipe_fill_the_event_texts_placeholders()
        {
            long[] s = ServiceTests.Seed(site, "事件短信生", "21160001", "13821160001");
            // 班号移出本年的编号段：新建班级页给出的班号是本年最大的班号加一，会与之后 Seed 的班号相撞
            object cls = site.Sql("select ClassID from StuClass where StuClassID = " + s[1]);
            site.Sql("update Class set ClassID = 21160001 where ClassID = " + cls + "; update StuClass set ClassID = 21160001 where ClassID = " + cls + "; update LessonTime set ClassID = 21160001 where ClassID = " + cls);
            // Sets the campus hardware password that SchoolLogin checks below.
            site.Sql("update School set HardwarePwd = 'hw21' where SchoolID = 1");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 在短信事件设置页开启“签到”（第 1 行）与“录入充值信息后”（第 5 行）并写下内容
            foreach (string[] e in new[] { new[] { "0", "签到", "{班级名称}{上课时间}签到，剩余{剩余课时}课时{课时提醒}" }, new[] { "4", "录入充值信息后", "{类型}{金额}元（{付款方式}）" } })
            {
                // Grid data rows start at ctl02, so index 0 gives ctl02 and index 4 gives ctl06. A
                // single digit is appended, so this form holds only for indexes below 8.
                string row = "GridView1$ctl0" + (int.Parse(e[0]) + 2) + "$";
                c.Get("SMS/sys_SendEvent.aspx");
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$" + e[0] } });
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", row + "ctl02" }, { "__EVENTARGUMENT", "" }, { row + "ctl00", e[1] }, { row + "ddlLockState", "1" }, { row + "tbxContent", e[2] }, { row + "ctl01", "0" }, { "ddlMBType", "0" } });
            }
            c.Get("Register/StuPayment.aspx?StudentID=" + s[0]);
            // A payment of type 1 for 300 by method 1, with cbxSMS on so the top-up event sends a
            // message.
            c.Post(new Dictionary<string, string> { { "ddlPaymentType", "1" }, { "ddlPayMethod", "1" }, { "tbxPayMoney", "300" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "cbxSMS", "on" }, { "btnPost", "保 存" } });
            // 欠费账单在收款页收齐：短信中是收款方式的名称
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, PostSchoolID, PostSchoolName, UserID, TrueName, InsertTime) values (21160001, " + s[0] + ", '事件短信生', datetime('now'), 250, 250, 0, 1, '总校', 1, '系统管理员', datetime('now'))");
            c.Get("Register/GoPayment.aspx?StudentID=" + s[0] + "&BillID=21160001");
            c.Post(new Dictionary<string, string> { { "ddlPayMethod", "1" }, { "tbxPayMoney", "250" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "cbxSMS", "on" }, { "btnPost", "收 款" } });
            // Signs in as the campus with the MD5 of the hardware password set above. The cookie
            // from this login is used by the card swipes.
            Assert.Contains(">1</int>", Call(c, "webapi/SignIn.asmx/SchoolLogin", new Dictionary<string, string> { { "SchoolID", "1" }, { "Password", SiteClient.Md5("hw21") }, { "Params", "" }, { "Version", "1" } }));
            // 学员资料勾选了“签到时发短信”的发签到短信；同班未勾选的学员刷卡只记考勤
            site.Sql("update Student set SignInSMS = 1 where StudentID = " + s[0] + "; insert into Student (StudentName, SchoolID, SchoolName, SignInID, Phone, Password) values ('无签到短信生', 1, '总校', '21160002', '13821160002', 'pw1')");
            // The second student joins the same class, so both swipes fall on the same lesson.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, ScStateID, QType, Lessons, DateAndTime, SchoolID, SchoolName) select max(StudentID), '无签到短信生', 21160001, '钢琴班', 1, 1, 10, '2026-01-01', 1, '总校' from Student");
            foreach (string card in new[] { "21160001", "21160002" })
                Call(c, "webapi/SignIn.asmx/StartSignIn", new Dictionary<string, string> { { "id", card }, { "dateAndTime", "" }, { "sms", "true" }, { "classType", "-1" } });
            // The newest enrolment, the second student's, gets one attendance row from the swipe.
            Assert.Equal(1L, site.Sql("select count(*) from Attend where StuClassID = (select max(StuClassID) from StuClass)"));
            // Counts for the second student's number in both the queue and the log are added; a
            // total of 0 shows nothing was queued or sent.
            Assert.Equal(0L, site.Sql("select (select count(*) from Sending where TargetNo = '13821160002') + (select count(*) from SendLog where TargetNo = '13821160002')"));

            // 发送时钟可能已把短信移入发送记录
            string sent = "select Content from (select Content from Sending where TargetNo = '13821160001' union select Content from SendLog where TargetNo = '13821160001') where Content like ";
            // The two top-ups are told apart by the first digit of their amount after the same
            // prefix.
            Assert.Equal("交费300元（现金）", site.Sql(sent + "'交费3%'"));
            Assert.Equal("交费250元（现金）", site.Sql(sent + "'交费2%'"));
            // The expected sign-in text is built from the class name and the lesson start time as
            // HH:mm, the values the first two placeholders take.
            string lesson = site.Sql("select ClassName from Class where ClassID = (select ClassID from StuClass where StuClassID = " + s[1] + ")")
                + Convert.ToDateTime(site.Sql("select StartDate from LessonTime where LessonTimeID = " + s[2])).ToString("HH:mm");
            Assert.Equal(lesson + "签到，剩余8课时剩余课时8", site.Sql(sent + "'钢琴%'"));
        }

        [Fact]
        public void Student_api_lists_the_attended_lessons_and_the_classes_of_a_student()
        {
            long[] s = ServiceTests.Seed(site, "接口学员", "80021201", "13800021201");
            site.Sql("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons) values (" + s[2] + ", " + s[1] + ", 2, 2)");
            SiteClient c = new SiteClient(site);
            // Attendance rows come back with the state posted, 2.
            Assert.Contains("\"a_atstateid\":2", c.Get("api/student.ashx?access_token=token21&action=getlessontimelist&type=attend&id=" + s[0]));
            // The class list includes the classroom name that Seed's class uses.
            Assert.Contains("\"c_classroomname\":\"一号教室\"", c.Get("api/student.ashx?access_token=token21&action=getstuclasslist&id=" + s[0]));
        }

        [Fact]
        public void Student_api_adds_a_student_with_the_country_and_the_company_sent()
        {
            // 报名机经接口新增学员（action=addstudent，JSON 报名表）：国籍、工作单位各记在自己的栏
            using (WebClient w = new WebClient { Encoding = Encoding.UTF8 })
            {
                // The JSON body is posted to the api with the access token set by the fixture.
                // errcode 0 means the student was added.
                Assert.Contains("\"errcode\":0", w.UploadString("http://127.0.0.1:" + site.Port + "/api/student.ashx?access_token=token21&action=addstudent",
                    "{\"studentname\":\"接口报名生\",\"mediaid\":1,\"country\":\"中国\",\"company\":\"某公司\",\"lockstate\":1}"));
            }
            Assert.Equal("中国|某公司", site.Sql("select Country || '|' || Company from Student where StudentName = '接口报名生'"));
        }

        [Fact]
        public void Payment_api_charges_the_wallet_and_bills_a_class_the_student_then_joins()
        {
            long[] s = ServiceTests.Seed(site, "接口缴费生", "80021202", "13800021202");
            long cls = Convert.ToInt64(site.Sql("select ClassID from StuClass where StuClassID = " + s[1]));
            // The seeded enrolment is removed, so the StuClass row checked at the end can only
            // come from the bill.
            site.Sql("delete from StuClass where StuClassID = " + s[1]);
            site.Sql("insert into Course (CourseName, UnitID, UnitName, UnitPrice) values ('接口缴费课', 1, '课时', 100)");
            long course = (long)site.Sql("select max(CourseID) from Course");
            site.Sql("update Class set CourseID = " + course + " where ClassID = " + cls);
            string url = "http://127.0.0.1:" + site.Port + "/api/payment.ashx?access_token=token21&action=";
            using (WebClient w = new WebClient { Encoding = Encoding.UTF8 })
            {
                // The first call puts 500 into the student's wallet; the second bills 2 units at
                // 100 for the class.
                Assert.Contains("\"errcode\":0", w.UploadString(url + "payment", "{\"paytype\":1,\"paymoney\":500,\"paymethodid\":1,\"studentid\":" + s[0] + ",\"schoolid\":1,\"userid\":1}"));
                Assert.Contains("\"errcode\":0", w.UploadString(url + "bill", "{\"studentid\":" + s[0] + ",\"schoolid\":1,\"userid\":1,\"remark\":\"\",\"billitemlist\":[{\"producttype\":1,\"productid\":" + course + ",\"unitprice\":100,\"amount\":2,\"classid\":" + cls + ",\"schoolid\":1}]}"));
            }
            // Billing a class the student isn't in creates one enrolment for it.
            Assert.Equal(1L, site.Sql("select count(*) from StuClass where StudentID = " + s[0] + " and ClassID = " + cls));
        }

        [Fact]
        public void Automatic_backup_page_writes_a_copy_of_the_database()
        {
            // An announcement written before the backup, to be looked for inside the copy.
            site.Sql("insert into Ann (Subject, Viewer, Content, DateAndTime, TrueName, UserID) values ('备份前的公告', 1, '', '2026-12-13 08:00:00', '系统管理员', 1)");
            string file = Path.Combine(SystemToolsTests.SiteRoot(), "App_Data", "autoBackup.bak");
            // Deletes any earlier backup first, so the file found later was written after this
            // point.
            File.Delete(file);
            // Opening the page starts the automatic backup, with no login needed.
            new SiteClient(site).Get("autoBackup.aspx");

            // 每 autoBackupInterval 分钟（这里 3 秒）备份一次到 App_Data/autoBackup.bak
            string copy = Path.Combine(site.DataDir, "copy.bak");
            DateTime end = DateTime.Now.AddSeconds(60);
            object found = null;
            // Polls once a second for up to 60 seconds until the copy can be opened and queried.
            while (found == null && DateTime.Now < end)
            {
                System.Threading.Thread.Sleep(1000);
                try
                {
                    // The IOException catch covers the time when the backup doesn't exist yet or
                    // is being written, and the loop simply tries again.
                    File.Copy(file, copy, true);
                    using (Mono.Data.Sqlite.SqliteConnection cn = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + copy))
                    {
                        cn.Open();
                        found = new Mono.Data.Sqlite.SqliteCommand("select count(*) from Ann where Subject = '备份前的公告'", cn).ExecuteScalar();
                    }
                }
                catch (IOException)
                {
                }
            }
            // found stays null if no readable backup appears in time, so this fails unless the
            // copy holds the announcement.
            Assert.Equal(1L, found);
        }
    }
}
