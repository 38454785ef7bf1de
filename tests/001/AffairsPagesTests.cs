/*
 * Drives the running site over HTTP as staff who hold only academic-affairs rights, plus one test
 * as the administrator. Each test seeds its rows with direct SQL through the shared fixture, then
 * logs in with a fresh client. From there it follows links scraped from each returned page and
 * posts the forms it reaches. It checks the result either in the database or in the body of the
 * next page. All tests in the class share one database, so seeded rows carry distinct names or
 * fixed IDs that keep each test's queries and link regexes on its own rows.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 财务与教务菜单的页面经 HTTP 访问启动的站点：收款账户的添加与修改（Finance/Account）、教务员从请假列表登记、在学员的请假页签修改请假（Affairs/Leave、Register/StuLeave）。
    /// </summary>
    public class AffairsPagesTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// xUnit builds this fixture once for the class and hands the same instance to every test,
        /// so rows written by one test remain visible to the others.
        /// </summary>
        private readonly SiteFixture site;

        /// <summary>
        /// xUnit injects the shared fixture through this constructor each time it creates an
        /// instance for a test.
        /// </summary>
        public AffairsPagesTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void Academic_staff_registers_a_leave_from_the_affairs_leave_list()
        {
            // The student row gets no explicit ID, so the next line reads back the largest
            // StudentID to learn it. That holds only while nothing else inserts a student in
            // between.
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values ('教务请假生', 1, '总校', 1, 1, '2026-12-01')");
            // The scalar comes back from SQLite as a long, which is why the cast is to long and
            // the later count is compared with 1L.
            long sid = (long)site.Sql("select max(StudentID) from Student");
            // 教务员：权限组只有教务（3），权限只有学员请假管理（69）与请假处理（82）
            site.Member("jw1", 3, 0, 69, 82);
            // A new client per test starts with no cookies, so the login below decides which
            // rights every later request carries.
            SiteClient c = new SiteClient(site);
            c.Login("jw1", "pw1");
            c.Get("Affairs/Leave.aspx");
            // The registration link on the leave list is relative to the Affairs folder, hence the
            // prefix added before the captured href.
            c.Get("Affairs/" + Regex.Match(c.Body, "href=\"([^\"]+)\">请假登记").Groups[1].Value);
            // 学号框改动即回发，按学号重载（仍在教务下）并填上姓名
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "tbxStudentID" }, { "tbxStudentID", sid.ToString() } });
            // The postback on the student-number box reloads the student. Finding the name as an
            // input's value attribute proves the lookup ran under affairs rights.
            Assert.Contains("value=\"教务请假生\"", c.Body);
            // Naming btnSubmit in the form is what makes the page handle this post as its save
            // click. School and user 1 are the same IDs the seeded student uses.
            c.Post(new Dictionary<string, string> { { "tbxStudentID", sid.ToString() }, { "tbxStudentName", "教务请假生" }, { "tbxStartDate", "2026-12-21" }, { "tbxEndDate", "2026-12-21" },
                { "tbxRemark", "看病" }, { "ddlSchool", "1" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" } });
            // Exactly one Leave row with this remark and student shows the save succeeded once.
            Assert.Equal(1L, site.Sql("select count(*) from Leave where Remark = '看病' and StudentID = " + sid));
            // 保存后到的请假列表（Register/Leave.aspx?module=1）与学员控制面板的请假页签，编辑同样在教务的权限下打开
            c.Get("Register/StuLeave.aspx?module=1&StudentID=" + sid);
            // On the leave tab the edit target sits inside an HTML-encoded onclick, with &quot;
            // around it and &amp; between its parameters. The regex therefore matches the encoded
            // text, and HtmlDecode restores a plain query string before the GET.
            c.Get("Register/" + System.Net.WebUtility.HtmlDecode(Regex.Match(c.Body, "location.href=&quot;(PostLeave[^&]+&amp;LeaveID=\\d+)&quot;").Groups[1].Value));
            // Only the remark and the save button are posted. The new remark is the value the next
            // assert looks for on the affairs leave list.
            c.Post(new Dictionary<string, string> { { "tbxRemark", "看牙" }, { "btnSubmit", "保 存" } });
            // Get returns the body, so the assertion reads the list page directly.
            Assert.Contains("看牙", c.Get("Affairs/Leave.aspx"));
            // 请假页签的编号打开请假信息（Register/LeaveShow），同样在教务的权限下
            c.Get("Register/StuLeave.aspx?module=1&StudentID=" + sid);
            // The detail link may be quoted with either quote character, so the character class
            // accepts both.
            c.Get("Register/" + System.Net.WebUtility.HtmlDecode(Regex.Match(c.Body, "href=[\"'](LeaveShow[^\"']+)").Groups[1].Value));
            // The edited remark on the detail page confirms the edit was saved and the detail view
            // opened under the same rights.
            Assert.Contains("看牙", c.Body);
        }

        [Fact]
        public void Academic_staff_makes_a_lesson_package_from_the_affairs_pending_list()
        {
            // The course costs 1000 for 10 lessons, and the bill item below charges 100 × 10, so
            // bill and item agree with the course.
            site.Sql("insert into Course (CourseName, UnitName, UnitID, LessonMinute, Lessons, Price, CourseTypeID, CourseTypeName) values ('待建课程', '课时', 1, 45, 10, 1000, 1, '默认类别')");
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName, StudentType, UserID, DateAndTime, InsertTime) values ('待建包生', 1, '总校', 1, 1, '2026-12-01', '2026-12-01')");
            // The bill has a fixed BillID and takes max(StudentID), which ties it to the student
            // inserted just above.
            site.Sql("insert into Bill (BillID, BillTypeID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, PostSchoolID, PostSchoolName, UserID, TrueName) select 21870001, 1, max(StudentID), '待建包生', '2026-12-01', 1000, 1000, 1000, 1, '总校', 1, '系统管理员' from Student");
            // ServiceState 0 on the item with the same BillID leaves a bought course that has no
            // lesson package yet, which is what the pending list shows.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitID, UnitName, ServiceState) select 21870001, max(CourseID), '待建课程', 1, 100, 10, 1, '课时', 0 from Course");
            // 教务员：权限组只有教务（3），权限只有学员课时包管理（70）
            site.Member("jw3", 3, 0, 70);
            SiteClient c = new SiteClient(site);
            // All members created by these tests log in with the same password, so only the user
            // name chooses the rights.
            c.Login("jw3", "pw1");
            // 教务菜单的“待建课时包”按姓名查询，“未创建课时包”打开的建课时包页仍按教务检查
            c.Get("Class/" + Regex.Match(c.Get("frame/UserLoginInfo.aspx"), "'\\.\\./Class/(SelectCourse[^']*)'").Groups[1].Value);
            // Searching by the seeded name narrows the pending list, so the next regex finds this
            // student's link.
            c.Post(new Dictionary<string, string> { { "tbxStudentName", "待建包生" }, { "btnSearch", "查 询" } });
            // The link text marks a bought item still without a package. Its decoded href opens
            // the package page.
            c.Get("Class/" + System.Net.WebUtility.HtmlDecode(Regex.Match(c.Body, "href=\"([^\"]+)\">未创建课时包").Groups[1].Value));
            // The title carries the affairs suffix, which shows which module's rights the page
            // checked when it opened.
            Assert.Contains("选班办理-教务", c.Body);
        }

        [Fact]
        public void Academic_staff_opens_a_student_from_the_affairs_student_list()
        {
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName, StudentType, UserID, DateAndTime, InsertTime) values ('教务名单生', 1, '总校', 1, 1, '2026-12-01', '2026-12-01')");
            // 教务员：权限组只有教务（3），权限只有学员报名查询（62）
            site.Member("jw2", 3, 0, 62);
            SiteClient c = new SiteClient(site);
            c.Login("jw2", "pw1");
            // 教务的学员列表（module=1）点开学员，基本信息页仍按教务检查
            c.Get("Register/StudentList.aspx?module=1");
            // The anchor text is the student name, so the match picks this student's row even
            // though other tests' students share the list.
            c.Get("Register/" + System.Net.WebUtility.HtmlDecode(Regex.Match(c.Body, "href='(StudentShow[^']+)'>教务名单生<").Groups[1].Value));
            // The test reads the absence of the labMessage element, together with the name below,
            // as the page opening without a refusal.
            Assert.DoesNotContain("id=\"labMessage\"", c.Body);
            Assert.Contains("教务名单生", c.Body);
        }

        [Fact]
        public void Academic_staff_choose_class_enrolment_for_a_bought_course_under_their_own_rights()
        {
            // 教务员（教务组，选班处理 84 与学员选班处理 72）在教务的选班处理页（Register/p90_Affairs）选“班级选班”，选班页在教务的权限下打开
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, LessonMinute, Orders, LockState, UnitID, UnitName) values (21860001, '钢琴', 1, 100, 45, 1, 1, 1, '课时')");
            // Student, bill, bill item and course all reuse one fixed number as their IDs. The URL
            // on the request below passes those same values.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21860001, '教务选班生', 1, '总校', 1, 1, '2026-12-01')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (21860001, 21860001, '教务选班生', '2026-12-01', 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName) values (21860001, 21860001, 21860001, '钢琴', 1, 1, 100, 10, 1, '课时')");
            // This member holds the two rights named in the comment above and nothing else.
            site.Member("jw186", 3, 0, 72, 84);
            SiteClient c = new SiteClient(site);
            c.Login("jw186", "pw1");
            // The query passes student, product and bill item so the page can offer the choice for
            // that bought course.
            c.Get("Register/p90_Affairs.aspx?StudentID=21860001&ProductID=21860001&BillItemID=21860001");
            // The form imitates the radio list's auto-postback on its second item, rblType$1 with
            // value 1, which is the class-enrolment choice.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "rblType$1" }, { "rblType", "1" } });
            // The final URL shows the choice led to the class enrolment page, not merely a
            // redisplay of the affairs page.
            Assert.Contains("PostStuClass.aspx", c.Url);
            // The affairs suffix in the title shows the redirected page kept the affairs module.
            Assert.Contains("选班办理-教务", c.Body);
        }

        [Fact]
        public void Academic_staff_add_a_lesson_package_from_the_bought_items_tab_and_return_to_the_package_list()
        {
            // 教务员（教务组，学员课时包管理 70）在学员控制面板的已购项目页签（module=1）为买的课程建课时包，保存后回到课时包页签，仍在教务的权限下
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, LessonMinute, Orders, LockState, UnitID, UnitName) values (21960001, '钢琴', 1, 100, 45, 1, 1, 1, '课时')");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21960001, '教务课包生', 1, '总校', 1, 1, '2026-12-01')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (21960001, 21960001, '教务课包生', '2026-12-01', 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName) values (21960001, 21960001, 21960001, '钢琴', 1, 1, 100, 10, 1, '课时')");
            // With only right 70, any page on the path that checked another module would refuse,
            // and the text asserted absent below would appear.
            site.Member("jw196", 3, 0, 70);
            SiteClient c = new SiteClient(site);
            c.Login("jw196", "pw1");
            c.Get("Register/StuProduct.aspx?module=1&StudentID=21960001");
            // The regex takes everything from PostStuCourse.aspx up to the next quote, whichever
            // quote the tab uses, and then decodes the entities.
            c.Get("Register/" + System.Net.WebUtility.HtmlDecode(Regex.Match(c.Body, "(PostStuCourse\\.aspx[^\"']+)").Groups[1].Value));
            // The package covers a year from its start. School and user 1 match the seeded rows.
            c.Post(new Dictionary<string, string> { { "tbxTitle", "教务钢琴包" }, { "tbxStartDate", "2026-12-01" }, { "tbxEndDate", "2027-12-01" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" } });
            // One StuCourse row with this title proves the save.
            Assert.Equal(1L, site.Sql("select count(*) from StuCourse where Title = '教务钢琴包' and StudentID = 21960001"));
            // This is the refusal text the page shows when it checks the wrong module, and the
            // page returned after saving must not contain it.
            Assert.DoesNotContain("您没有此模块的权限", c.Body);
            // The new title on the returned page shows the save led back to the package list and
            // not to an error page.
            Assert.Contains("教务钢琴包", c.Body);
        }

        [Fact]
        public void Academic_staff_edit_an_enrolment_from_the_class_choice_tab_and_keep_their_buttons_on_the_class_list()
        {
            // 教务员（教务组，学员选班处理 72 与选班处理 84）在学员控制面板的选班页签编辑选班，保存后到的选班列表（Register/StuClass）按教务的权限给出编辑、删除
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21960002, '教务改班生', 1, '总校', 1, 1, '2026-12-01')");
            // CourseID 0 leaves the class without a course row; only the class and the enrolment
            // below are needed for editing.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, SchoolID, SchoolName, StartDate, Lessons, PlanCount) values (21960002, '教务改班', 0, '钢琴', 0, 1, '系统管理员', 1, '总校', '2026-12-01', 20, 10)");
            // ScStateID 1 together with the fixed IDs makes this the single enrolment on the
            // student's class tab.
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, Lessons, UnitPrice, QType, DateAndTime, InsertTime, SchoolID, SchoolName, PostSchoolID, PostSchoolName, UserID, TrueName) values (21960002, 21960002, '教务改班生', 21960002, '教务改班', 1, 10, 100, 1, '2026-12-01', '2026-12-01', 1, '总校', 1, '总校', 1, '系统管理员')");
            site.Member("jw196b", 3, 0, 72, 84);
            SiteClient c = new SiteClient(site);
            c.Login("jw196b", "pw1");
            c.Get("Affairs/StuClass.aspx?StudentID=21960002");
            // The tab's edit link is written as ../Register/PostStuClass…, so only the part after
            // that prefix is captured and re-rooted under Register/.
            c.Get("Register/" + System.Net.WebUtility.HtmlDecode(Regex.Match(c.Body, "href=\"\\.\\./Register/(PostStuClass[^\"]+)\"").Groups[1].Value));
            c.Post(new Dictionary<string, string> { { "tbxRemark", "教务改备注" }, { "btnSave", "保 存" } });
            // The remark read straight from StuClass proves the edit was stored.
            Assert.Equal("教务改备注", site.Sql("select Remark from StuClass where StuClassID = 21960002"));
            // Delete$0 is the postback argument of the first row's delete command, so its presence
            // means the list granted delete under affairs rights.
            Assert.Contains("Delete$0", c.Body);
        }

        [Fact]
        public void Account_is_added_then_edited_with_remark_and_lock_state()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Finance/Account.aspx");
            // Only the name and the add button are posted. Remark and lock state get whatever the
            // page gives a new account.
            c.Post(new Dictionary<string, string> { { "tbxAccountName", "对公账户" }, { "btnAdd", "添 加" } });
            Assert.Contains("对公账户", c.Body);
            // The ID is looked up by name, so the name must be unique in the shared database for
            // the scalar to be this account.
            long id = (long)site.Sql("select AccountID from Account where AccountName = '对公账户'");

            // 进入该行的编辑状态（编辑列在名称之前，行号为名称之前的编辑链接数减一），改名、写备注并锁定
            int row = Regex.Matches(c.Body.Substring(0, c.Body.IndexOf("对公账户")), "Edit\\$\\d+").Count - 1;
            // Worked example: if the new account is the third row, the links Edit$0, Edit$1 and
            // Edit$2 precede its name, so row = 3 − 1 = 2. Posting Edit$2 to the grid switches
            // that row into edit mode.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$" + row } });
            // The Update link is a __doPostBack call with apostrophes encoded as &#39;. Group 1 is
            // the edit row's naming container and group 2 the button inside it.
            Match edit = Regex.Match(c.Body, "__doPostBack\\(&#39;(GridView1\\$ctl\\d+)\\$(ctl\\d+)&#39;,&#39;&#39;\\)\">Update<");
            // Without this match the prefix would be empty and the text-box search below would
            // match unrelated inputs.
            Assert.True(edit.Success);
            string prefix = edit.Groups[1].Value;
            // Only text inputs whose names start with the edit row's prefix are taken. In page
            // order they are the name box and then the remark box.
            MatchCollection boxes = Regex.Matches(c.Body, "type=\"text\" [^>]*name=\"(" + Regex.Escape(prefix) + "\\$ctl\\d+)\"");
            // Exactly two boxes are expected, which fixes the indexes used in the next post.
            Assert.Equal(2, boxes.Count);
            // The event target is the row prefix plus the Update button's ID, which is what
            // clicking Update sends. The lock-state dropdown sits in the same row under its own
            // ID.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", prefix + "$" + edit.Groups[2].Value }, { "__EVENTARGUMENT", "" }, { boxes[0].Groups[1].Value, "对公账户2" }, { boxes[1].Groups[1].Value, "工行" }, { prefix + "$ddlLockState", "0" } });
            // Name, remark and lock state are joined with '|' so that a single scalar checks all
            // three columns at once.
            Assert.Equal("对公账户2|工行|0", site.Sql("select AccountName || '|' || Remark || '|' || LockState from Account where AccountID = " + id));
        }
    }
}
