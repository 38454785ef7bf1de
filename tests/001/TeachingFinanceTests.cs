/*
 * Drives the teaching, teacher-workbench and finance pages of a running site over HTTP and checks
 * both the returned HTML and the rows left in the database. Each test seeds rows directly with
 * site.Sql, logs in through a SiteClient, and follows links by pulling href values out of the last
 * response. It then posts WebForms fields such as __EVENTTARGET, grid row names like
 * GridView1$ctl02$... and button captions back to the page it is on. TeachingFinanceTests shares
 * one SiteFixture database, so each test uses its own IDs and unique names. The two classes at the
 * end rewrite appSettings through ServiceTests.WithConfig and run against a site of their own.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 教务、老师工作台与财务的页面（Class/、Teacher/、Finance/，以及插班上课 Attend/AddSuppleLesson）经 HTTP 访问启动的站点：
    /// 班级控制面板、从其它班添加学员、集体转班、一对一约课与排课冲突、教室/老师/月课表、老师录课次与请假、
    /// 财务的学员账单与钱包（借款、删除最近的收支）、收费项目、钱包欠费与余额、收费月报、业绩分配与月度收入、其它收费（含手机版开单）、从钱包扣款的插班上课、假日不排课。
    /// </summary>
    public class TeachingFinanceTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// Shared by every test in the class, so rows one test inserts stay visible to later tests;
        /// lookups therefore go by unique names or test-specific IDs and never assume an empty
        /// table.
        /// </summary>
        private readonly SiteFixture site;

        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one. The count
        /// check on the course makes the seed happen once per fixture database. Only the course is
        /// checked, so the room and period are assumed to exist whenever the course does.
        /// </summary>
        public TeachingFinanceTests(SiteFixture site)
        {
            this.site = site;
            // 班级要用的课程、教室与时间段（各测试共用，只建一次；开班的页面不在本区）
            if ((long)site.Sql("select count(*) from Course where CourseName = '钢琴'") == 0)
            {
                // NewClass and the bill items refer to this course as CourseID 1 and name 钢琴 by
                // constant rather than by looking the row up. Price 1000 over 10 lessons gives the
                // 100 per lesson that Enrol uses as UnitPrice.
                site.Sql("insert into Course (CourseName, UnitName, UnitID, LessonMinute, Lessons, Price) values ('钢琴', '课时', 1, 45, 10, 1000)");
                // ClassroomID() finds this room by its name, so the name 琴房 must stay unique in
                // the shared database.
                site.Sql("insert into Classroom (ClassroomName, SchoolID) values ('琴房', 1)");
                // The room-conflict test selects ddlTimes 1 and expects the clash at 08:00-09:30,
                // which matches this slot.
                site.Sql("insert into PeriodTime (PeriodTimeName, StartTime, EndTime, Orders) values ('08:00~09:30', '08:00', '09:30', 1)");
            }
        }

        #region 辅助
        /// <summary>
        /// Each call makes a fresh client and logs in again, so cookies and page state of one
        /// client never carry into another.
        /// </summary>
        private SiteClient Admin()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            return c;
        }

        /// <summary>
        /// Read per call because many forms post the room as ddlClassroom and need the generated
        /// ID; the cast shows the scalar comes back as a long.
        /// </summary>
        private long ClassroomID()
        {
            return (long)site.Sql("select ClassroomID from Classroom where ClassroomName = '琴房'");
        }

        /// <summary>
        /// 开一个钢琴班（班级类型 ClassType：0 班级，1 一对一）
        /// </summary>
        private void NewClass(int classID, string name, int classType)
        {
            // Every class is taught by user 1 (系统管理员) in school 1 (总校) and the shared room,
            // starting 2026-03-02 with 10 lessons of 45 minutes. The SQL is built by
            // concatenation, so the name must not contain a single quote, and each test passes a
            // class ID no other test uses.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, ClassroomID, ClassroomName, StartDate, Lessons, LessonMinute, SchoolID, SchoolName, PlanCount) values ("
                + classID + ", '" + name + "', 1, '钢琴', " + classType + ", 1, '系统管理员', " + ClassroomID() + ", '琴房', '2026-03-02 00:00:00', 10, 45, 1, '总校', 10)");
        }

        /// <summary>
        /// 新学员（总校，2026-03-01 登记），返回学号
        /// </summary>
        private long NewStudent(string name)
        {
            // DateAndTime is fixed at 2026-03-01; AvailableMoney is not set, so tests that check a
            // balance start from the column's default.
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName, DateAndTime) values ('" + name + "', 1, '总校', '2026-03-01')");
            // Takes the newest ID as the one just inserted; that holds because xUnit runs the
            // tests of one class one at a time against this database.
            return (long)site.Sql("select max(StudentID) from Student");
        }

        /// <summary>
        /// 新学员报入班级（10 课时），返回选班号，stu 为其学号
        /// </summary>
        private long Enrol(string name, int classID, out long stu)
        {
            // The student comes back through the out parameter and the enrolment ID as the return
            // value; many posts need the enrolment ID, not the student ID.
            stu = NewStudent(name);
            // Every enrolment gets 10 lessons at UnitPrice 100 with state 1 and an empty
            // ClassName; the roll-call test relies on that price, e.g. 1 lesson × 100 = 100.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, ScStateID, Lessons, QType, UnitPrice, DateAndTime, SchoolID, SchoolName) values ("
                + stu + ", '" + name + "', " + classID + ", '', 1, 10, 1, 100, '2026-03-01', 1, '总校')");
            return (long)site.Sql("select max(StuClassID) from StuClass");
        }

        /// <summary>
        /// Every seeded lesson counts 2 lessons, type 1, teacher 1, in the shared room. Start and
        /// end are passed as literal text such as '2026-03-02 08:00:00', and later queries compare
        /// StartDate in that same text form.
        /// </summary>
        private long Lesson(int classID, string subject, string start, string end)
        {
            site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, ClassroomID) values ("
                + classID + ", '" + subject + "', '" + start + "', '" + end + "', 2, 1, 1, '系统管理员', " + ClassroomID() + ")");
            return (long)site.Sql("select max(LessonTimeID) from LessonTime");
        }

        /// <summary>
        /// Finds the first anchor whose text is exactly the given text: the pattern needs the
        /// closing &gt; of the tag right before it and &lt; right after it. For `&lt;a
        /// href="A.aspx?x=1&amp;amp;y=2"&gt;学员&lt;/a&gt;` with text 学员 it returns
        /// "A.aspx?x=1&amp;y=2", entities decoded. With no match Groups[1].Value is empty, so the
        /// caller requests just the folder prefix.
        /// </summary>
        private static string Href(string body, string text)
        {
            return HttpUtility.HtmlDecode(Regex.Match(body, "href=\"([^\"]+)\"[^>]*>" + Regex.Escape(text) + "<").Groups[1].Value);
        }
        #endregion

        [Fact]
        public void Class_list_opens_the_control_panel_with_its_students_and_lessons()
        {
            NewClass(20261001, "控制面板班", 0);
            Enrol("面板学员", 20261001, out _);
            Lesson(20261001, "指法", "2026-03-02 08:00:00", "2026-03-02 09:30:00");
            SiteClient c = Admin();
            c.Get("Teacher/ClassList.aspx");
            // The list links each class by its name with a relative href, hence the Teacher/
            // prefix; the panel title combines the class name with 控制面板(老师).
            c.Get("Teacher/" + Href(c.Body, "控制面板班"));
            Assert.Contains("控制面板班-控制面板(老师)", c.Body);
            // The panel's tabs are links labelled 学员 and 课次; the students tab must list the
            // enrolment seeded above.
            c.Get("Teacher/" + Href(c.Body, "学员"));
            Assert.Contains("面板学员", c.Body);
            // Opens the panel again by URL so that the 课次 link is taken from the panel's markup
            // rather than from the students tab now held in c.Body.
            c.Get("Teacher/ClassControlPanel.aspx?ClassID=20261001");
            c.Get("Teacher/" + Href(c.Body, "课次"));
            Assert.Contains("指法", c.Body);
        }

        [Fact]
        public void Students_are_added_from_another_class()
        {
            NewClass(20261002, "来源班", 0);
            NewClass(20261003, "目标班", 0);
            long sc = Enrol("调入学员", 20261002, out long stu);
            SiteClient c = Admin();
            c.Get("Class/AddStuFromClass.aspx?ClassID=20261003");
            // First postback, raised by ddlClass, chooses class 20261002 as the source; the
            // response must then list its student for selection.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlClass" }, { "ddlCourseType", "0" }, { "ddlState", "0" }, { "ddlClass", "20261002" } });
            Assert.Contains("调入学员", c.Body);
            // The list box value is the student ID, not the enrolment ID, and the post also
            // carries the add button so the page runs the copy.
            c.Post(new Dictionary<string, string> { { "ddlCourseType", "0" }, { "ddlState", "0" }, { "ddlClass", "20261002" }, { "lbxFromStudents", stu.ToString() }, { "btnAddStudent", "添加 >>" } });
            // Exactly one enrolment of the student in the target class shows the add ran once; the
            // source enrolment is not checked.
            Assert.Equal(1L, site.Sql("select count(*) from StuClass where ClassID = 20261003 and StudentID = " + stu));
        }

        [Fact]
        public void Collective_change_moves_a_student_with_the_lessons_left()
        {
            NewClass(20261004, "转出班", 0);
            NewClass(20261005, "转入班", 0);
            long sc = Enrol("转班学员", 20261004, out long stu);
            // 报班的单据与钱包付款（收费登记不在本区）：10 课时 1000 元，从钱包付清
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, PostSchoolID, PostSchoolName, UserID, TrueName) values (" + (3000000 + stu) + ", " + stu + ", '转班学员', '2026-03-01', 1000, 1000, 1000, 1, '总校', 1, '系统管理员')");
            // The item links back to the enrolment through ServiceID, 10 lessons at 100 = 1000,
            // and the next statement makes it the enrolment's LastBillItemID. Bill IDs are 3000000
            // plus the student ID so they stay distinct in the shared database.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitID, UnitName, ServiceID, ServiceState) values (" + (3000000 + stu) + ", 1, '钢琴', 1, 100, 10, 1, '课时', " + sc + ", 1)");
            site.Sql("update StuClass set LastBillItemID = (select max(BillItemID) from BillItem) where StuClassID = " + sc);
            // Two payments balance out: a cash top-up of +1000 (type 1) and a wallet charge of
            // -1000 (type 5) tied to the bill. The wallet nets to 0, and ConsumedMoney below
            // records the 1000 spent.
            site.Sql("insert into Payment (StudentID, PaymentTypeID, PayMethodID, PayMoney, DateAndTime, PostSchoolID, UserID) values (" + stu + ", 1, 1, 1000, '2026-03-01', 1, 1)");
            site.Sql("insert into Payment (StudentID, PaymentTypeID, PayMethodID, PayMoney, DateAndTime, BillID, PostSchoolID, UserID) values (" + stu + ", 5, 2, -1000, '2026-03-01', " + (3000000 + stu) + ", 1, 1)");
            site.Sql("update Student set ConsumedMoney = 1000 where StudentID = " + stu);

            SiteClient c = Admin();
            c.Get("Class/CollChangeClass.aspx?ClassID=20261004");
            // The ddlClass postback picks the target class before the move is submitted.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlClass" }, { "ddlCourseType", "0" }, { "ddlState", "0" }, { "ddlClass", "20261005" } });
            // Here the list box value is the enrolment ID sc, unlike the add-from-class page,
            // which posts student IDs.
            c.Post(new Dictionary<string, string> { { "ddlCourseType", "0" }, { "ddlState", "0" }, { "ddlClass", "20261005" }, { "lbxSelected", sc.ToString() }, { "btnAddStudent", "转班 >>" } });

            Assert.Contains("转班学员转班结果：成功。", c.Body);
            // All 10 lessons move: the new enrolment holds 10 and the old one drops to 0.
            // Convert.ToString keeps the check independent of the numeric type the query returns.
            Assert.Equal("10", Convert.ToString(site.Sql("select Lessons from StuClass where ClassID = 20261005 and StudentID = " + stu)));
            Assert.Equal("0", Convert.ToString(site.Sql("select Lessons from StuClass where StuClassID = " + sc)));
            // One Change row on the old enrolment records the move.
            Assert.Equal(1L, site.Sql("select count(*) from Change where StuClassID = " + sc));
        }

        [Fact]
        public void One_to_one_lesson_time_is_set_from_the_weekly_appointments()
        {
            NewClass(20261006, "一对一班", 1);
            long sc = Enrol("约课学员", 20261006, out long stu);
            long lt = Lesson(20261006, "约课", "2026-03-10 10:00:00", "2026-03-10 11:30:00");
            SiteClient c = Admin();
            // The appointments page for 2026-03-10 links each one-to-one lesson to
            // SetStuTime.aspx. The pattern takes the URL up to the next quote, and it is
            // HTML-decoded before being requested.
            c.Get("Class/StuTime.aspx?DateAndTime=2026-03-10");
            string url = Regex.Match(c.Body, "SetStuTime\\.aspx\\?ClassID=20261006[^'\"]*").Value;
            // An empty match means the lesson does not appear on that week.
            Assert.NotEqual("", url);
            c.Get("Class/" + HttpUtility.HtmlDecode(url));
            // The edit page shows the enrolled student as name(student ID).
            Assert.Contains("约课学员(" + stu + ")", c.Body);
            // Only the times and subject change, to 14:00-15:30 and 改约; the date stays 2026-03-10
            // from the lesson being edited.
            c.Post(new Dictionary<string, string> { { "tbxSubject", "改约" }, { "tbxStartTime", "14:00" }, { "tbxEndTime", "15:30" }, { "tbxLessons", "2" }, { "rblLessonType", "1" }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", ClassroomID().ToString() }, { "tbxRemark", "" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            // Start and subject are joined with | so one scalar checks both.
            Assert.Equal("2026-03-10 14:00:00|改约", site.Sql("select StartDate || '|' || Subject from LessonTime where LessonTimeID = " + lt));
        }

        [Fact]
        public void A_students_lesson_booking_agreed_on_the_appointments_page_is_pending_no_more()
        {
            NewClass(20261015, "约课审批班", 1);
            Enrol("预约学员", 20261015, out long stu);
            // The lesson is dated three days after today, and the same date string is reused for
            // the page's DateAndTime so the lesson falls on the week shown.
            long lt = Lesson(20261015, "学员约课", DateTime.Today.AddDays(3).ToString("yyyy-MM-dd") + " 10:00:00", DateTime.Today.AddDays(3).ToString("yyyy-MM-dd") + " 11:30:00");
            // CreateType 2 with a StudentID marks a lesson the student booked; the link built for
            // it then carries CreateType=2.
            site.Sql("update LessonTime set CreateType = 2, StudentID = " + stu + " where LessonTimeID = " + lt);
            SiteClient c = Admin();
            c.Get("Class/StuTime.aspx?DateAndTime=" + DateTime.Today.AddDays(3).ToString("yyyy-MM-dd"));
            string url = Regex.Match(c.Body, "SetStuTime\\.aspx\\?ClassID=20261015[^'\"]*").Value;
            Assert.Contains("CreateType=2", url);
            c.Get("Class/" + HttpUtility.HtmlDecode(url));
            // The post repeats the lesson's own values and presses 同 意 (btnYes), so nothing but
            // the approval changes.
            c.Post(new Dictionary<string, string> { { "tbxSubject", "学员约课" }, { "tbxStartTime", "10:00" }, { "tbxEndTime", "11:30" }, { "tbxLessons", "2" }, { "rblLessonType", "1" }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", ClassroomID().ToString() }, { "tbxRemark", "" }, { "ddlUser", "1" }, { "tbxContent", "" }, { "btnYes", "同 意" } });
            // Approval sets CreateType to 0, and the reloaded week links the lesson with
            // CreateType=0.
            Assert.Equal(0, Convert.ToInt32(site.Sql("select CreateType from LessonTime where LessonTimeID = " + lt)));
            c.Get("Class/StuTime.aspx?DateAndTime=" + DateTime.Today.AddDays(3).ToString("yyyy-MM-dd"));
            Assert.Contains("CreateType=0", Regex.Match(c.Body, "SetStuTime\\.aspx\\?ClassID=20261015[^'\"]*").Value);
        }

        [Fact]
        public void Teacher_agrees_to_a_students_booking_from_the_teachers_appointments_week()
        {
            // 老师工作台的一对一约课（Teacher/StuTime）：学员约的课链到约课页（教师模块），老师同意后不再待审
            site.Member("js165", 2, 0, 46);
            // The new user is the newest row, and the next update makes it the lesson's teacher so
            // the teacher's week lists it.
            long teacher = (long)site.Sql("select max(UserID) from Users");
            NewClass(21650001, "老师约课班", 1);
            Enrol("老师约课生", 21650001, out long stu);
            string day = DateTime.Today.AddDays(3).ToString("yyyy-MM-dd");
            long lt = Lesson(21650001, "学员约课", day + " 10:00:00", day + " 11:30:00");
            // Besides marking the booking pending with the student, this assigns the lesson to the
            // new teacher.
            site.Sql("update LessonTime set CreateType = 2, StudentID = " + stu + ", TeacherID = " + teacher + " where LessonTimeID = " + lt);
            SiteClient c = new SiteClient(site);
            c.Login("js165", "pw1");
            c.Get("Teacher/StuTime.aspx?DateAndTime=" + day);
            // The link on the teacher page may carry a path before SetStuTime.aspx, so the pattern
            // also takes any leading characters up to the quote.
            c.Get("Teacher/" + HttpUtility.HtmlDecode(Regex.Match(c.Body, "[^'\"]*SetStuTime\\.aspx\\?ClassID=21650001[^'\"]*").Value));
            // Unlike the office form, no ddlTeacher is posted: the teacher approves their own
            // lesson.
            c.Post(new Dictionary<string, string> { { "tbxSubject", "学员约课" }, { "tbxStartTime", "10:00" }, { "tbxEndTime", "11:30" }, { "tbxLessons", "2" }, { "rblLessonType", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", ClassroomID().ToString() }, { "tbxRemark", "" }, { "ddlUser", "1" }, { "tbxContent", "" }, { "btnYes", "同 意" } });
            Assert.Equal(0, Convert.ToInt32(site.Sql("select CreateType from LessonTime where LessonTimeID = " + lt)));
        }

        [Fact]
        public void Lesson_parameters_show_the_room_conflicts()
        {
            NewClass(20261007, "占用班", 0);
            NewClass(20261008, "新排班", 0);
            // Occupies the shared room on Monday 2026-04-06, 08:00-09:30.
            Lesson(20261007, "已排", "2026-04-06 08:00:00", "2026-04-06 09:30:00");
            SiteClient c = Admin();
            c.Get("Class/LessonTime.aspx?ClassID=20261008");
            // The postback with argument sxsd sets weekday 1, 4 lessons and start date 2026-04-05,
            // a Sunday, so the first Monday it yields is 2026-04-06, the occupied day.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "sxsd" }, { "ddlWeek", "1" }, { "ddlLessons", "4" }, { "tbxStartDate", "2026-04-05" } });
            // Adds a parameter for Monday, period 1, teacher 1 and the same room; the response
            // then carries the conflict-check link read below.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "" }, { "ddlWeek", "1" }, { "ddlTimes", "1" }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", ClassroomID().ToString() }, { "tbxSubject", "" }, { "ddlLessons", "4" }, { "tbxStartDate", "2026-04-05" }, { "tbxEndDate", "" }, { "btnAddTime", "添加参数" } });
            // 排课页的冲突检查链接（data-url）写作小写的 ../class/timeconflict.aspx；站点按文件名的大小写找页面
            string url = HttpUtility.HtmlDecode(Regex.Match(c.Body, "data-url=\"\\.\\./class/timeconflict\\.aspx(\\?[^\"]+)\"").Groups[1].Value);
            c.Get("Class/TimeConflict.aspx" + url);
            // The clash is printed in red with the occupied slot's date and times. The other
            // class's name and the marker for this arrangement show both sides of the conflict.
            Assert.Matches("color:red[^>]*>2026-04-06 08:00-09:30</span>", c.Body);
            Assert.Contains("占用班", c.Body);
            Assert.Contains("（本次排课）", c.Body);
        }

        [Fact]
        public void Room_teacher_and_month_timetables_show_an_arranged_lesson()
        {
            NewClass(20261009, "课表班", 0);
            SiteClient c = Admin();
            c.Get("Class/PostLessonTime.aspx?ClassID=20261009");
            // No period is chosen (请选择), so the typed times 16:00-17:30 on 2026-05-13 give the
            // lesson; it counts 2 lessons in the shared room.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "" }, { "tbxSubject", "乐理" }, { "tbxStartDate", "2026-05-13" }, { "ddlPeriodTime", "请选择" }, { "tbxStartTime", "16:00" }, { "tbxEndTime", "17:30" }, { "tbxLessons", "2" }, { "rblLessonType", "1" }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", ClassroomID().ToString() }, { "tbxRemark", "" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            Assert.Equal(1L, site.Sql("select count(*) from LessonTime where ClassID = 20261009"));

            // The room, teacher and month timetables are all opened for school 1 on the lesson's
            // date, and each must name the class.
            c.Get("Class/LessonRoomTable.aspx?SchoolID=1&DateAndTime=2026-05-13");
            Assert.Contains("课表班", c.Body);
            c.Get("Class/LessonTeacherTable.aspx?SchoolID=1&DateAndTime=2026-05-13");
            Assert.Contains("课表班", c.Body);
            c.Get("Class/LessonTable_Month.aspx?SchoolID=1&DateAndTime=2026-05-13&SortType=2");
            Assert.Contains("课表班", c.Body);
            // The teacher's month view labels each entry with 班名:.
            c.Get("Class/TeacherTimeMonth.aspx?SchoolID=1&TeacherID=1&DateAndTime=2026-05-13");
            Assert.Contains("班名:课表班", c.Body);
        }

        [Fact]
        public void Teacher_records_a_lesson_of_the_class()
        {
            NewClass(20261010, "老师班", 0);
            SiteClient c = Admin();
            c.Get("Teacher/LessonDegree.aspx?ClassID=20261010");
            // The 补充排课 button opens the add form; the next post fills and saves it.
            c.Post(new Dictionary<string, string> { { "btnAddOneLessonDegree", "补充排课" } });
            c.Post(new Dictionary<string, string> { { "tbxSubject", "音阶" }, { "tbxStartDate", "2026-06-08" }, { "ddlPeriodTime", "请选择" }, { "tbxStartTime", "08:00" }, { "tbxEndTime", "09:30" }, { "ddlLessons", "2" }, { "rblLessonType", "1" }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", ClassroomID().ToString() }, { "tbxRemark", "" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });

            // The lesson is saved at 2026-06-08 08:00 with 2 lessons taken from ddlLessons.
            Assert.Equal("2026-06-08 08:00:00|2", site.Sql("select StartDate || '|' || Lessons from LessonTime where ClassID = 20261010 and Subject = '音阶'"));
            // Saving also raises the class's ArrangeLessons from its start to 2, the lessons just
            // arranged.
            Assert.Equal("2", Convert.ToString(site.Sql("select ArrangeLessons from Class where ClassID = 20261010")));
            // The returned list shows the lesson as date plus from-to times.
            Assert.Contains("2026-06-08 08:00-09:30", c.Body);
        }

        [Fact]
        public void Teacher_calls_the_roll_of_the_chosen_student_on_the_workbench()
        {
            NewClass(20261014, "老师点名班", 0);
            // 名单的值是选班号：先多建一名学员，让学号与选班号错开
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName) values ('未报班学员', 1, '总校')");
            // Because the extra student was inserted first, the student ID and enrolment ID
            // differ, and a post using the wrong one would not match.
            long sc = Enrol("老师点名生", 20261014, out long stu);
            // 钱包有钱，考勤时扣得到课时费
            site.Sql("update Student set AvailableMoney = 1000 where StudentID = " + stu);
            // The payment row gives the 1000 balance a matching top-up record.
            site.Sql("insert into Payment (StudentID, PaymentTypeID, PayMethodID, PayMoney, DateAndTime, PostSchoolID, UserID) values (" + stu + ", 1, 1, 1000, '2026-03-01', 1, 1)");
            // The lesson is dated today; the same date string builds both start and end.
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            long lesson = Lesson(20261014, "识谱", today + " 08:00:00", today + " 09:30:00");
            SiteClient c = Admin();
            c.Get("Teacher/Attend.aspx?ClassID=20261014&LessonDegreeID=" + lesson);
            Assert.Contains("老师点名生", c.Body);
            // lbxStudents carries the enrolment ID sc; state 1 is the one the assertions look for.
            c.Post(new Dictionary<string, string> { { "lbxStudents", sc.ToString() }, { "rblAtStateID", "1" }, { "tbxRemark", "" }, { "btnExe", "点 名" } });

            Assert.Equal(1L, site.Sql("select count(*) from Attend where AtStateID = 1 and StuClassID = " + sc + " and LessonTimeID = " + lesson));
            // 同手机老师点名（Mobile/Teacher/Attend）与教务点名：点名不是刷卡签到，不记签到时间
            Assert.Equal(1L, site.Sql("select count(*) from Attend where SignOn is null and StuClassID = " + sc));
            // 改成 1 课时：同手机老师点名与教务点名的老师端，钱包扣费按课时 × 选班单价重算
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$lbnEdit" }, { "__EVENTARGUMENT", "" } });
            // GridView1$ctl02 is the grid's first data row (ctl01 being the header). The update
            // keeps state 1 and sets 1 lesson.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$lbnUpdate" }, { "__EVENTARGUMENT", "" }, { "GridView1$ctl02$ddlAtStateID", "1" }, { "GridView1$ctl02$ddlLessons", "1" }, { "GridView1$ctl02$tbxRemark", "" } });
            // 1 lesson × the enrolment's UnitPrice 100 = 100 recorded as the attendance price;
            // casts drop decimals so the text reads 1|100.
            Assert.Equal("1|100", Convert.ToString(site.Sql("select cast(Lessons as int) || '|' || cast(Price as int) from Attend where StuClassID = " + sc)));
            // The wallet payment linked from the attendance holds the recomputed charge, -100 for
            // 1 lesson.
            Assert.Equal(-100m, Convert.ToDecimal(site.Sql("select PayMoney from Payment where PaymentID = (select PaymentID from Attend where StuClassID = " + sc + ")")));
        }

        [Fact]
        public void Teacher_roll_call_leaves_out_an_enrolment_expired_before_the_lesson()
        {
            NewClass(22580001, "过期点名班", 0);
            // The first student stays valid; the out variable is then overwritten by the second
            // call.
            Enrol("有效学员", 22580001, out long stu);
            long sc = Enrol("过期学员", 22580001, out stu);
            // The second enrolment expires at the end of 2026-03-31, before the lesson on
            // 2026-04-06.
            site.Sql("update StuClass set ExpiryDate = '2026-03-31 23:59:59' where StuClassID = " + sc);
            long lesson = Lesson(22580001, "练耳", "2026-04-06 08:00:00", "2026-04-06 09:30:00");
            SiteClient c = Admin();
            // 教务点名页（StudentManager.GetStudent）与老师点名页列同样的学员
            c.Get("Class/Attend.aspx?ClassID=22580001&LessonTimeID=" + lesson);
            Assert.Contains("有效学员", c.Body);
            Assert.DoesNotContain("过期学员", c.Body);
            // The teacher page names the lesson parameter LessonDegreeID, but it takes the same
            // LessonTime ID.
            c.Get("Teacher/Attend.aspx?ClassID=22580001&LessonDegreeID=" + lesson);
            Assert.Contains("有效学员", c.Body);
            Assert.DoesNotContain("过期学员", c.Body);
        }

        [Fact]
        public void Teacher_takes_a_students_leave()
        {
            NewClass(20261011, "请假班", 0);
            long sc = Enrol("请假学员", 20261011, out long stu);
            SiteClient c = Admin();
            c.Get("Teacher/Leave.aspx");
            // The 请假登记 link is followed with ?StudentID= appended, which assumes its href carries
            // no query of its own.
            c.Get("Teacher/" + Href(c.Body, "请假登记") + "?StudentID=" + stu);
            // The form arrives with the student's name filled in.
            Assert.Contains("value=\"请假学员\"", c.Body);
            // Kept in a variable so the same fields can be posted again with only the reason
            // changed.
            Dictionary<string, string> form = new Dictionary<string, string> { { "tbxStudentID", stu.ToString() }, { "tbxStudentName", "请假学员" }, { "tbxDateAndTime", "2026-03-06 09:00:00" }, { "tbxStartDate", "2026-03-09" }, { "tbxEndDate", "2026-03-10" }, { "tbxRemark", "发烧" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" } };
            c.Post(form);

            // The typed end date 2026-03-10 is stored as the last second of that day.
            Assert.Equal(new DateTime(2026, 3, 10, 23, 59, 59), Convert.ToDateTime(site.Sql("select EndDate from Leave where StudentID = " + stu + " and Remark = '发烧'")));
            Assert.Contains("发烧", c.Body);
            // 空原因不保存
            c.Get("Teacher/PostLeave.aspx?StudentID=" + stu);
            // A second post with an empty reason; the count staying at 1 shows it saved nothing.
            form["tbxRemark"] = "";
            c.Post(form);
            Assert.Equal(1L, site.Sql("select count(*) from Leave where StudentID = " + stu));
        }

        [Fact]
        public void Finance_student_panel_lists_the_bills_and_wallet_payments()
        {
            long stu = NewStudent("账单学员");
            // Bill 4000000 plus the student ID totals 120, matching the single item below at 60 ×
            // 2.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, PostSchoolID, PostSchoolName, UserID, TrueName) values (" + (4000000 + stu) + ", " + stu + ", '账单学员', '2026-03-01', 120, 120, 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitName) values (" + (4000000 + stu) + ", 1, '乐谱夹', 8, 60, 2, '个')");
            SiteClient c = Admin();
            // The name is URL-encoded because it goes into the query string.
            c.Get("Finance/StudentList.aspx?StudentName=" + HttpUtility.UrlEncode("账单学员"));
            c.Get("Finance/" + Href(c.Body, "账单学员"));
            c.Get("Finance/" + Href(c.Body, "账单"));
            Assert.Contains((4000000 + stu).ToString(), c.Body);
            // 展开账单明细
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "GridView1$ctl02$ibnSelect.x", "1" }, { "GridView1$ctl02$ibnSelect.y", "1" } });
            Assert.Contains("乐谱夹", c.Body);

            c.Get("Finance/StuControlPanel.aspx?StudentID=" + stu);
            c.Get("Finance/" + Href(c.Body, "钱包"));
            // The pay method is posted by its text 现金, and 300 goes in as a top-up with the remark
            // checked below.
            c.Post(new Dictionary<string, string> { { "ddlPaymentType", "1" }, { "ddlPayMethod", "现金" }, { "tbxPayMoney", "300" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "tbxRemark", "学费预存" }, { "btnPost", "保 存" } });
            c.Get("Finance/StuPayment.aspx?StudentID=" + stu);
            Assert.Contains("学费预存", c.Body);
            // The top-up lands in AvailableMoney as 300.
            Assert.Equal(300m, Convert.ToDecimal(site.Sql("select AvailableMoney from Student where StudentID = " + stu)));
        }

        [Fact]
        public void Finance_bill_and_wallet_lists_offer_the_receipt_print_of_each_entry()
        {
            long stu = NewStudent("收据学员");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, PostSchoolID, PostSchoolName, UserID, TrueName) values (21310001, " + stu + ", '收据学员', '2026-03-01', 120, 120, 1, '总校', 1, '系统管理员')");
            // A top-up of 300 whose PaymentID is read back for the link check below.
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PayMoney, DateAndTime, PostSchoolID, PostSchoolName, UserID, LockState, InsertTime) values (" + stu + ", '收据学员', 1, 300, '2026-03-01 10:00:00', 1, '总校', 1, 1, '2026-03-01 10:00:00')");
            long pid = (long)site.Sql("select max(PaymentID) from Payment");
            SiteClient c = Admin();
            // 页面注册了打印确认（消费单、充值单的默认报表），每行的“打印”以单号调用它
            Assert.Contains("__mt_PrintConfirm(21310001);", c.Get("Finance/StuBill.aspx?StudentID=" + stu));
            // The wallet list calls the same confirm with the payment's ID instead of a bill
            // number.
            Assert.Contains("__mt_PrintConfirm(" + pid + ");", c.Get("Finance/StuPayment.aspx?StudentID=" + stu));
        }

        [Fact]
        public void Finance_clerk_opens_a_new_bill_from_the_students_bill_list()
        {
            long stu = NewStudent("财务开单学员");
            // 财务员：权限组只有财务（4），权限只有学员消费管理（94）
            site.Member("cw109", 4, 0, 94);
            SiteClient c = new SiteClient(site);
            c.Login("cw109", "pw1");
            // 财务打开的学员消费单页（module=2）上的“缴费报班”转到财务的开单页，而不是客服的
            c.Get("Register/StuBill.aspx?StudentID=" + stu + "&module=2");
            // Here the href sits in single quotes, so Href (which expects double quotes) cannot be
            // used.
            c.Get("Register/" + HttpUtility.HtmlDecode(Regex.Match(c.Body, "href='([^']+)'>缴费报班<").Groups[1].Value));
            // The title ending -财务 shows the finance version of the add-bill page opened.
            Assert.Contains("增加消费单-财务", c.Body);
        }

        [Fact]
        public void Finance_bill_short_of_the_wallet_offers_the_finance_wallet_top_up()
        {
            // 财务开单（Register/PostSellBill?module=2）钱包不足应付时的“充值”打开财务的钱包页（module=2），不被前台的权限拒绝
            long stu = NewStudent("财务充值生");
            // The wallet holds 5, less than the 1 × 100 item added below, so the page offers a
            // top-up.
            site.Sql("update Student set AvailableMoney = 5 where StudentID = " + stu);
            // This clerk has rights 93 and 94.
            site.Member("cw195d", 4, 0, 93, 94);
            SiteClient c = new SiteClient(site);
            c.Login("cw195d", "pw1");
            c.Get("Register/PostSellBill.aspx?module=2&StudentID=" + stu);
            // One dictionary is reused and changed between posts, so each postback carries the
            // choices made before it.
            Dictionary<string, string> f = new Dictionary<string, string> { { "ddlPostSchool", "1" }, { "ddlProductType", "1$0" }, { "__EVENTTARGET", "ddlProductType" } };
            c.Post(f);
            f["ddlProduct"] = "1";
            f["__EVENTTARGET"] = "ddlProduct";
            // Choosing product 1 with its own postback loads the item's fields.
            c.Post(f);
            f["__EVENTTARGET"] = "";
            // A copy of f plus amount 1 at 100 presses the add button, leaving f itself unchanged.
            c.Post(new Dictionary<string, string>(f) { { "tbxAmount", "1" }, { "tbxUnitPrice", "100" }, { "btnAddItem", "增 加" } });
            // The top-up link is in a data-url attribute that names StuPayment; the response must
            // be the finance wallet page.
            c.Get("Register/" + HttpUtility.HtmlDecode(Regex.Match(c.Body, "data-url=\"([^\"]*StuPayment[^\"]*)\"").Groups[1].Value));
            Assert.Contains("钱包管理-财务", c.Body);
        }

        [Fact]
        public void Finance_clerk_pays_a_bill_and_goes_on_to_its_payments()
        {
            long stu = NewStudent("财务收款学员");
            // An unpaid bill of 300.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, PostSchoolID, PostSchoolName, UserID, TrueName, InsertTime) values (21090001, " + stu + ", '财务收款学员', '2026-03-01', 300, 300, 1, '总校', 1, '系统管理员', '2026-03-01')");
            // 财务员：权限组只有财务（4），权限只有学员充值管理（93）
            site.Member("cw109b", 4, 0, 93);
            SiteClient c = new SiteClient(site);
            c.Login("cw109b", "pw1");
            // The query carries module 2, the bill and the return address /Finance/Unpaid.aspx,
            // URL-encoded.
            c.Get("Register/gopayment.aspx?module=2&studentid=" + stu + "&billid=21090001&geturl=%2fFinance%2fUnpaid.aspx");
            // Pays the full 300 with pay method 1.
            c.Post(new Dictionary<string, string> { { "ddlPayMethod", "1" }, { "tbxPayMoney", "300" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "确 定" } });
            // 询问打印后转去的仍是财务的这张账单的支付记录
            c.Get("Register/" + Regex.Match(c.Body, "window.location.href='([^']+)'").Groups[1].Value.Replace("\\u0026", "&"));
            // The payments page shows the same bill ID.
            Assert.Contains("<span id=\"labBillID\">21090001</span>", c.Body);
        }

        [Fact]
        public void Finance_out_bill_returns_a_discounted_item_at_its_amount_after_the_discount()
        {
            long stu = NewStudent("财务退货学员");
            // The sale bill totals 30 with a -6 discount, leaving 24 to pay.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Discount, Payables, PostSchoolID, PostSchoolName, UserID, TrueName, BillTypeID) values (21410001, " + stu + ", '财务退货学员', '2026-03-01', 30, -6, 24, 1, '总校', 1, '系统管理员', 1)");
            site.Sql("insert into OtherFee (OtherFeeName, QType, UnitName, Price, Orders) values ('退货校车', 1, '次', 10, 9)");
            // Inserted with select so ProductID is the fee just created: 3 × 10 = 30 less the -6
            // discount.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, Discount, UnitID, UnitName) select 21410001, OtherFeeID, '退货校车', 2, 10, 3, -6, 1, '次' from OtherFee where OtherFeeName = '退货校车'");
            // The 24 was paid in cash and taken back out of the wallet, a +24 and -24 pair on the
            // same bill.
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMethodName, PayMoney, DateAndTime, BillID) values (" + stu + ", '财务退货学员', 1, '交费', 1, '现金', 24, '2026-03-01', 21410001), (" + stu + ", '财务退货学员', 5, '业务扣费', 2, '钱包', -24, '2026-03-01', 21410001)");
            SiteClient c = Admin();
            // 明细的优惠列为 Discount（页面曾按旧名 Favorable 读取而报错）
            c.Get("Finance/PostOutBill.aspx?StudentID=" + stu + "&BillItemID=" + site.Sql("select BillItemID from BillItem where BillID = 21410001"));
            // Saves the refund with its defaults: the whole item.
            c.Post(new Dictionary<string, string> { { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            // The refund bill (BillTypeID 0) repeats the item's figures: 30 gross, -6 discount, 24
            // net.
            Assert.Equal("30|-6|24", site.Sql("select Pay || '|' || Discount || '|' || Payables from Bill where BillTypeID = 0 and StudentID = " + stu));
        }

        [Fact]
        public void Finance_clerk_refunds_a_ticked_item_on_the_finance_out_bill()
        {
            // 财务员（只有财务权限）在消费明细（Finance/StuProduct）勾选一项“退 费”，到财务的退费单（Finance/PostOutBill），不被前台的页面拒绝
            long stu = NewStudent("财务勾选退费生");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, PostSchoolID, PostSchoolName, UserID, TrueName, BillTypeID) values (21950002, " + stu + ", '财务勾选退费生', '2026-03-01', 20, 20, 1, '总校', 1, '系统管理员', 1)");
            // ServiceState 0 leaves the item unprocessed, 2 × 10.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, Discount, UnitID, UnitName, ServiceState) values (21950002, 1, '勾选校车', 2, 10, 2, 0, 1, '次', 0)");
            string item = site.Sql("select BillItemID from BillItem where BillID = 21950002").ToString();
            site.Member("cw195b", 4, 0, 94);
            SiteClient c = new SiteClient(site);
            c.Login("cw195b", "pw1");
            c.Get("Finance/StuProduct.aspx?StudentID=" + stu);
            // The item's checkbox is found by its value, the BillItemID, and its generated name is
            // read from the markup. It is posted checked together with the refund button.
            c.Post(new Dictionary<string, string> { { Regex.Match(c.Body, "name=\"([^\"]+)\"[^>]*value=\"" + item + "\"").Groups[1].Value, item }, { "btnBack", "退 费" } });
            // c.Url holds the address the client ended on, so this checks where the button led.
            Assert.Contains("Finance/PostOutBill.aspx", c.Url);
            Assert.Contains("勾选校车", c.Body);
        }

        [Fact]
        public void Finance_clerk_edits_a_refund_from_the_students_bill_list()
        {
            // 财务员（只有财务权限）退货后，在学员消费单（Register/StuBill?module=2）打开退货单的“编辑”（PostOutBill，module=2）并保存，不被前台的权限拒绝
            long stu = NewStudent("财务改退单生");
            // A paid sale bill of 10 for the refund below.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, PostSchoolID, PostSchoolName, UserID, TrueName, BillTypeID, PayMethodID, PaymentState, InsertTime) values (21950003, " + stu + ", '财务改退单生', '2026-03-01', 10, 10, 1, '总校', 1, '系统管理员', 1, 1, 1, '2026-03-01')");
            site.Sql("insert into OtherFee (OtherFeeName, QType, UnitName, Price, Orders) values ('退单校车', 1, '次', 10, 9)");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, Discount, UnitID, UnitName) select 21950003, OtherFeeID, '退单校车', 2, 10, 1, 0, 1, '次' from OtherFee where OtherFeeName = '退单校车'");
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMethodName, PayMoney, DateAndTime, BillID) values (" + stu + ", '财务改退单生', 1, '交费', 1, '现金', 10, '2026-03-01', 21950003), (" + stu + ", '财务改退单生', 5, '业务扣费', 2, '钱包', -10, '2026-03-01', 21950003)");
            site.Member("cw195c", 4, 0, 94);
            SiteClient c = new SiteClient(site);
            c.Login("cw195c", "pw1");
            // Saving this refund creates the bill of type 0 edited next.
            c.Get("Finance/PostOutBill.aspx?StudentID=" + stu + "&BillItemID=" + site.Sql("select BillItemID from BillItem where BillID = 21950003"));
            c.Post(new Dictionary<string, string> { { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            c.Get("Register/StuBill.aspx?module=2&StudentID=" + stu);
            // The edit link sits inside an attribute with its quotes escaped as &quot;, so the
            // pattern matches that form and stops at the first closing one.
            c.Get("Register/" + HttpUtility.HtmlDecode(Regex.Match(c.Body, "href=&quot;(PostOutBill\\.aspx.*?)&quot;").Groups[1].Value));
            c.Post(new Dictionary<string, string> { { "tbxRemark", "财务改" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "更新" } });
            // The remark lands on the refund bill, the student's only bill of type 0.
            Assert.Equal("财务改", site.Sql("select Remark from Bill where BillTypeID = 0 and StudentID = " + stu));
        }

        [Fact]
        public void Unpaid_bill_opened_in_the_list_shows_its_items_under_its_row()
        {
            long stu = NewStudent("暂不付学员");
            // Nothing paid (Payed 0) with pay method 5, so the bill is listed on the unpaid page.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, PayMethodID, PostSchoolID, PostSchoolName, UserID, TrueName, InsertTime) values (21270001, " + stu + ", '暂不付学员', '2026-03-01', 0, 300, 0, 5, 1, '总校', 1, '系统管理员', '2026-03-01')");
            SiteClient c = Admin();
            c.Get("Finance/Unpaid.aspx?BillID=21270001");
            // The .x/.y pair on row ctl02 selects the first bill's row.
            c.Post(new Dictionary<string, string> { { "GridView1$ctl02$ibnSelect.x", "5" }, { "GridView1$ctl02$ibnSelect.y", "5" } });
            // 明细由启动脚本移到所选行（第 1 行，9 列）之下
            Assert.Contains("CreateSubMenu(1,9)", c.Body);
        }

        [Fact]
        public void Unpaid_bill_opens_its_items_after_the_bill_above_the_open_one_was_deleted()
        {
            long stu = NewStudent("暂不付两单");
            // The newer bill (2026-03-02) takes row 0 of the list, as the delete below shows, and
            // the older one row 1.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, PayMethodID, PostSchoolID, PostSchoolName, UserID, TrueName, InsertTime) values (2330001, " + stu + ", '暂不付两单', '2026-03-02', 0, 100, 0, 5, 1, '总校', 1, '系统管理员', '2026-03-02')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, PayMethodID, PostSchoolID, PostSchoolName, UserID, TrueName, InsertTime) values (2330002, " + stu + ", '暂不付两单', '2026-03-01', 0, 200, 0, 5, 1, '总校', 1, '系统管理员', '2026-03-01')");
            SiteClient c = Admin();
            c.Get("Finance/Unpaid.aspx?key=" + HttpUtility.UrlEncode("暂不付两单"));
            // 打开第 2 行，删去第 1 行，再打开剩下的一行
            c.Post(new Dictionary<string, string> { { "tbxStudentID", "暂不付两单" }, { "GridView1$ctl03$ibnSelect.x", "5" }, { "GridView1$ctl03$ibnSelect.y", "5" } });
            // The GridView command Delete$0 removes row index 0, the newer bill 2330001.
            c.Post(new Dictionary<string, string> { { "tbxStudentID", "暂不付两单" }, { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Delete$0" } });
            Assert.Equal(0L, site.Sql("select count(*) from Bill where BillID = 2330001"));
            // The remaining bill has moved up to ctl02. Its items must still open under row 1, not
            // under the row the earlier selection pointed to.
            c.Post(new Dictionary<string, string> { { "tbxStudentID", "暂不付两单" }, { "GridView1$ctl02$ibnSelect.x", "5" }, { "GridView1$ctl02$ibnSelect.y", "5" } });
            Assert.Contains("CreateSubMenu(1,9)", c.Body);
        }

        [Fact]
        public void Fee_item_of_a_bill_is_kept_with_its_period()
        {
            // 前台收费卖出的杂费为其它收费（OtherFee）
            if ((long)site.Sql("select count(*) from OtherFee where OtherFeeName = '教材费'") == 0) site.Sql("insert into OtherFee (OtherFeeName, QType, UnitName, Price, Orders) values ('教材费', 2, '月', 100, 1)");
            long feeItem = (long)site.Sql("select OtherFeeID from OtherFee where OtherFeeName = '教材费'");
            long stu = NewStudent("收费项学员");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, PostSchoolID, PostSchoolName, UserID, TrueName) values (" + (5000000 + stu) + ", " + stu + ", '收费项学员', '2026-03-01', 100, 100, 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitName) values (" + (5000000 + stu) + ", " + feeItem + ", '教材费', 2, 100, 1, '月')");
            SiteClient c = Admin();
            c.Get("Finance/StuProduct.aspx?StudentID=" + stu);
            // The item starts as 未处理, and its link opens the page that makes it a fee item.
            c.Get("Finance/" + Href(c.Body, "未处理"));
            Assert.Contains("教材费", c.Body);
            // Records one month, 2026-03-01 to 2026-04-01, with next price 100 and the remark 三月.
            c.Post(new Dictionary<string, string> { { "rblType", "0" }, { "tbxStartDate", "2026-03-01" }, { "tbxEndDate", "2026-04-01" }, { "tbxAmount", "1" }, { "tbxNextPrice", "100" }, { "tbxDateAndTime", "2026-03-01 10:00:00" }, { "tbxRemark", "三月" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" } });

            // The fee item keeps the end date typed in.
            Assert.Equal(new DateTime(2026, 4, 1), Convert.ToDateTime(site.Sql("select EndDate from StuFeeItem where StudentID = " + stu + " and FeeItemID = " + feeItem)));
            c.Get("Finance/StuFeeItem.aspx?StudentID=" + stu);
            Assert.Contains("三月", c.Body);
            Assert.Contains("<td>教材费</td>", c.Body);
            // 消费明细中该杂费随之为“已处理”，删去收费项目后回到“未处理”（同前台的学员服务 Register/PostStuService、StuService）
            Assert.Contains(">已处理<", c.Get("Finance/StuProduct.aspx?StudentID=" + stu));
            c.Get("Finance/StuFeeItem.aspx?StudentID=" + stu);
            // The first row's delete link removes the fee item again.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$lbnDelete" } });
            Assert.Contains(">未处理<", c.Get("Finance/StuProduct.aspx?StudentID=" + stu));
        }

        [Fact]
        public void Fee_item_edited_from_the_finance_list_keeps_its_bill_item()
        {
            // 财务员在收费项目列表（Finance/StuFeeItem）中“编辑”保存后，收费项仍属它的消费明细（BillItemID 不被清零）
            long stu = NewStudent("收费项编辑生");
            // The bill item is looked up by BillID 21950001 below; 4 rides at 10.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitName) values (21950001, 1, '校车费', 2, 10, 4, '次')");
            // Inserted with select so the fee item's BillItemID equals the new item's ID.
            site.Sql("insert into StuFeeItem (FeeItemID, BillItemID, StudentID, StudentName, StartDate, EndDate, Amount, DateAndTime, NextPrice, Remark, PostSchoolID, PostSchoolName, UserID, TrueName, InsertTime) select 1, BillItemID, " + stu + ", '收费项编辑生', '2026-03-01', '2026-04-01', 4, '2026-03-01', 10, '', 1, '总校', 1, '系统管理员', '2026-03-01' from BillItem where BillID = 21950001");
            // The clerk has group 4 but no extra right.
            site.Member("cw195", 4, 0);
            SiteClient c = new SiteClient(site);
            c.Login("cw195", "pw1");
            c.Get("Finance/StuFeeItem.aspx?StudentID=" + stu);
            // Follows the list's 编辑 link for the fee item.
            c.Get("Finance/" + Href(c.Body, "编辑"));
            c.Post(new Dictionary<string, string> { { "tbxStartDate", "2026-03-01" }, { "tbxEndDate", "2026-05-01" }, { "tbxAmount", "4" }, { "tbxNextPrice", "10" }, { "tbxRemark", "改期" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" } });

            // The comparison yields 1 when equal, so 1|改期 means the link was kept and the edit
            // saved.
            Assert.Equal("1|改期", site.Sql("select (BillItemID = (select BillItemID from BillItem where BillID = 21950001)) || '|' || Remark from StuFeeItem where StudentID = " + stu));
        }

        [Fact]
        public void Finance_class_choice_of_a_bill_item_opens_the_choice_with_the_items_course()
        {
            // 已选班的课单行“已选班”→ Finance/StuClass 的“选 班”带上该行的课程与明细到 Register/PostStuClass
            long stu = NewStudent("财务选班学员");
            long course = (long)site.Sql("select CourseID from Course where CourseName = '钢琴'");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, PostSchoolID, PostSchoolName, UserID, TrueName) values (21030001, " + stu + ", '财务选班学员', '2026-03-01', 1000, 1000, 1, '总校', 1, '系统管理员')");
            // ServiceState 1 gives the item the 已选班 link followed below.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName, ServiceState) values (21030001, " + course + ", '钢琴', 1, 1, 100, 10, 1, '课时', 1)");
            // The lesson package the choice page must show, 10 lessons at 100.
            site.Sql("insert into StuCourse (StudentID, Title, CourseType, CourseID, CourseName, TotalFee, Lessons, UnitPrice, UnitID, UnitName, UseScope, UseState, LockState, PostSchoolID, UserID) values (" + stu + ", '财务钢琴课时包', 1, " + course + ", '钢琴', 1000, 10, 100, 1, '课时', 1, 1, 1, 1, 1)");
            SiteClient c = Admin();
            c.Get("Finance/StuProduct.aspx?StudentID=" + stu);
            c.Get("Finance/" + Href(c.Body, "已选班"));
            // The button leads to Register/PostStuClass, as the URL check shows.
            c.Post(new Dictionary<string, string> { { "btnAddClass", "选 班" } });
            Assert.Contains("/Register/PostStuClass.aspx", c.Url);
            Assert.Contains("财务钢琴课时包", c.Body);
        }

        [Fact]
        public void Finance_class_choice_of_a_bill_item_paid_at_the_desk_lists_the_class_it_pays_for()
        {
            NewClass(21850001, "明细选班班", 0);
            long stu = NewStudent("明细选班学员");
            SiteClient c = Admin();
            c.Get("Register/AddStudent.aspx?StudentID=" + stu + "&ClassID=21850001");
            // The pay button answers with a page whose iframe holds the payment form.
            c.Post(new Dictionary<string, string> { { "btnPay", "缴费报班" } });
            // The iframe's src is relative to Register/ and HTML-decoded.
            c.Get("Register/" + HttpUtility.HtmlDecode(Regex.Match(c.Body, "iframe[^>]*src='([^']*)'").Groups[1].Value));
            // tbxBillID and tbxThenPaid are read from the page, so the post uses the bill number
            // and amount the form generated. DateTime.Now dates the bill in the present.
            c.Post(new Dictionary<string, string>
            {
                { "ddlPostSchool", "1" }, { "ddlProductType", "0$0" }, { "tbxAmount", "1" }, { "ddlDiscount", "10" }, { "ddlDiscountDecimal", "0" }, { "ddlPayMethod", "1" }, { "ddlUser", "1" },
                { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxBillID", Regex.Match(c.Body, "value=\"(\\d+)\" name=\"tbxBillID\"").Groups[1].Value },
                { "tbxThenPaid", Regex.Match(c.Body, "value=\"([^\"]*)\"[^>]*name=\"tbxThenPaid\"").Groups[1].Value }, { "btnPost", "确定支付" }
            });
            // 消费明细的“已选班”列出以该明细的课时包上课的选班（前台缴费报班不记 LastBillItemID）
            c.Get("Finance/StuProduct.aspx?StudentID=" + stu);
            c.Get("Finance/" + Href(c.Body, "已选班"));
            // The class paid for is listed even though the desk payment leaves LastBillItemID
            // unset.
            Assert.Contains("明细选班班", c.Body);
        }

        [Fact]
        public void Finance_class_choice_of_a_bill_item_lists_the_one_to_one_class_opened_with_its_package()
        {
            // 前台一对一开班（Register/PostOneClass）以课时包开班：只记选班的 StuCourseID，课时包不记 StuClassID
            NewClass(2275001, "明细一对一班", 1);
            long stu = NewStudent("明细一对一生");
            // One number, 2275001, serves as class, bill, item, package and ServiceID, so every
            // link between the rows points at the same value.
            site.Sql("insert into Bill (BillID, BillTypeID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (2275001, 1, " + stu + ", '明细一对一生', '2026-12-01', 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitID, UnitName, ServiceID, ServiceState) values (2275001, 2275001, 1, '钢琴', 1, 100, 10, 1, '课时', 2275001, 1)");
            // The package records its BillItemID but no StuClassID.
            site.Sql("insert into StuCourse (StuCourseID, BillItemID, StudentID, CourseID, CourseName, Lessons, UnitPrice, UseState) values (2275001, 2275001, " + stu + ", 1, '钢琴', 10, 100, 1)");
            // The enrolment names the package through StuCourseID only.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, StuCourseID, ScStateID, QType, Lessons, UnitPrice, DateAndTime, SchoolID, SchoolName) values (" + stu + ", '明细一对一生', 2275001, '明细一对一班', 2275001, 1, 1, 10, 100, '2026-12-01', 1, '总校')");
            SiteClient c = Admin();
            c.Get("Finance/StuProduct.aspx?StudentID=" + stu);
            c.Get("Finance/" + Href(c.Body, "已选班"));
            Assert.Contains("明细一对一班", c.Body);
        }

        /// <summary>
        /// 新学员报入新班 id（10 课时），再以账单 id 的两条课单（id、id + 1，各 2 课时）在续报页（Register/EditStuClass → ReStuClassTran：明细 ServiceID 记选班，LastBillItemID 记最近一条）续报两次，返回选班号
        /// </summary>
        private long RenewTwice(SiteClient c, int id, string name)
        {
            NewClass(id, name + "班", 0);
            long stu = NewStudent(name);
            // The enrolment starts at 10 lessons at 100 each.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (" + stu + ", '" + name + "', " + id + ", '" + name + "班', 1, 100, 10, 1, '2026-03-01', 1, '总校')");
            long stuClassID = (long)site.Sql("select max(StuClassID) from StuClass");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (" + id + ", " + stu + ", '" + name + "', '2026-03-01', 1, '总校', 1, '系统管理员')");
            // Two course items, id and id + 1, each 2 lessons at 100, renewed one after the other.
            foreach (int item in new[] { id, id + 1 })
            {
                site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName) values (" + item + ", " + id + ", 1, '钢琴', 1, 1, 100, 2, 1, '课时')");
                // module 1 and GetUrl pointing back to the desk's item list.
                c.Get("Register/EditStuClass.aspx?module=1&StudentID=" + stu + "&ProductID=1&BillItemID=" + item + "&GetUrl=%2fRegister%2fStuProduct.aspx");
                // The class list's option value is class ID, enrolment ID and 0 joined by $, e.g.
                // 2285001$<enrolment>$0.
                string option = id + "$" + stuClassID + "$0";
                // The first postback selects the class; the second saves the renewal.
                c.Post(new Dictionary<string, string> { { "ddlClass", option }, { "__EVENTTARGET", "ddlClass" } });
                // Renews 2 lessons with ddlContinueReg 2.
                c.Post(new Dictionary<string, string> { { "ddlClass", option }, { "EditQuantifiedCol1$colLessons", "2" }, { "ddlContinueReg", "2" }, { "btnSubmit", "保 存" } });
            }
            // 10 + 2 + 2 = 14 lessons, with LastBillItemID on the later item; for id 2285001 that
            // reads 14|2285002.
            Assert.Equal("14|" + (id + 1), site.Sql("select Lessons || '|' || LastBillItemID from StuClass where StuClassID = " + stuClassID));
            return stuClassID;
        }

        [Fact]
        public void Finance_class_choice_of_a_renewal_lists_its_class_after_a_later_renewal()
        {
            SiteClient c = Admin();
            long stuClassID = RenewTwice(c, 2285001, "两续");
            // 先一条课单的“已选班”仍列出它续报的班级
            c.Get("Finance/StuProduct.aspx?StudentID=" + site.Sql("select StudentID from StuClass where StuClassID = " + stuClassID));
            c.Get("Finance/" + Href(c.Body, "已选班"));
            // Href follows the first 已选班 link, which belongs to the earlier item 2285001.
            Assert.Contains("BillItemID=2285001", c.Url);
            Assert.Contains("两续班", c.Body);
        }

        [Fact]
        public void Purchase_log_of_an_enrolment_lists_each_renewal()
        {
            SiteClient c = Admin();
            long stuClassID = RenewTwice(c, 2285011, "两续购课");
            // 选班的购课记录列出两次续报（两行 2 课时）
            c.Get("Register/BuyLessonsLog.aspx?StuClassID=" + stuClassID);
            // Each renewal shows as one row of 2 lessons, so exactly two such cells.
            Assert.Equal(2, Regex.Matches(c.Body, "<td>2 课时</td>").Count);
        }

        [Fact]
        public void Wallet_lists_show_surplus_and_arrears()
        {
            // Gets 250 through the wallet page below.
            long rich = NewStudent("余额学员");
            // 站点默认不许钱包为负（设置 AllowNegative）：欠费的钱包取自开启该设置时的数据
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName, DateAndTime, AvailableMoney) values ('欠费学员', 1, '总校', '2026-03-01', -80)");
            SiteClient c = Admin();
            c.Get("Finance/StuPayment.aspx?StudentID=" + rich);
            // The cash top-up of 250 gives the surplus student a positive balance.
            c.Post(new Dictionary<string, string> { { "ddlPaymentType", "1" }, { "ddlPayMethod", "现金" }, { "tbxPayMoney", "250" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });

            c.Get("Finance/WalletSurplus.aspx");
            // The name ends the link, two cells are skipped, then school 总校 and the balance
            // 250.00.
            Assert.Matches("余额学员</a></td><td>[^<]*</td><td>[^<]*</td><td>总校</td><td>250.00<", c.Body);
            Assert.DoesNotContain("欠费学员", c.Body);
            c.Get("Finance/WalletArrearage.aspx");
            // A balance of -80 is listed as 80.00 owed, and the surplus student is absent.
            Assert.Matches("欠费学员</a></td><td>[^<]*</td><td>[^<]*</td><td>总校</td><td>80.00<", c.Body);
            Assert.DoesNotContain("余额学员", c.Body);
        }

        [Fact]
        public void Wallet_arrears_search_finds_an_id_card_typed_in_other_letter_case()
        {
            // The ID card ends in upper-case X; the search below types it in lower case.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, DateAndTime, AvailableMoney, IDcard) values (2295001, '身份证学员', 1, '总校', '2026-03-01', -60, '11010520100101229X')");
            SiteClient c = Admin();
            c.Get("Finance/WalletArrearage.aspx");
            // 如 SQL Server（不分大小写的排序规则），以小写 x 输入的身份证号也能找到
            c.Post(new Dictionary<string, string> { { "ddlSchool", "0" }, { "tbxStudentID", "11010520100101229x" }, { "btnSearch", "查 询" } });
            Assert.Contains("身份证学员", c.Body);
        }

        [Fact]
        public void Supplementary_lesson_paid_from_the_wallet_takes_the_roll()
        {
            NewClass(20261012, "插班班", 0);
            // 只有当天的课次能同时考勤
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            // Late on today's date, so it is a lesson of today.
            long lt = Lesson(20261012, "插班课", today + " 23:00:00", today + " 23:50:00");
            long stu = NewStudent("插班学员");
            SiteClient c = Admin();
            c.Get("Finance/StuPayment.aspx?StudentID=" + stu);
            // The wallet starts with 300.
            c.Post(new Dictionary<string, string> { { "ddlPaymentType", "1" }, { "ddlPayMethod", "现金" }, { "tbxPayMoney", "300" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });

            // The page offers the wallet as payer when the student has no package.
            c.Get("Attend/AddSuppleLesson.aspx?LessonTimeID=" + lt + "&StudentID=" + stu);
            Assert.Contains("无-(从钱包扣款)", c.Body);
            // rblStuType 1 with package 0, posted as its own event so the page redraws the fields.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "rblStuType" }, { "rblStuType", "1" }, { "ddlStuCourse", "0" } });
            // Entering 2 lessons is another postback.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "tbxLessons" }, { "rblStuType", "1" }, { "ddlStuCourse", "0" }, { "tbxLessons", "2" } });
            // 2 lessons at 50 each, valid through today, with cbxAttend ticked to take the roll at
            // once.
            c.Post(new Dictionary<string, string> { { "rblStuType", "1" }, { "ddlStuCourse", "0" }, { "tbxLessons", "2" }, { "tbxUnitPrice", "50" }, { "tbxExpiryDate", today }, { "cbxAttend", "on" }, { "btnPost", "保 存" } });

            // 有效期当天整天有效：存为当天 23:59:59
            Assert.Equal(DateTime.Today.AddDays(1).AddSeconds(-1), Convert.ToDateTime(site.Sql("select ExpiryDate from StuClass where StudentID = " + stu)));
            // The attendance records 2 lessons at price 2 × 50 = 100.
            Assert.Equal("2|100", site.Sql("select Attend.Lessons || '|' || Attend.Price from Attend, StuClass where Attend.StuClassID = StuClass.StuClassID and StuClass.StudentID = " + stu + " and Attend.LessonTimeID = " + lt));
            // The wallet drops from 300 by 100 to 200.
            Assert.Equal(200m, Convert.ToDecimal(site.Sql("select AvailableMoney from Student where StudentID = " + stu)));
        }

        [Fact]
        public void Loan_edited_on_the_finance_wallet_keeps_its_pay_method()
        {
            long stu = NewStudent("改借款学员");
            // A loan (type 3) of 500 taken in cash (method 1) and due 2027-01-31.
            site.Sql("insert into Payment (PaymentID, StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMethodName, PayMoney, DateAndTime, CreditExpiration, PostSchoolID, PostSchoolName, UserID, TrueName) values (2290030, " + stu + ", '改借款学员', 3, '借款', 1, '现金', 500, '2026-12-01 10:00:00', '2027-01-31', 1, '总校', 1, '系统管理员')");
            SiteClient c = Admin();
            c.Get("Finance/StuPayment.aspx?StudentID=" + stu);
            // Opens row 0 for editing.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$0" } });
            // 借款行的收款方式列表不可改（没有选项）：只改备注，收款方式仍为前台借款时的现金（曾变成空的钱包）
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$ctl00" }, { "GridView1$ctl02$tbxPayMoney", "500" }, { "GridView1$ctl02$tbxDateAndTime", "2026-12-01 10:00:00" }, { "GridView1$ctl02$tbxRemark", "改借款备注" }, { "GridView1$ctl02$tbxCreditExpiration", "2027-01-31" }, { "GridView1$ctl02$ddlPostSchool", "1" } });
            // Remark, method ID and method name joined, so one value checks that the edit left the
            // method as cash.
            Assert.Equal("改借款备注|1|现金", site.Sql("select Remark || '|' || PayMethodID || '|' || PayMethodName from Payment where PaymentID = 2290030"));
        }

        [Fact]
        public void Latest_wallet_record_can_be_deleted()
        {
            long stu = NewStudent("删收支学员");
            SiteClient c = Admin();
            c.Get("Finance/StuPayment.aspx?StudentID=" + stu);
            // An 80 top-up is the student's only payment.
            c.Post(new Dictionary<string, string> { { "ddlPaymentType", "1" }, { "ddlPayMethod", "现金" }, { "tbxPayMoney", "80" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            c.Get("Finance/StuPayment.aspx?StudentID=" + stu);
            // Deletes row 0, the newest and here the only record.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Delete$0" } });

            Assert.Equal(0L, site.Sql("select count(*) from Payment where StudentID = " + stu));
            // Deleting the record also takes its 80 back off the wallet, to 0.
            Assert.Equal(0m, Convert.ToDecimal(site.Sql("select AvailableMoney from Student where StudentID = " + stu)));
        }

        [Fact]
        public void Wallet_top_up_goes_on_to_the_wallet_page_listing_it()
        {
            long stu = NewStudent("充值后列出学员");
            SiteClient c = Admin();
            c.Get("Finance/StuPayment.aspx?StudentID=" + stu);
            // The remark is what the reopened page must list.
            c.Post(new Dictionary<string, string> { { "ddlPaymentType", "1" }, { "ddlPayMethod", "现金" }, { "tbxPayMoney", "60" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "tbxRemark", "充值后列出" }, { "btnPost", "保 存" } });
            // 询问打印后重新打开本页，列出刚录入的收支
            c.Get(Regex.Match(c.Body, "window.location.href='/([^']+)'").Groups[1].Value.Replace("\\u0026", "&"));
            Assert.Contains("充值后列出", c.Body);
        }

        [Fact]
        public void Wallet_record_is_edited_from_the_list()
        {
            long stu = NewStudent("改收支学员");
            SiteClient c = Admin();
            c.Get("Finance/StuPayment.aspx?StudentID=" + stu);
            c.Post(new Dictionary<string, string> { { "ddlPaymentType", "1" }, { "ddlPayMethod", "现金" }, { "tbxPayMoney", "80" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            c.Get("Finance/StuPayment.aspx?StudentID=" + stu);
            // 编辑行的收款方式列表选中记录的收款方式（PayMethodName）
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$0" } });
            Assert.Contains("<option selected=\"selected\" value=\"现金\">", c.Body);
            // Posting row ctl02's first control as the event saves the edit, changing the method
            // to 微信 and the remark.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$ctl00" }, { "GridView1$ctl02$tbxPayMoney", "80" }, { "GridView1$ctl02$ddlPayMethod", "微信" }, { "GridView1$ctl02$tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "GridView1$ctl02$tbxRemark", "改为微信" }, { "GridView1$ctl02$ddlPostSchool", "1" } });

            // The stored method name and remark both change.
            Assert.Equal("微信|改为微信", site.Sql("select PayMethodName || '|' || Remark from Payment where StudentID = " + stu));
        }

        [Fact]
        public void Takings_calendar_sums_the_days_takings()
        {
            // 现金付账单：即充即扣的交费 300 与扣费 -300；当天收款为 300
            site.Sql("insert into Payment (StudentID, PaymentTypeID, PayMethodID, PayMoney, DateAndTime, PostSchoolID) values (1, 1, 1, 300, '2025-07-10 10:00:00', 1)");
            site.Sql("insert into Payment (StudentID, PaymentTypeID, PayMethodID, PayMoney, DateAndTime, PostSchoolID) values (1, 5, 2, -300, '2025-07-10 10:00:00', 1)");
            SiteClient c = Admin();
            c.Get("Finance/FeeTable.aspx?DateAndTime=2025-07-01");
            // Day 10 shows 300.00: the takings count the cash top-up, and the matching -300 wallet
            // charge does not cancel it.
            Assert.Matches(">10<div class='calendar_day_striking'>[^<]*300.00</div>", c.Body);
        }

        [Fact]
        public void Takings_calendars_show_a_first_of_the_month_that_falls_on_a_sunday()
        {
            site.Sql("insert into Payment (StudentID, PaymentTypeID, PayMethodID, PayMoney, DateAndTime, PostSchoolID) values (1, 1, 1, 300, '2026-11-01 10:00:00', 1)");
            SiteClient c = Admin();
            // 2026 年 11 月 1 日是周日：电脑与手机的收款日历首行的周日格有当天的收款
            Assert.Matches("calendar_day_fee'[^>]*>1<div class='calendar_day_striking'>[^<]*300.00", c.Get("Finance/FeeTable.aspx?DateAndTime=2026-11-15"));
            Assert.Matches("calendar_day_fee'[^>]*>1<div class='calendar_day_striking'>[^<]*300.00", c.Get("Mobile/Finance/FeeTable.aspx?DateAndTime=2026-11-15"));
        }

        [Fact]
        public void Profit_of_this_months_bill_item_is_split_and_counted_in_the_monthly_income()
        {
            long stu = NewStudent("业绩学员");
            // The bill is dated now so it falls in the current month shown by default.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, PostSchoolID, PostSchoolName, UserID, TrueName) values (" + (6000000 + stu) + ", " + stu + ", '业绩学员', '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', 500, 500, 1, '总校', 1, '系统管理员')");
            // Profit 500 is the amount to be split.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitName, Profit) values (" + (6000000 + stu) + ", 1, '钢琴', 1, 500, 1, '课时', 500)");
            SiteClient c = Admin();
            // 不带年月打开时为本月
            c.Get("Finance/BillDetails.aspx");
            // The split link carries the item and profit=500.00, with & written as &amp; in the
            // markup.
            string cake = HttpUtility.HtmlDecode(Regex.Match(c.Body, "href='(Cake\\.aspx\\?BillItemID=\\d+&amp;profit=500\\.00)'").Groups[1].Value);
            Assert.NotEqual("", cake);
            c.Get("Finance/" + cake);
            // Gives user 1 a share of 100, 20 percent of 500.
            c.Post(new Dictionary<string, string> { { "ddlUser", "1" }, { "tbxRatio", "20" }, { "tbxCakeMoney", "100" }, { "ddlSchool", "1" }, { "btnAdd", "添 加" } });

            c.Get("Finance/CakeFee.aspx");
            // The month's split list credits the user with 100.00.
            Assert.Matches("系统管理员</td><td>[^<]*100.00<", c.Body);
            // 消费明细列表的业绩列显示已分配的金额与业绩
            c.Get("Finance/BillDetails.aspx");
            // The item's profit cell reads 100 in red out of 500.
            Assert.Contains("<span style='color:red'>100</span>/500)", c.Body);
        }

        [Fact]
        public void Finance_clerk_opens_the_students_panel_from_the_profit_split_under_the_finance_rights()
        {
            // StudentType 1 with a fixed ID that the bill and item reuse.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, DateAndTime, InsertTime, UserID, StudentType) values (22180001, '分配学员', 1, '总校', '2026-03-01', '2026-03-01', 1, 1)");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, PostSchoolID, PostSchoolName, UserID, TrueName) values (22180001, 22180001, '分配学员', '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', 500, 500, 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitName, Profit) values (22180001, 22180001, 1, '钢琴', 1, 500, 1, '课时', 500)");
            // This clerk has only right 100.
            site.Member("cw100", 4, 0, 100);
            SiteClient c = new SiteClient(site);
            c.Login("cw100", "pw1");
            // 业绩分配页的“控制面板”以财务模块打开学员（同消费明细的学员链接），面板的首页签不转到客服的权限提示
            string panel = HttpUtility.HtmlDecode(Regex.Match(c.Get("Finance/Cake.aspx?BillItemID=22180001&profit=500.00"), "onClickLink\\(this, &#39;/([^&]+[^#]*?)&#39;\\)").Groups[1].Value);
            Assert.StartsWith("Register/StuControlPanel.aspx?", panel);
            // The panel loads its first tab in an iframe.
            string tab = HttpUtility.HtmlDecode(Regex.Match(c.Get(panel), "<iframe[^>]*src='([^']+)'").Groups[1].Value);
            // No labMessage element means the tab opened instead of showing a permission message.
            Assert.DoesNotContain("id=\"labMessage\"", c.Get("Register/" + tab));
            Assert.Contains("分配学员", c.Body);
        }

        [Fact]
        public void Teacher_commission_entered_on_the_lesson_details_is_summed_in_the_months_lesson_fees()
        {
            NewClass(20261020, "课酬班", 0);
            // The only lesson of the class in February 2027.
            Lesson(20261020, "课酬一", "2027-02-01 08:00:00", "2027-02-01 09:30:00");
            SiteClient c = Admin();
            c.Get("Finance/LessonTimeDetails.aspx?Year=2027&Month=2");
            // Opens row 0 of the month's lessons for editing.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$0" } });
            // The fee boxes have generated names ctl05 and ctl06 in row ctl02; taken in page
            // order, the first is the teacher's and the second the assistant's.
            MatchCollection boxes = Regex.Matches(c.Body, "name=\"(GridView1\\$ctl02\\$ctl0[56])\"");
            // 120 for the teacher and 30 for the assistant.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$ctl00" }, { "__EVENTARGUMENT", "" }, { boxes[0].Groups[1].Value, "120" }, { boxes[1].Groups[1].Value, "30" } });
            // The teacher fee lands in LessonFee.
            Assert.Equal(120m, Convert.ToDecimal(site.Sql("select LessonFee from LessonTime where ClassID = 20261020")));

            // 月度课消：主讲 120；没有助教的课次，助教提成不计入
            c.Get("Finance/LessonFee.aspx?DateAndTime=2027-02-01");
            // The total is 120.00 because the lesson has no assistant.
            Assert.Matches("本月合计：</td><td>[^<]*120.00<", c.Body);
        }

        [Fact]
        public void Pay_of_a_teacher_locked_after_teaching_stays_in_the_months_lesson_fees_and_shares()
        {
            // The teacher starts with LockState 1.
            site.Sql("insert into Users (UserID, UserName, TrueName, Password, UserFace, SchoolID, SchoolName, LockState) values (22170001, 'lzls', '离职老师', 'x', '1.gif', 1, '总校', 1)");
            NewClass(22170001, "离职课酬班", 0);
            long lesson = Lesson(22170001, "离职前一课", "2027-06-07 08:00:00", "2027-06-07 09:30:00");
            // State 1, taught by that teacher, paid 150.
            site.Sql("update LessonTime set LeStateID = 1, TeacherID = 22170001, TeacherName = '离职老师', LessonFee = 150 where LessonTimeID = " + lesson);
            // A split of 80 to the teacher, dated in June 2027, not tied to any item.
            site.Sql("insert into Cake (BillItemID, ToUserID, ToTrueName, CakeMoney, Ratio, SchoolID, SchoolName, UserID, TrueName, DateAndTime) values (0, 22170001, '离职老师', 80, 10, 1, '总校', 1, '系统管理员', '2027-06-08 10:00:00')");
            SiteClient c = Admin();
            // 老师离职：在系统用户页锁定其帐号
            c.Get("Admin/PostUser.aspx?UserID=22170001");
            // The user form is posted with LockState 0, the value checked next.
            c.Post(new Dictionary<string, string> { { "tbxUserName", "lzls" }, { "tbxTrueName", "离职老师" }, { "ddlLockState", "0" }, { "btnAdd", "提 交" } });
            Assert.Equal(0, Convert.ToInt32(site.Sql("select LockState from Users where UserID = 22170001")));

            // 月度课消与月度业绩分配仍计他离职前的课酬与业绩
            c.Get("Finance/LessonFee.aspx?DateAndTime=2027-06-01");
            // The June lesson fees still name the teacher with 150.00, and the month total is
            // 150.00.
            Assert.Matches("离职老师</td><td>[^<]*150.00<", c.Body);
            Assert.Matches("本月合计：</td><td>[^<]*150.00<", c.Body);
            c.Get("Finance/CakeFee.aspx?DateAndTime=2027-06-01");
            // The June splits still list the 80.00.
            Assert.Matches("离职老师</td><td>[^<]*80.00<", c.Body);
        }

        [Fact]
        public void Class_rate_settlement_pays_the_assistant_the_classs_assistant_rate_only_on_lessons_with_an_assistant()
        {
            NewClass(21320001, "助教课酬班", 0);
            // The class rates are 40 per lesson for the teacher and 20 for the assistant.
            site.Sql("update Class set LessonFee = 40, TALessonFee = 20 where ClassID = 21320001");
            long lesson = Lesson(21320001, "合奏", "2027-03-02 08:00:00", "2027-03-02 09:30:00");
            // This lesson has user 1 as assistant; the next lesson has none.
            site.Sql("update LessonTime set LeStateID = 1, AssistantID = 1, AssistantName = '系统管理员' where LessonTimeID = " + lesson);
            long alone = Lesson(21320001, "独奏", "2027-03-09 08:00:00", "2027-03-09 09:30:00");
            site.Sql("update LessonTime set LeStateID = 1, AssistantID = 0 where LessonTimeID = " + alone);
            SiteClient c = Admin();
            c.Get("Finance/EditLesson.aspx");
            // Searches March 2027, all types, all schools, teachers and assistants.
            c.Post(new Dictionary<string, string> { { "ddlYear", "2027" }, { "ddlMonth", "3" }, { "ddlLessonType", "-1" }, { "ddlSchool", "0" }, { "ddlTeacher", "0" }, { "ddlAssistant", "0" }, { "btnSearch", "查 找" } });
            // Moves the class into the list to settle.
            c.Post(new Dictionary<string, string> { { "ddlYear", "2027" }, { "ddlMonth", "3" }, { "ddlLessonType", "-1" }, { "ddlSchool", "0" }, { "ddlTeacher", "0" }, { "ddlAssistant", "0" }, { "lbxAllClass", "21320001" }, { "btnAdd", ">>" } });
            // 公式“按班级的每课时提成”记入老师与助教：2 课时 × 40 与 2 课时 × 班级的助教课酬 20
            c.Post(new Dictionary<string, string> { { "ddlYear", "2027" }, { "ddlMonth", "3" }, { "ddlLessonType", "-1" }, { "ddlSchool", "0" }, { "ddlTeacher", "0" }, { "ddlAssistant", "0" }, { "ddlTo", "0" }, { "ddlFormula", "1" }, { "btnSave", "结 算" } });
            // The seeded lesson counts 2: 2 × 40 = 80 for the teacher and 2 × 20 = 40 for the
            // assistant.
            Assert.Equal("80|40", Convert.ToString(site.Sql("select cast(LessonFee as int) || '|' || cast(TALessonFee as int) from LessonTime where LessonTimeID = " + lesson)));
            // 没有助教的课不记助教课酬
            Assert.Equal("80|0", Convert.ToString(site.Sql("select cast(LessonFee as int) || '|' || cast(TALessonFee as int) from LessonTime where LessonTimeID = " + alone)));
        }

        [Fact]
        public void Other_fee_is_set_up_without_a_measure()
        {
            SiteClient c = Admin();
            c.Get("Admin/OtherFee.aspx");
            // Unit 1 appears as 个 in the list; no measure field is posted.
            c.Post(new Dictionary<string, string> { { "tbxOtherFeeName", "报名费" }, { "ddlUnit", "1" }, { "tbxPrice", "15" }, { "btnAdd", "新 增" } });
            // 新增的收费计量为 0（无）
            Assert.Equal(0L, Convert.ToInt64(site.Sql("select QType from OtherFee where OtherFeeName = '报名费'")));
            // The row shows name, unit 个, measure 无 and price 15.00.
            Assert.Contains("<td>报名费</td><td>个</td><td>无</td><td>15.00</td>", c.Body);
        }

        [Fact]
        public void Mobile_finance_bill_lets_the_quantity_of_a_lesson_course_be_typed()
        {
            SiteClient c = Admin();
            // 课程页新增一门按课时的课（单位下拉“课时”为 2，存为单位 1）
            c.Get("Mobile/Admin/Course.aspx");
            // A course of type 1 at 100 per unit, 45 minutes.
            c.Post(new Dictionary<string, string> { { "ddlCourseType", "1" }, { "tbxCourseName", "手机课时课" }, { "ddlUnit", "2" }, { "tbxUnitPrice", "100" }, { "tbxLessonMinute", "45" }, { "btnAdd", "新 增" } });
            string course = site.Sql("select CourseID from Course where CourseName = '手机课时课'").ToString();
            c.Get("Mobile/Finance/PostSellBill.aspx?StudentID=" + NewStudent("手机数量生"));
            // Picking the product type and then the product are separate postbacks, as on the
            // desktop bill.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProductType" }, { "ddlProductType", "1$0" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProduct" }, { "ddlProductType", "1$0" }, { "ddlProduct", course } });
            // 数量框不锁（只有按期的课在不设 SemesterMultiAmount 时锁为一份）
            Assert.Matches("name=\"tbxAmount\"", c.Body);
            // The box is there and not disabled.
            Assert.DoesNotMatch("name=\"tbxAmount\"[^>]*disabled", c.Body);
        }

        [Fact]
        public void Mobile_finance_bill_prices_an_other_fee_from_its_list()
        {
            // QType 0 priced at 260.
            site.Sql("insert into OtherFee (OtherFeeName, QType, UnitName, Price, Orders) values ('考级费', 0, '次', 260, 9)");
            long fee = (long)site.Sql("select OtherFeeID from OtherFee where OtherFeeName = '考级费'");
            long stu = NewStudent("手机收费学员");
            SiteClient c = Admin();
            c.Get("Mobile/Finance/PostSellBill.aspx?StudentID=" + stu);
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProductType" }, { "ddlProductType", "2$0" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProduct" }, { "ddlProductType", "2$0" }, { "ddlProduct", fee.ToString() } });
            // Matches either order of the value and name attributes.
            Assert.Matches("value=\"260.00\"[^>]*name=\"tbxUnitPrice\"|name=\"tbxUnitPrice\"[^>]*value=\"260.00\"", c.Body);
        }

        [Fact]
        public void Mobile_finance_bill_saves_its_other_fee_line()
        {
            // 手机财务开单的明细表没有 ServiceID、KeyID 等列，保存时按账单框架补上
            site.Sql("insert into OtherFee (OtherFeeName, QType, UnitName, Price, Orders) values ('资料费', 0, '份', 120, 9)");
            long fee = (long)site.Sql("select OtherFeeID from OtherFee where OtherFeeName = '资料费'");
            long stu = NewStudent("手机开单学员");
            // 不立即付款的账单从钱包扣付，钱包先有 240
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMethodName, PayMoney, DateAndTime) values (" + stu + ", '手机开单学员', 1, '交费', 1, '现金', 240, '2026-03-01')");
            // The balance must match the payment row.
            site.Sql("update Student set AvailableMoney = 240 where StudentID = " + stu);
            SiteClient c = Admin();
            c.Get("Mobile/Finance/PostSellBill.aspx?StudentID=" + stu);
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProductType" }, { "ddlProductType", "2$0" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProduct" }, { "ddlProductType", "2$0" }, { "ddlProduct", fee.ToString() } });
            // 2 × 120 = 240, exactly the wallet balance.
            c.Post(new Dictionary<string, string> { { "ddlProductType", "2$0" }, { "ddlProduct", fee.ToString() }, { "tbxAmount", "2" }, { "tbxUnitPrice", "120.00" }, { "btnAddItem", "增 加" } });
            // Paid 0 and no cbxInstant, so the bill is charged to the wallet.
            c.Post(new Dictionary<string, string> { { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxFavourable", "0" }, { "tbxPayed", "0" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            // The saved line keeps its amount of 2.
            Assert.Equal(2m, Convert.ToDecimal(site.Sql("select Amount from BillItem where ProductID = " + fee + " and BillID = (select BillID from Bill where StudentID = " + stu + ")")));
        }

        [Fact]
        public void Mobile_finance_bill_paid_at_once_keeps_the_chosen_pay_method()
        {
            site.Sql("insert into OtherFee (OtherFeeName, QType, UnitName, Price, Orders) values ('手机现金费', 0, '份', 50, 9)");
            long fee = (long)site.Sql("select OtherFeeID from OtherFee where OtherFeeName = '手机现金费'");
            long stu = NewStudent("手机现金学员");
            SiteClient c = Admin();
            c.Get("Mobile/Finance/PostSellBill.aspx?StudentID=" + stu);
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProductType" }, { "ddlProductType", "2$0" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProduct" }, { "ddlProductType", "2$0" }, { "ddlProduct", fee.ToString() } });
            c.Post(new Dictionary<string, string> { { "ddlProductType", "2$0" }, { "ddlProduct", fee.ToString() }, { "tbxAmount", "1" }, { "tbxUnitPrice", "50.00" }, { "btnAddItem", "增 加" } });
            // Paid at once (cbxInstant) with 50 in cash.
            c.Post(new Dictionary<string, string> { { "tbxDateAndTime", "2026-03-02 10:00:00" }, { "tbxFavourable", "0" }, { "tbxPayed", "50" }, { "cbxInstant", "on" }, { "ddlPayMethod", "现金" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            // 账单与收款记下所选的付款方式（名称与编号，如桌面版开单），收款日报按它归类
            Assert.Equal("1|现金", site.Sql("select PayMethodID || '|' || PayMethodName from Bill where StudentID = " + stu));
            // The type 1 payment carries the same method.
            Assert.Equal("1|现金", site.Sql("select PayMethodID || '|' || PayMethodName from Payment where PaymentTypeID = 1 and StudentID = " + stu));
        }

        [Fact]
        public void Mobile_finance_bill_being_edited_takes_an_added_fee()
        {
            // 手机账单列表（Mobile/Finance/Bills）的“编辑”改单，增加一项收费（曾因新增行的 KeyID 为空，保存时出错）
            site.Sql("insert into OtherFee (OtherFeeName, QType, UnitName, Price, Orders) values ('改单加费', 0, '份', 20, 9)");
            long fee = (long)site.Sql("select OtherFeeID from OtherFee where OtherFeeName = '改单加费'");
            long stu = NewStudent("手机改单学员");
            // A paid bill of 80 with a 14-digit ID.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, PayMethodID, PayMethodName, PostSchoolID, PostSchoolName, UserID, TrueName) values (22330001000001, " + stu + ", '手机改单学员', '2026-12-01', 80, 80, 80, 1, '现金', 1, '总校', 1, '系统管理员')");
            site.Sql("insert into OtherFee (OtherFeeName, QType, UnitName, Price, Orders) values ('改单原费', 0, '份', 80, 9)");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitName) select 22330001000001, OtherFeeID, '改单原费', 2, 80, 1, '份' from OtherFee where OtherFeeName = '改单原费'");
            // The wallet holds 20, enough for the added fee.
            site.Sql("update Student set AvailableMoney = 20 where StudentID = " + stu);
            SiteClient c = Admin();
            // Passing BillID opens the existing bill for editing.
            c.Get("Mobile/Finance/PostSellBill.aspx?BillID=22330001000001&StudentID=" + stu);
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProductType" }, { "ddlProductType", "2$0" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProduct" }, { "ddlProductType", "2$0" }, { "ddlProduct", fee.ToString() } });
            c.Post(new Dictionary<string, string> { { "ddlProductType", "2$0" }, { "ddlProduct", fee.ToString() }, { "tbxAmount", "1" }, { "tbxUnitPrice", "20.00" }, { "btnAddItem", "增 加" } });
            // Paid rises to 100 = 80 + 20.
            c.Post(new Dictionary<string, string> { { "tbxDateAndTime", "2026-12-01 10:00:00" }, { "tbxFavourable", "0" }, { "tbxPayed", "100" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            // Payables 100 and two lines: the old fee plus the added one.
            Assert.Equal("100|2", site.Sql("select Payables || '|' || (select count(*) from BillItem where BillID = 22330001000001) from Bill where BillID = 22330001000001"));
        }

        [Fact]
        public void Mobile_finance_bill_not_paid_yet_is_listed_as_owed()
        {
            site.Sql("insert into OtherFee (OtherFeeName, QType, UnitName, Price, Orders) values ('手机暂欠费', 0, '份', 80, 9)");
            long fee = (long)site.Sql("select OtherFeeID from OtherFee where OtherFeeName = '手机暂欠费'");
            long stu = NewStudent("手机暂欠学员");
            SiteClient c = Admin();
            c.Get("Mobile/Finance/PostSellBill.aspx?StudentID=" + stu);
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProductType" }, { "ddlProductType", "2$0" } });
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProduct" }, { "ddlProductType", "2$0" }, { "ddlProduct", fee.ToString() } });
            c.Post(new Dictionary<string, string> { { "ddlProductType", "2$0" }, { "ddlProduct", fee.ToString() }, { "tbxAmount", "1" }, { "tbxUnitPrice", "80.00" }, { "btnAddItem", "增 加" } });
            // The paid box says 80, but the pay method 暂不支付 means nothing is taken.
            c.Post(new Dictionary<string, string> { { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxFavourable", "0" }, { "tbxPayed", "80" }, { "cbxInstant", "on" }, { "ddlPayMethod", "暂不支付" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            // 暂不支付不收款（同桌面开单的实收 0）：账单已收 0，欠费列表列出欠 80
            Assert.Equal(0m, Convert.ToDecimal(site.Sql("select Payed from Bill where StudentID = " + stu)));
            // The arrears page shows owed 80, paid 0, short 80.
            Assert.Matches("手机暂欠学员[^<]*应收 80.00 已收 0.00 欠 80.00", c.Get("Mobile/Finance/Arrearage.aspx"));
        }

        [Fact]
        public void Period_typed_with_full_width_colons_keeps_its_times()
        {
            SiteClient c = Admin();
            c.Get("Class/PeriodTime.aspx");
            // 输入法打出的全角“：”（页上的格式校验也认它）
            c.Post(new Dictionary<string, string> { { "tbxPeriodTimeName", "6：13~6：58" }, { "btnAdd", "添 加" } });
            // Stored with half-width colons and two-digit hours, split into start 06:13 and end
            // 06:58.
            Assert.Equal(1L, site.Sql("select count(*) from PeriodTime where PeriodTimeName = '06:13~06:58' and StartTime = '06:13' and EndTime = '06:58'"));
        }

        [Fact]
        public void Period_typed_without_its_end_time_is_refused_with_a_message()
        {
            SiteClient c = Admin();
            c.Get("Class/PeriodTime.aspx");
            // 只写了开始时间、没有“~结束”：提示格式不对，不加时间段
            c.Post(new Dictionary<string, string> { { "tbxPeriodTimeName", "7:05" }, { "btnAdd", "添 加" } });
            // The page answers with its format message.
            Assert.Contains("非法的日期或时间格式！", c.Body);
            Assert.Equal(0L, site.Sql("select count(*) from PeriodTime where StartTime = '07:05'"));
        }

        [Fact]
        public void Lessons_are_not_arranged_on_holidays_set_up_on_the_pages()
        {
            SiteClient c = Admin();
            c.Get("Class/Classroom.aspx");
            // A new room seating 12 in school 1.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "1" }, { "tbxClassroomName", "舞蹈室" }, { "tbxSeating", "12" }, { "btnAdd", "添 加" } });
            c.Get("Class/PeriodTime.aspx");
            c.Post(new Dictionary<string, string> { { "tbxPeriodTimeName", "18:00~19:30" }, { "btnAdd", "添 加" } });
            c.Get("Class/Holiday.aspx");
            // The holiday runs 2026-05-01 to 2026-05-05 and covers Monday 2026-05-04.
            c.Post(new Dictionary<string, string> { { "tbxHolidayName", "劳动节" }, { "tbxStartDate", "2026-05-01" }, { "tbxEndDate", "2026-05-05" }, { "btnAdd", "添 加" } });
            Assert.Contains("劳动节", c.Body);
            long room = (long)site.Sql("select ClassroomID from Classroom where ClassroomName = '舞蹈室'");
            long period = (long)site.Sql("select PeriodTimeID from PeriodTime where PeriodTimeName = '18:00~19:30'");

            // The class starts Monday 2026-04-27 with 4 lessons in all.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, ClassroomID, ClassroomName, StartDate, Lessons, LessonMinute, SchoolID, SchoolName) values (20261013, '假日班', 1, '钢琴', 0, 1, '系统管理员', " + room + ", '舞蹈室', '2026-04-27 00:00:00', 4, 45, 1, '总校')");
            c.Get("Class/LessonTime.aspx?ClassID=20261013");
            // The start date 2026-04-26 is a Sunday, so Monday 1 is the first weekday chosen.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "sxsd" }, { "ddlWeek", "1" }, { "ddlLessons", "4" }, { "tbxStartDate", "2026-04-26" } });
            // Monday, the new period and room, 4 lessons; the same fields drive both posts below.
            Dictionary<string, string> form = new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "" }, { "ddlWeek", "1" }, { "ddlTimes", period.ToString() }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", room.ToString() }, { "tbxSubject", "" }, { "ddlLessons", "4" }, { "tbxStartDate", "2026-04-26" }, { "tbxEndDate", "" }, { "btnAddTime", "添加参数" } };
            c.Post(form);
            // The add button is removed so the next post raises only the auto-arrange button.
            form.Remove("btnAddTime");
            form["btnAutoAddLessonTime"] = "自动排课";
            // At 2 lessons per Monday, 4 lessons need two Mondays: 04-27, then 05-11, since 05-04
            // is a holiday.
            c.Post(form);

            // 每周一两课时：4 月 27 日、（5 月 4 日是假日）5 月 11 日
            Assert.Equal("2026-04-27 18:00:00,2026-05-11 18:00:00", site.Sql("select group_concat(StartDate) from (select StartDate from LessonTime where ClassID = 20261013 order by StartDate)"));
        }
    }

    /// <summary>
    /// 启用信用（Web.config 的 CreditEnabled，否则钱包的类型中没有借款）时的借款：改好 Web.config 再启动自己的站点，测试后复原。
    /// </summary>
    [Collection("swq")]
    public class WalletLoanTests
    {
        [Fact]
        public void Wallet_loan_is_saved_and_the_student_listed_as_owing()
        {
            // The first argument rewrites the config text, adding CreditEnabled = 1 inside
            // appSettings; the second runs against the site that config gives.
            ServiceTests.WithConfig(old => old.Replace("<appSettings>", "<appSettings><add key=\"CreditEnabled\" value=\"1\" />"), site =>
            {
                // The fixed ID 2277002 is used by every later step.
                site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, DateAndTime) values (2277002, '借款学员', 1, '总校', '2026-03-01')");
                SiteClient c = new SiteClient(site);
                c.Login("admin", "admin");
                c.Get("Finance/StuPayment.aspx?StudentID=2277002");
                // Choosing type 3 is a postback that redraws the form for a loan.
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlPaymentType" }, { "ddlPaymentType", "3" } });
                // 借款不经收款方式（列表为“--”）
                c.Post(new Dictionary<string, string> { { "ddlPaymentType", "3" }, { "tbxPayMoney", "500" }, { "tbxCreditExpiration", "2027-01-31" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });

                // The 500 loan lands in CreditMoney.
                Assert.Equal(500m, Convert.ToDecimal(site.Sql("select CreditMoney from Student where StudentID = 2277002")));
                c.Get("Finance/loan.aspx");
                // The loan list shows student, 500.00 and the due date.
                Assert.Contains("<td>借款学员</td><td>500.00</td><td>2027-01-31</td>", c.Body);
            });
        }
    }

    /// <summary>
    /// 显示课时库存（Web.config 的 LessonStock）时财务的学员选班列表：改好 Web.config 再启动自己的站点，测试后复原（见 SmsServiceTests）。
    /// </summary>
    [Collection("swq")]
    public class FinanceLessonStockTests
    {
        [Fact]
        public void Finance_enrolment_list_shows_the_lessons_in_stock_as_the_affairs_list_does()
        {
            // Same pattern: LessonStock = 1 added inside appSettings.
            ServiceTests.WithConfig(old => old.Replace("<appSettings>", "<appSettings><add key=\"LessonStock\" value=\"1\" />"), site =>
            {
                site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName) values (21850011, '库存生', 1, '总校')");
                // A bare class with CourseID and ClassroomID 0, enough for the list.
                site.Sql("insert into Class (ClassID, ClassName, CourseID, ClassroomID, Lessons, SchoolID, SchoolName) values (21850011, '库存班', 0, 0, 10, 1, '总校')");
                // 10 lessons with CourseProgress 4.
                site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, QType, Lessons, CourseProgress, LessonClip, DateAndTime, SchoolID, SchoolName) values (21850011, 21850011, '库存生', 21850011, '库存班', 1, 1, 10, 4, 1, '2026-01-01', 1, '总校')");
                SiteClient c = new SiteClient(site);
                c.Login("admin", "admin");
                // 课时库存为总课时减已上（10 - 4），与教务的学员选班相同
                Assert.Contains("<td>4</td><td>6</td>", c.Get("Affairs/StuClass.aspx?StudentID=21850011"));
                // Finance shows the same 4 and 6 cells as the affairs list.
                Assert.Contains("<td>4</td><td>6</td>", c.Get("Finance/StuClass.aspx?StudentID=21850011"));
            });
        }
    }
}
