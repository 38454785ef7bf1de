/*
 * Tests the class, lesson-arranging and roll-call features in two ways. ClassTests starts each
 * test from a new database through CoreDatabase.NewDatabase and calls the project's own classes
 * directly. NewClassWithStudent seeds a course, classroom, ten-lesson class and one enrolment, and
 * WeeklyParams supplies the weekly parameter table. ClassPageTests shares one SiteFixture across
 * its tests through IClassFixture, so its seeds pick distinct class IDs and look classrooms and
 * periods up by name. Each page test logs in with a SiteClient, gets a page, posts the fields and
 * event target a WebForms postback would send, then checks the HTML or queries the database with
 * site.Sql; Queued waits for the background count before the counted columns are read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using VELLEREN;
using VELLEREN.Kernel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 开班、排课（AutoCourseClass / db.LessonDegree）与点名（AttendManager），在新建的 SQLite 库上经项目自己的类运行
    /// </summary>
    public class ClassTests
    {
        /// <summary>
        /// 新建一个库，加一门课程、一间教室，开一个 10 课时的班（班号 20260001），
        /// 报一名学员，返回其选班号
        /// </summary>
        private static int NewClassWithStudent()
        {
            // The inserts below hard-code classroom 1, school 1 and student 1, so they rely on a
            // database that holds no rows except the ones seeded here.
            CoreDatabase.NewDatabase();
            pi.db.exc1("insert into Course (CourseName, UnitName, LessonMinute, Lessons, Price) values ('钢琴', '课时', 45, 10, 1000)");
            pi.db.exc1("insert into Classroom (ClassroomName, SchoolID) values ('一号教室', 1)");
            // The argument list is positional; later assertions depend only on class ID 20260001,
            // the 10 lessons and the one classroom. The call must return true, or every test built
            // on this class fails here.
            Assert.True(db.Class.InsertClassTran(20260001, "钢琴1班", 1, "钢琴", 1, 1, "系统管理员", DBNull.Value, DBNull.Value, "", 1, "一号教室",
                "2026-03-02", DBNull.Value, 10, 10m, 45, 0m, 0m, 1, "", "", "", "", "", "", 0, 0, "", 1, "总校", 1, "系统管理员"));
            pi.db.exc1("insert into Student (StudentName, SchoolID, SchoolName) values ('张三', 1, '总校')");
            // ScStateID 1 with QType 1 is a normal enrolment counted by lessons, with 10 lessons
            // bought. StudentID 1 and ClassID 20260001 tie it to the rows above.
            pi.db.exc1("insert into StuClass (StudentID, StudentName, ClassID, ClassName, ScStateID, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (1, '张三', 20260001, '钢琴1班', 1, 10, 1, '2026-03-01', 1, '总校')");
            // The StuClass table is empty before the insert, so the largest StuClassID is the
            // enrolment just written. The roll-call test passes this ID to AttendManager.
            return db.GetMaxID("StuClass", "StuClassID");
        }

        /// <summary>
        /// 每周一、三 08:00-09:30 各 2 课时的排课参数（Class/LessonTime 页面的 ViewState["ds"]）
        /// </summary>
        private static DataTable WeeklyParams()
        {
            // The columns copy the page's parameter table by name and type, so the arranging
            // methods get the same input the page would give them.
            DataTable dt = new DataTable();
            dt.Columns.Add("Week", typeof(int));
            dt.Columns.Add("PeriodTimeName", typeof(string));
            dt.Columns.Add("Lessons", typeof(decimal));
            dt.Columns.Add("TeacherID", typeof(int));
            dt.Columns.Add("TeacherName", typeof(string));
            dt.Columns.Add("AssistantID", typeof(int));
            dt.Columns.Add("AssistantName", typeof(string));
            dt.Columns.Add("ClassroomID", typeof(int));
            dt.Columns.Add("Subject", typeof(string));
            // One row per weekday, 1 and 3, with the same 08:00-09:30 period worth 2 lessons,
            // teacher 1, no assistant (0) and classroom 1.
            foreach (int week in new[] { 1, 3 })
                dt.Rows.Add(week, "08:00-09:30", 2m, 1, "系统管理员", 0, "", 1, "");
            return dt;
        }

        [Fact]
        public void AutoCourse_arranges_the_class_lessons_on_the_weekly_periods()
        {
            NewClassWithStudent();
            // The class has 10 lessons and each weekly row gives 2, so AutoCourse must place 10 /
            // 2 = 5 sessions, alternating Monday and Wednesday from the first Monday after the
            // Sunday start date.
            Assert.True(AutoCourseClass.AutoCourse(WeeklyParams(), "2026-03-01", "", 10m, 1, 20260001));

            // GetLessonTimes returns the class's sessions; the checks below read rows 0, 1 and 4,
            // so they expect the rows in start-time order.
            DataTable lessons = db.LessonTime.GetLessonTimes(20260001);
            Assert.Equal(5, lessons.Rows.Count);
            // Row 0 is the first Monday at the period's start, 08:00.
            Assert.Equal(new DateTime(2026, 3, 2, 8, 0, 0), (DateTime)lessons.Rows[0]["StartDate"]);
            // Row 1 is the Wednesday of the same week, ending at the period's end, 09:30.
            Assert.Equal(new DateTime(2026, 3, 4, 9, 30, 0), (DateTime)lessons.Rows[1]["EndDate"]);
            // Row 4 is the fifth session: Mon, Wed, Mon, Wed, then the Monday two weeks after the
            // first.
            Assert.Equal(new DateTime(2026, 3, 16, 8, 0, 0), (DateTime)lessons.Rows[4]["StartDate"]);
            // The class's ArrangeLessons is raised to 5 sessions × 2 lessons = 10.
            Assert.Equal(10m, Convert.ToDecimal(db.GetValue("Class", "ArrangeLessons", "ClassID", 20260001)));
            // 课表：校区一周的排课
            Assert.Equal(2, db.LessonTime.GetLessonTime("2026-03-01", "2026-03-07 23:59:59", 1).Rows.Count);
        }

        /// <summary>
        /// Only the result rows whose subject is the third lesson are checked; the test says
        /// nothing about the other two subjects.
        /// </summary>
        [Fact]
        public void Conflict_check_reports_a_lesson_that_clashes_only_with_an_earlier_long_lesson()
        {
            // 一号教室周二已有：长课 08:00-12:00、其间的短课 08:30-09:00、只与长课重叠的后课 10:00-11:00
            NewClassWithStudent();
            // Three lessons on the same day in classroom 1, each worth 2 lessons with LessonType 1
            // and LeStateID 0. The subjects and times are fixed literals concatenated into the
            // SQL.
            foreach (string[] l in new[] { new[] { "长课", "08:00", "12:00" }, new[] { "短课", "08:30", "09:00" }, new[] { "后课", "10:00", "11:00" } })
                pi.db.exc1("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, TeacherID, TeacherName, ClassroomID, LessonType, LeStateID) values (20260001, '" + l[0] + "', '2026-03-03 " + l[1] + ":00', '2026-03-03 " + l[2] + ":00', 2, 1, '系统管理员', 1, 1, 0)");

            // 冲突检查页的参数另带教室名；本次排周一、周三 08:00-09:30 两次课，在一号教室
            DataTable p = WeeklyParams();
            // The conflict page's parameter table has one more column than the arranging page's:
            // the classroom name, filled on every row.
            p.Columns.Add("ClassroomName", typeof(string));
            foreach (DataRow r in p.Rows) r["ClassroomName"] = "一号教室";
            // Four lessons at 2 per weekly row ask for two sessions, one on each weekday. Conflict
            // returns a DataTable of the clashing lessons.
            DataTable clashes = AutoCourseClass.Conflict(1, p, "2026-03-01", "", 4m, 1);
            // Select filters the clashes by subject; Assert.Single requires the third lesson to
            // appear exactly once.
            Assert.Single(clashes.Select("Subject = '后课'"));
        }

        [Fact]
        public void Roll_call_charges_the_student_and_marks_the_lesson_held()
        {
            // The returned enrolment ID is the one marked at the roll call below.
            int stuClassID = NewClassWithStudent();
            // The arranging result is not asserted here; the next line needs at least one arranged
            // session.
            AutoCourseClass.AutoCourse(WeeklyParams(), "2026-03-01", "", 10m, 1, 20260001);
            // Row 0 is the first arranged session, worth 2 lessons.
            int lessonTimeID = (int)db.LessonTime.GetLessonTimes(20260001).Rows[0]["LessonTimeID"];

            // StringID carries the enrolments to mark; one ID is added, so one student is called.
            StringID sid = new StringID();
            sid.Items.Add(stuClassID);
            // InsertAttendTran returns the enrolments it could not record, as another StringID.
            StringID failed = AttendManager.InsertAttendTran(lessonTimeID, sid, 1, null, "", -1, 1, "系统管理员");
            // An empty list means the single student was recorded.
            Assert.Equal(0, failed.Items.Count);

            // Exactly one attendance row links this session to this enrolment.
            Assert.Equal(1, Convert.ToInt32(pi.db.getValue("select count(*) from Attend where LessonTimeID = " + lessonTimeID + " and StuClassID = " + stuClassID)));
            // The student is charged the session's 2 lessons.
            Assert.Equal(2m, Convert.ToDecimal(pi.db.getValue("select Lessons from Attend where StuClassID = " + stuClassID)));
            // 默认异步计数（swq.AsynCount）：学员进度（2）与课次状态（3）排入 AsynUpdate，由后台时钟重算
            Assert.Equal(1, Convert.ToInt32(pi.db.getValue("select count(*) from AsynUpdate where DataType = 2 and KeyID = " + stuClassID)));
            // The lesson-state entry is keyed by the session's ID, the progress entry above by the
            // enrolment's.
            Assert.Equal(1, Convert.ToInt32(pi.db.getValue("select count(*) from AsynUpdate where DataType = 3 and KeyID = " + lessonTimeID)));
            // 同一学员同一课次不重复点名
            Assert.Equal(1, AttendManager.InsertAttendTran(lessonTimeID, sid, 1, null, "", -1, 1, "系统管理员").Items.Count);
        }

        /// <summary>
        /// InsertLessonDegreeTran is called with the lesson table's old name, and the new row's ID
        /// is then read from LessonTime, not from a table of its own.
        /// </summary>
        [Fact]
        public void LessonDegree_is_the_lesson_table_under_its_old_name()
        {
            NewClassWithStudent();
            // One session of 2 lessons, from 08:00 to 09:30, for class 20260001; the call must
            // return true.
            Assert.True(db.LessonDegree.InsertLessonDegreeTran(20260001, "第一课", "2026-03-02 08:00", "2026-03-02 09:30", 2, 1, 1, 0, "", 1, "", DBNull.Value, DBNull.Value, 1));
            // The largest LessonTimeID is the session just inserted, since the new database holds
            // no other lessons.
            int id = db.GetMaxID("LessonTime", "LessonTimeID");

            // GetLessonDegree reads that ID back, and the row must expose it under the old column
            // name LessonDegreeID.
            DataRow row = db.LessonDegree.GetLessonDegree(id).Rows[0];
            Assert.Equal(id, Convert.ToInt32(row["LessonDegreeID"]));
            Assert.Equal("第一课", row["Subject"]);
            Assert.Equal("系统管理员", row["TeacherName"]);
            // Inserting through the old name still updates the class: ArrangeLessons becomes the
            // single session's 2 lessons.
            Assert.Equal(2m, Convert.ToDecimal(db.GetValue("Class", "ArrangeLessons", "ClassID", 20260001)));

            // Deleting through the old name by class and ID must leave the class with no sessions
            // at all in LessonTime.
            db.LessonDegree.DeleteLessonDegreeTran(20260001, id);
            Assert.Equal(0, db.LessonTime.GetLessonTimes(20260001).Rows.Count);
        }
    }

    /// <summary>
    /// 排课页面（Class/LessonTime.aspx）经 HTTP：登录、加每周参数、自动排课
    /// </summary>
    public class ClassPageTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// One fixture serves every test in the class, so every row a test writes stays in the
        /// shared database for the tests after it.
        /// </summary>
        private readonly SiteFixture site;

        public ClassPageTests(SiteFixture site)
        {
            // xUnit builds a new instance for every test, but the fixture lives for the whole
            // class; the PeriodTime count below keeps these seeds from being inserted again.
            this.site = site;
            // 时间段与教室由站点缓存（swq.Cache），在第一个页面读它们之前写入
            if (Convert.ToInt64(site.Sql("select count(*) from PeriodTime")) == 0)
            {
                // Tests find this period by its name with a tilde and take its PeriodTimeID, since
                // the ID depends on what the database already holds.
                site.Sql("insert into PeriodTime (PeriodTimeName, StartTime, EndTime, Orders) values ('08:00~09:30', '08:00', '09:30', 1)");
                // The two classrooms are likewise looked up by name; SeedEnrolment turns a name
                // into a ClassroomID.
                site.Sql("insert into Classroom (ClassroomName, SchoolID) values ('一号教室', 1)");
                site.Sql("insert into Classroom (ClassroomName, SchoolID) values ('二号教室', 1)");
            }
        }

        /// <summary>
        /// 等异步时钟（5 秒一次）处理点名排入的队列，最多 30 秒；点名与时钟在同一秒时时钟取到空批，把“队列有任务”记为否（缓存 30 分钟），10 秒后清除缓存使它重读
        /// </summary>
        private void Queued(Func<bool> waiting)
        {
            // waiting is checked before each sleep, so the loop ends as soon as it returns false.
            // After 60 polls of 500 ms (30 seconds) it returns without failing, and the caller's
            // next assertion reports the result.
            for (int i = 0; i < 60 && waiting(); i++)
            {
                // After 20 polls, about 10 seconds, a separate client logs in and posts lbnCear on
                // the cache page. A separate client leaves the caller's page state untouched for
                // its next post.
                if (i == 20) { SiteClient a = new SiteClient(site); a.Login("admin", "admin"); a.Get("Admin/SystemCache.aspx"); a.Post(new Dictionary<string, string> { { "__EVENTTARGET", "lbnCear" } }); }
                System.Threading.Thread.Sleep(500);
            }
        }

        /// <summary>
        /// 在已打开的点名页（Class/Attend.aspx）给一名学员点名，考勤状态为 state，记 2 课时
        /// </summary>
        private static void RollCall(SiteClient c, long stuClassID, string state)
        {
            // The event target is empty, so the postback is handled by the named button, btnExe.
            // lbxStudents holds the enrolment ID, ddlAtStateID the attendance state and tbxLessons
            // the 2 lessons charged.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "" }, { "lbxStudents", stuClassID.ToString() }, { "ddlAtStateID", state }, { "tbxLessons", "2" }, { "tbxRemark", "" }, { "tbxSubject", "第一课" }, { "tbxVideoUrl", "" }, { "tbxCourseRemark", "" }, { "btnExe", "点 名" } });
        }

        /// <summary>
        /// 开一个 10 课时、每课时 45 分钟的班（ClassType：0 班级，1 一对一；教室按名称找，空为无教室）；
        /// 给出课题时在班级的教室排一节 2 课时的课，给出学员时再报入 10 课时、已上 progress 课时。返回课次号与选班号
        /// </summary>
        private (long LessonTimeID, long StuClassID) SeedEnrolment(int classID, string name, string course, int classType, string classroom, string startDate, string subject = null, string lessonStart = null, string lessonEnd = null, string student = null, int progress = 0, string enrolDate = "2026-03-01")
        {
            // The classroom is looked up by name, and ifnull gives 0 when the name matches no row.
            // An empty name therefore makes a class without a classroom. Every value is
            // concatenated into SQL, so names must not contain quotes.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, ClassroomID, ClassroomName, StartDate, Lessons, LessonMinute, SchoolID, SchoolName) values (" + classID + ", '" + name + "', 0, '" + course + "', " + classType + ", 1, '系统管理员', ifnull((select ClassroomID from Classroom where ClassroomName = '" + classroom + "'), 0), '" + classroom + "', '" + startDate + " 00:00:00', 10, 45, 1, '总校')");
            // The insert-select copies the class's ClassroomID into the session, so a class
            // without a classroom gives a session with classroom 0. Each session is worth 2
            // lessons with LessonType 1.
            if (subject != null) site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, ClassroomID) select " + classID + ", '" + subject + "', '" + lessonStart + "', '" + lessonEnd + "', 2, 1, 1, '系统管理员', ClassroomID from Class where ClassID = " + classID);
            if (student != null)
            {
                // The enrolment below takes max(StudentID), which is this student only as long as
                // nothing inserts a student in between.
                site.Sql("insert into Student (StudentName, SchoolID, SchoolName) values ('" + student + "', 1, '总校')");
                // Progress goes into CourseProgress, so a test can seed an enrolment whose 10
                // lessons are partly or wholly used.
                site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, ScStateID, Lessons, CourseProgress, QType, DateAndTime, SchoolID, SchoolName) values ((select max(StudentID) from Student), '" + student + "', " + classID + ", '" + name + "', 1, 10, " + progress + ", 1, '" + enrolDate + "', 1, '总校')");
            }
            // Both IDs are the largest in their whole table, not limited to this class. When no
            // session or student is seeded, that half of the result belongs to an earlier row, or
            // is 0 on an empty table; callers read only the half they seeded.
            return ((long)site.Sql("select ifnull(max(LessonTimeID), 0) from LessonTime"), (long)site.Sql("select ifnull(max(StuClassID), 0) from StuClass"));
        }

        /// <summary>
        /// Two enrolments share the class and the same expiry; only the one with SyncClassTime 1
        /// should follow a new class end date.
        /// </summary>
        [Fact]
        public void Class_end_date_changed_on_the_class_page_moves_the_expiry_of_enrolments_that_follow_the_class_time()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, CourseTypeName, UnitID, UnitName, LessonMinute, Lessons, UnitPrice) values (22570001, '同步课', 1, '默认类别', 1, '课时', 45, 10, 50)");
            // The classroom is the largest ClassroomID in the table, and the class form below
            // posts it back from this row.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, ClassroomID, ClassroomName, StartDate, EndDate, PlanCount, Lessons, LessonMinute, SchoolID, SchoolName, UserID, TrueName) select 22570001, '同步班', 22570001, '同步课', 0, 1, '系统管理员', max(ClassroomID), '一号教室', '2026-03-01', '2026-06-30 23:59:59', 10, 10, 45, 1, '总校', 1, '系统管理员' from Classroom");
            // 勾选同步班级时间的选班（SyncClassTime = 1）与未勾选的
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, Lessons, QType, DateAndTime, ExpiryDate, SyncClassTime, SchoolID, SchoolName) values (22570001, 22570001, '同步生', 22570001, '同步班', 1, 10, 1, '2026-03-01', '2026-06-30 23:59:59', 1, 1, '总校'), (22570002, 22570002, '自定生', 22570001, '同步班', 1, 10, 1, '2026-03-01', '2026-06-30 23:59:59', 0, 1, '总校')");
            // The rows above go straight into the database, so the cache is cleared through
            // lbnCear before the class page is opened.
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Admin/SystemCache.aspx");
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "lbnCear" } });
            c.Get("Class/PostClass.aspx?ClassID=22570001");
            // The whole class form is posted again with every value the same as the seeded row
            // except the end date, which moves two months later.
            c.Post(new Dictionary<string, string> { { "tbxClassID", "22570001" }, { "tbxClassName", "同步班" }, { "ddlCourseType", "1" }, { "ddlCourse", "22570001" }, { "ddlClassType", "0" }, { "ddlTeacher", "1" },
                { "tbxStartDate", "2026-03-01" }, { "tbxEndDate", "2026-08-31" }, { "tbxTimeRule", "" }, { "ddlSchool", "1" }, { "tbxPlanCount", "10" }, { "ddlClassroom", site.Sql("select ClassroomID from Class where ClassID = 22570001").ToString() },
                { "tbxLessons", "10" }, { "tbxLessonMinute", "45" }, { "ddlAutoAbsent", "-1" }, { "ddlAbsentDepleteLesson", "-1" }, { "ddlLeaveDepleteLesson", "-1" }, { "ddlAutoAttendLD", "-1" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" } });
            // substr compares only the date part, ignoring the stored time of day.
            Assert.Equal("2026-08-31", site.Sql("select substr(EndDate, 1, 10) from Class where ClassID = 22570001"));
            // 同排课重算结课日期（ProgressManager.Recount_ClassEndDate）：勾选同步的选班有效期随班级结课日期，未勾选的不变
            Assert.Equal("2026-08-31|2026-06-30", site.Sql("select group_concat(substr(ExpiryDate, 1, 10), '|') from (select ExpiryDate from StuClass where ClassID = 22570001 order by StuClassID)"));
        }

        [Fact]
        public void Lesson_page_arranges_the_class_from_a_weekly_period()
        {
            // A 6-lesson, 45-minute class with a weekly time rule, so the arranging page can show
            // that rule.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, ClassroomID, ClassroomName, StartDate, Lessons, LessonMinute, SchoolID, SchoolName, TimeRule) values (20260001, '钢琴1班', 0, '钢琴', 1, 1, '系统管理员', 1, '一号教室', '2026-03-02 00:00:00', 6, 45, 1, '总校', '每周一')");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/LessonTime.aspx?ClassID=20260001");
            // The page shows the class's time rule on its first load.
            Assert.Contains("上课规律：每周一", c.Body);
            // 客户端以事件参数 sxsd 刷新时间段
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "sxsd" }, { "ddlWeek", "1" }, { "ddlLessons", "6" }, { "tbxStartDate", "2026-03-01" } });
            // After the refresh the period seeded by the constructor is listed as a choice.
            Assert.Contains("08:00~09:30", c.Body);
            // The same form serves both posts: first adding a Monday parameter row with period 1,
            // teacher 1, no assistant and classroom 1, then arranging.
            Dictionary<string, string> form = new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "" }, { "ddlWeek", "1" }, { "ddlTimes", "1" }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", "1" }, { "tbxSubject", "" }, { "ddlLessons", "6" }, { "tbxStartDate", "2026-03-01" }, { "tbxEndDate", "" } };
            form["btnAddTime"] = "添加参数";
            c.Post(form);
            // Removing btnAddTime keeps the arranging post from naming two buttons at once.
            form.Remove("btnAddTime");
            form["btnAutoAddLessonTime"] = "自动排课";
            // 90 minutes / 45 minutes gives 2 lessons per session, so the class's 6 lessons become
            // 6 / 2 = 3 Monday sessions.
            c.Post(form);

            // 每周一 08:00-09:30 两课时（90 分钟 / 45 分钟），6 课时排三次
            Assert.Equal(3L, site.Sql("select count(*) from LessonTime where ClassID = 20260001"));
            // The third session is the Monday two weeks after the first.
            Assert.Equal("2026-03-16 08:00:00", site.Sql("select max(StartDate) from LessonTime where ClassID = 20260001").ToString());
            // The page lists the arranged sessions; the second Monday is in its HTML.
            Assert.Contains("2026-03-09 08:00", c.Body);
        }

        [Fact]
        public void Lesson_plan_row_changed_to_no_classroom_is_not_arranged_and_the_timetable_opens()
        {
            // A class with classroom one and no students or sessions.
            SeedEnrolment(22220001, "无教室班", "钢琴", 0, "一号教室", "2033-03-01");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 课次页（班级控制面板“课次”）的时间段按分组列出：先加一个分组，选它再选回全部
            c.Get("Class/PeriodTimeGroup.aspx");
            // Adding a group gives ddlGroupType a value to pick, so the page can be switched to
            // the group and back to all.
            c.Post(new Dictionary<string, string> { { "tbxPeriodTimeGroupName", "无教室组" }, { "btnAdd", "添 加" } });
            c.Get("Class/LessonDegree.aspx?ClassID=22220001");
            Dictionary<string, string> form = new Dictionary<string, string> { { "__EVENTTARGET", "ddlGroupType" }, { "__EVENTARGUMENT", "" }, { "ddlWeek", "3" }, { "ddlGroupType", site.Sql("select max(PeriodTimeGroupID) from PeriodTimeGroup").ToString() }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", site.Sql("select ClassroomID from Class where ClassID = 22220001").ToString() }, { "tbxSubject", "" }, { "tbxStartDate", "2033-03-07" }, { "tbxEndDate", "" }, { "ddlLessons", "2" } };
            // This post selects the new group through its event target.
            c.Post(form);
            form["ddlGroupType"] = "0";
            // Selecting 0 goes back to all periods, so the seeded period is listed again.
            c.Post(form);
            form["__EVENTTARGET"] = "";
            // From here on the posts name no event target and choose the seeded period by its ID.
            form["ddlTimes"] = site.Sql("select PeriodTimeID from PeriodTime where PeriodTimeName = '08:00~09:30'").ToString();
            // Adds the Wednesday parameter row with the class's own classroom.
            c.Post(new Dictionary<string, string>(form) { { "btnAddTime", "添加参数" } });
            // Edit$0 opens the first parameter row for editing; ctl02 is the first data row of the
            // grid in the post that follows.
            c.Post(new Dictionary<string, string>(form) { ["__EVENTTARGET"] = "gvCycPeriodTime", ["__EVENTARGUMENT"] = "Edit$0" });
            // 参数行的教室改为“请选择”后自动排课：如排课页（教室不能为空）与单节排课（编号为0的教室不存在），不排
            c.Post(new Dictionary<string, string>(form) { ["__EVENTTARGET"] = "gvCycPeriodTime$ctl02$ctl00", ["gvCycPeriodTime$ctl02$tbxLessons"] = "2", ["gvCycPeriodTime$ctl02$ddlTeacher"] = "1", ["gvCycPeriodTime$ctl02$ddlAssistant"] = "0", ["gvCycPeriodTime$ctl02$ddlClassroom"] = "0", ["gvCycPeriodTime$ctl02$tbxSubject"] = "" });
            // Arranging with classroom 0 fails: the post throws, and its message carries the
            // page's error text.
            Exception ex = Assert.ThrowsAny<Exception>(() => c.Post(new Dictionary<string, string>(form) { { "btnAutoAddLessonDegree", "自动排课" } }));
            Assert.Contains("编号为0的教室不存在。", ex.Message);
            // No session was saved for the class.
            Assert.Equal(0L, site.Sql("select count(*) from LessonTime where ClassID = 22220001"));
            // The week timetable still opens for the week of the planned lesson.
            c.Get("Class/LessonTable.aspx?SchoolID=1&DateAndTime=2033-03-09");
            Assert.Contains("周三(03-09)", c.Body);
        }

        /// <summary>
        /// Both pages run the same steps, each with its own class ID and the name of its arranging
        /// button.
        /// </summary>
        [Theory]
        [InlineData("Class/LessonDegree.aspx", "btnAutoAddLessonDegree", 22250001)]
        [InlineData("Class/LessonTime.aspx", "btnAutoAddLessonTime", 22250002)]
        public void Lesson_plan_pages_list_the_period_times_when_opened(string page, string arrange, int classID)
        {
            // 打开课次页或排课页时时间段即列出全部（未选时段组），不必先换分组或刷新
            SeedEnrolment(classID, "时段班" + classID, "钢琴", 0, "一号教室", "2034-03-01");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // Every listed period is expected in the time list on the first GET, with no postback
            // before it.
            c.Get(page + "?ClassID=" + classID);
            Assert.Contains(">08:00~09:30</option>", c.Body);
            Dictionary<string, string> form = new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "" }, { "ddlWeek", "3" }, { "ddlGroupType", "0" }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", site.Sql("select ClassroomID from Class where ClassID = " + classID).ToString() }, { "tbxSubject", "" }, { "tbxStartDate", "2034-03-01" }, { "tbxEndDate", "" }, { "ddlLessons", "2" } };
            form["ddlTimes"] = site.Sql("select PeriodTimeID from PeriodTime where PeriodTimeName = '08:00~09:30'").ToString();
            // Adds a Wednesday parameter row with the seeded period and the class's classroom.
            c.Post(new Dictionary<string, string>(form) { { "btnAddTime", "添加参数" } });
            // arrange names the button of the page under test.
            c.Post(new Dictionary<string, string>(form) { { arrange, "自动排课" } });
            // The one arranged session starts at the period's 08:00 on the start date.
            Assert.Equal(new DateTime(2034, 3, 1, 8, 0, 0), Convert.ToDateTime(site.Sql("select StartDate from LessonTime where ClassID = " + classID)));
        }

        [Fact]
        public void Lesson_page_opens_its_conflict_check()
        {
            // A class with classroom one and no sessions, for the conflict check.
            SeedEnrolment(22250004, "冲突检查班", "钢琴", 0, "一号教室", "2034-05-01");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/LessonTime.aspx?ClassID=22250004");
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "" }, { "ddlWeek", "1" }, { "ddlGroupType", "0" }, { "ddlTimes", site.Sql("select PeriodTimeID from PeriodTime where PeriodTimeName = '08:00~09:30'").ToString() }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", site.Sql("select ClassroomID from Class where ClassID = 22250004").ToString() }, { "tbxSubject", "" }, { "tbxStartDate", "2034-05-01" }, { "tbxEndDate", "" }, { "ddlLessons", "2" }, { "btnAddTime", "添加参数" } });
            // 加了参数后“排课冲突检查”打开它的 data-url（Class/TimeConflict），列出本次要排的课
            Match ct = Regex.Match(c.Body, "<span id=\"ct\" onclick=\"window.open\\(this.getAttribute\\(&#39;data-url&#39;\\)\\)\" data-url=\"([^\"]+)\"");
            // The span carries the conflict page address in data-url.
            Assert.True(ct.Success);
            // The attribute value is HTML-encoded in the markup and relative to the Class folder,
            // so it is decoded and prefixed before the GET.
            c.Get("Class/" + System.Web.HttpUtility.HtmlDecode(ct.Groups[1].Value));
            // The conflict page lists the session of this arrangement, marked as such.
            Assert.Contains("（本次排课）", c.Body);
        }

        [Fact]
        public void Attend_page_takes_the_roll_of_a_lesson()
        {
            (long lessonTimeID, long stuClassID) = SeedEnrolment(20260002, "钢琴2班", "钢琴", 1, "", "2026-03-02", "第一课", "2026-03-02 08:00:00", "2026-03-02 09:30:00", "李四");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // Opens the roll call of the seeded session of the one-to-one class.
            c.Get("Class/Attend.aspx?ClassID=20260002&LessonTimeID=" + lessonTimeID);
            // The page shows the session's date, start and end time.
            Assert.Contains("2026-03-02 08:00-09:30", c.Body);
            Assert.Contains("李四", c.Body);
            // 点名只收 1～5 的考勤状态（ConstraintManager、考勤表的 GetAtState），“免课”不在选项中
            Assert.DoesNotContain("value=\"6\">免课", c.Body);
            // State 1 is a normal attendance; RollCall charges 2 lessons.
            RollCall(c, stuClassID, "1");

            // One attendance row for this session and enrolment, in state 1.
            Assert.Equal(1L, site.Sql("select count(*) from Attend where LessonTimeID = " + lessonTimeID + " and StuClassID = " + stuClassID + " and AtStateID = 1"));
            // Attend keeps the session's ID under the old column name LessonDegreeID.
            Assert.Equal(lessonTimeID.ToString(), Convert.ToString(site.Sql("select LessonDegreeID from Attend where StuClassID = " + stuClassID)));
            // 已点名的学员出现在考勤表中，不再在名单簿里
            Assert.Contains("正常", c.Body);
            // The roll list no longer offers the enrolment as an option.
            Assert.DoesNotContain("<option value=\"" + stuClassID + "\">", c.Body);
            // 编辑考勤时也只有考勤表能显示的 1～5
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$0" } });
            // The edit row's state list is named after the first data row, ctl02.
            Assert.Contains("GridView1$ctl02$ddlAtStateID", c.Body);
            Assert.DoesNotContain("value=\"6\">免课", c.Body);
        }

        [Fact]
        public void Attendance_lists_print_an_attendance_through_the_prompt_the_pages_register()
        {
            (long lessonTimeID, long stuClassID) = SeedEnrolment(2287003, "考勤打印班", "钢琴", 1, "一号教室", "2026-03-02", "第一课", "2026-03-02 08:00:00", "2026-03-02 09:30:00", "考勤打印生");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // Opens the roll call of the seeded session and marks the student present.
            c.Get("Class/Attend.aspx?ClassID=2287003&LessonTimeID=" + lessonTimeID);
            RollCall(c, stuClassID, "1");
            // 点名页与学员的上课记录每条考勤都有“打印”，以页面注册的考勤单打印询问（swq.JScript.Print_Confirm）打开考勤单
            string call = "__mt_printConfirm(" + site.Sql("select AttendID from Attend where StuClassID = " + stuClassID) + ")";
            // The prompt function must be defined on the page for the print link to work.
            Assert.Contains("function __mt_printConfirm(id)", c.Body);
            // The call passes the new attendance's AttendID.
            Assert.Contains(call, c.Body);
            // The student's lesson history page must carry the same call for the same attendance.
            c.Get("Register/StuLessons.aspx?StudentID=" + site.Sql("select StudentID from StuClass where StuClassID = " + stuClassID));
            Assert.Contains(call, c.Body);
        }

        [Fact]
        public void Comment_page_shows_the_late_count_taken_at_the_roll_call()
        {
            (long lessonTimeID, long stuClassID) = SeedEnrolment(20260019, "迟到班", "钢琴", 1, "", "2026-03-02", "第一课", "2026-03-02 08:00:00", "2026-03-02 09:30:00", "迟到生");
            // The page client calls the seeded session with one student.
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/Attend.aspx?ClassID=20260019&LessonTimeID=" + lessonTimeID);
            // State 2 is counted as late.
            RollCall(c, stuClassID, "2");
            c.Get("Teacher/PostOpinion.aspx?StuClassID=" + stuClassID);
            // The pattern accepts the value before or after the id attribute, so attribute order
            // does not matter.
            Assert.Matches("id=\"tbxLateCount\"[^>]*value=\"1\"|value=\"1\"[^>]*id=\"tbxLateCount\"", c.Body);
        }

        [Fact]
        public void Class_report_shows_the_students_average_lessons_as_the_decimal_it_scores()
        {
            // A class with one student and no sessions.
            SeedEnrolment(21970002, "报告半课时班", "钢琴", 0, "", "2026-03-02", student: "报告生");
            // 10.5 lessons bought for a 10-lesson class.
            site.Sql("update StuClass set Lessons = 10.5 where ClassID = 21970002");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 课时完成率：学员平均 10.5 课时（班级 10 课时），如质量分数所用，不取整为 10
            c.Get("Class/ClassReport.aspx?ClassID=21970002");
            // The page prints the average as 10.5 before /10, not rounded down to 10.
            Assert.Contains("10.5</span>/10%", c.Body);
        }

        [Fact]
        public void Teacher_comment_page_shows_the_lessons_taken_as_the_decimal_they_are()
        {
            (long lessonTimeID, long stuClassID) = SeedEnrolment(21770001, "进度班", "钢琴", 1, "", "2026-03-02", "第一课", "2026-03-02 08:00:00", "2026-03-02 09:30:00", "进度生");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/Attend.aspx?ClassID=21770001&LessonTimeID=" + lessonTimeID);
            // Only the fields the handler reads are posted, with 2.5 lessons charged.
            c.Post(new Dictionary<string, string> { { "lbxStudents", stuClassID.ToString() }, { "ddlAtStateID", "1" }, { "tbxLessons", "2.5" }, { "tbxSubject", "第一课" }, { "btnExe", "点 名" } });
            // CourseProgress is written by the background count, so the test waits until it is no
            // longer 0.
            Queued(() => Convert.ToDecimal(site.Sql("select CourseProgress from StuClass where StuClassID = " + stuClassID)) == 0);
            // 上了 2.5 课时（10 课时中），出勤率 25.00，不取整为 2 课时
            c.Get("Teacher/PostOpinion.aspx?StuClassID=" + stuClassID);
            // 2.5 of 10 lessons is 25.00 percent; rounding to 2 lessons would give 20.00.
            Assert.Matches("value=\"25.00\"[^>]*id=\"tbxAttendance\"", c.Body);
        }

        [Fact]
        public void Deleting_a_late_or_early_leave_attendance_takes_back_only_the_lessons()
        {
            (long lessonTimeID, long stuClassID) = SeedEnrolment(21150010, "撤销班", "钢琴", 1, "", "2026-03-02", "第一课", "2026-03-02 08:00:00", "2026-03-02 09:30:00", "撤销生");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/Attend.aspx?ClassID=21150010&LessonTimeID=" + lessonTimeID);
            // 迟到（2）与早退（3）点名时都记入课时进度，删除时也只减课时进度：补课数不动，早退的删除不出错
            foreach (string state in new[] { "2", "3" })
            {
                RollCall(c, stuClassID, state);
                // Delete$0 removes the first and only attendance row.
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Delete$0" } });
                // After each delete no attendance is left for the enrolment.
                Assert.Equal(0L, site.Sql("select count(*) from Attend where StuClassID = " + stuClassID));
                // BLessons stays 0 after both the late and the early-leave delete.
                Assert.Equal(0m, Convert.ToDecimal(site.Sql("select BLessons from StuClass where StuClassID = " + stuClassID)));
            }
        }

        [Fact]
        public void Leave_edited_to_present_gives_the_student_the_lesson_as_last_attended()
        {
            (long lessonTimeID, long stuClassID) = SeedEnrolment(21150011, "改考勤班", "钢琴", 1, "", "2026-03-02", "第一课", "2026-03-02 08:00:00", "2026-03-02 09:30:00", "改考勤生");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/Attend.aspx?ClassID=21150011&LessonTimeID=" + lessonTimeID);
            // State 5 is leave; the attendance is then edited to present.
            RollCall(c, stuClassID, "5");
            // 唯一的考勤由请假改为正常：这节课成为已上的课，也就是学员最近上课的日期
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$0" } });
            // ctl00 in the edit row is the row's update link; the post sets state 1 and 2 lessons.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$ctl00" }, { "__EVENTARGUMENT", "" }, { "GridView1$ctl02$ddlAtStateID", "1" }, { "GridView1$ctl02$tbxCurrentLessons", "2" }, { "GridView1$ctl02$tbxRemark", "" } });
            // The attendance is now present.
            Assert.Equal(1L, site.Sql("select count(*) from Attend where AtStateID = 1 and StuClassID = " + stuClassID));
            // LastAttendDate takes the session's start, 08:00 on the lesson day.
            Assert.Equal(new DateTime(2026, 3, 2, 8, 0, 0), Convert.ToDateTime(site.Sql("select LastAttendDate from StuClass where StuClassID = " + stuClassID)));
        }

        [Fact]
        public void Leave_taken_at_the_roll_call_is_counted_as_leave_lessons_by_the_background_count()
        {
            (long lessonTimeID, long stuClassID) = SeedEnrolment(21260001, "请假计数班", "钢琴", 1, "", "2026-03-02", "第一课", "2026-03-02 08:00:00", "2026-03-02 09:30:00", "请假计数生");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/Attend.aspx?ClassID=21260001&LessonTimeID=" + lessonTimeID);
            // The student is marked on leave for the 2-lesson session.
            RollCall(c, stuClassID, "5");
            // 异步计数（默认开）每 5 秒处理队列：记下请假次数时也记下请假课时（学员自助请假按它限数，评语页的缺课数读它）
            Queued(() => Convert.ToInt64(site.Sql("select LeaveCount from StuClass where StuClassID = " + stuClassID)) == 0);
            c.Get("Register/PostOpinion.aspx?StuClassID=" + stuClassID);
            // The comment page shows the 2 leave lessons in tbxKLessons.
            Assert.Contains("value=\"2\" name=\"tbxKLessons\"", c.Body);
        }

        [Fact]
        public void Desk_leave_is_taken_at_the_roll_call_and_not_counted_as_lessons_taken()
        {
            (long lessonTimeID, long stuClassID) = SeedEnrolment(21490001, "请假班", "钢琴", 0, "", "2026-03-02", "第一课", "2026-03-04 08:00:00", "2026-03-04 09:30:00", "前台请假生");
            string studentID = site.Sql("select StudentID from StuClass where StuClassID = " + stuClassID).ToString();
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // Opens the leave form for the seeded student.
            c.Get("Register/PostLeave.aspx?StudentID=" + studentID);
            // The leave runs from the day before the session to the day after, so it covers the
            // session's day.
            c.Post(new Dictionary<string, string> { { "tbxStudentID", studentID }, { "tbxStudentName", "前台请假生" }, { "tbxStartDate", "2026-03-03" }, { "tbxEndDate", "2026-03-05" }, { "tbxRemark", "生病" }, { "ddlSchool", "1" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" } });
            c.Get("Class/Attend.aspx?ClassID=21490001&LessonTimeID=" + lessonTimeID);
            // The roll call posts state 1, yet the leave must win.
            RollCall(c, stuClassID, "1");
            // The saved attendance is leave (5) and carries the leave's remark.
            Assert.Equal(1L, site.Sql("select count(*) from Attend where AtStateID = 5 and Remark = '生病' and StuClassID = " + stuClassID));
            // 后台计数（异步，默认开）与同步计数一样：请假的课时记为请假课时，不算已上
            Queued(() => Convert.ToInt64(site.Sql("select LeaveCount from StuClass where StuClassID = " + stuClassID)) == 0);
            // The class student list shows the counts after the background count has run.
            c.Get("Teacher/ClassStudents.aspx?ClassID=21490001");
            // Whitespace is stripped from the body; after the student's name any three cells may
            // follow, then cells holding 10 and 0.
            Assert.Matches("前台请假生</a></td>(<td>[^<]*</td>){3}<td>10</td><td>0</td>", Regex.Replace(c.Body, "\\s+", ""));
        }

        [Fact]
        public void Make_up_lesson_taken_is_counted_as_make_up_lessons_by_the_background_count()
        {
            // A class with one student and no sessions; only the enrolment ID is kept.
            long stuClassID = SeedEnrolment(21490002, "补课计数班", "钢琴", 0, "一号教室", "2026-03-02", student: "补课生").StuClassID;
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/PostLessonTime.aspx?ClassID=21490002");
            // LessonType 0 is a make-up session; with no period chosen, the times come from the
            // start and end text boxes.
            c.Post(new Dictionary<string, string> { { "tbxSubject", "补一课" }, { "tbxStartDate", "2026-03-06" }, { "ddlPeriodTime", "请选择" }, { "tbxStartTime", "08:00" }, { "tbxEndTime", "09:30" }, { "tbxLessons", "2" }, { "rblLessonType", "0" }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", site.Sql("select ClassroomID from Class where ClassID = 21490002").ToString() }, { "tbxRemark", "" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            // The make-up session is found by its LessonType, since the class has no other
            // session.
            c.Get("Class/Attend.aspx?ClassID=21490002&LessonTimeID=" + site.Sql("select LessonTimeID from LessonTime where ClassID = 21490002 and LessonType = 0"));
            RollCall(c, stuClassID, "1");
            // 后台计数（异步，默认开）与同步计数一样记下补课课时，评语页读它
            Queued(() => Convert.ToInt64(site.Sql("select MakeUpCount from StuClass where StuClassID = " + stuClassID)) == 0);
            c.Get("Register/PostOpinion.aspx?StuClassID=" + stuClassID);
            // The comment page shows the 2 make-up lessons in tbxBLessons.
            Assert.Contains("value=\"2\" name=\"tbxBLessons\"", c.Body);
        }

        [Fact]
        public void Lesson_list_hides_the_edit_link_of_a_held_lesson_from_staff_who_may_edit_only_lessons_not_held()
        {
            // The first class's session is marked held with LeStateID 1.
            long held = SeedEnrolment(21490003, "调课权限班", "钢琴", 0, "一号教室", "2026-03-02", "已上", "2026-03-02 08:00:00", "2026-03-02 09:30:00").LessonTimeID;
            site.Sql("update LessonTime set LeStateID = 1 where LessonTimeID = " + held);
            // The second seed only makes a session; it is moved into the first class below.
            long open = SeedEnrolment(21490004, "调课权限班2", "钢琴", 0, "一号教室", "2026-03-02", "未上", "2026-03-04 08:00:00", "2026-03-04 09:30:00").LessonTimeID;
            // The first class now has one held and one open session.
            site.Sql("update LessonTime set ClassID = 21490003 where LessonTimeID = " + open);
            // 排课专员：班级浏览、编辑未上课排课，没有编辑已上课排课
            site.Member("pk149", 3, 6, 80, 89);
            // The new member signs in with the password set when it was made.
            SiteClient c = new SiteClient(site);
            c.Login("pk149", "pw1");
            c.Get("Class/LessonTime.aspx?ClassID=21490003");
            // The link's query string is HTML-encoded in the markup, so & appears as &amp;.
            Assert.Contains("PostLessonTime.aspx?LessonTimeID=" + open + "&amp;ClassID=21490003", c.Body);
            // The held session's edit link must not appear at all.
            Assert.DoesNotContain("PostLessonTime.aspx?LessonTimeID=" + held + "&amp;", c.Body);
        }

        [Fact]
        public void Deleting_an_attended_lesson_takes_it_from_the_students_last_attended_date()
        {
            (long lessonTimeID, long stuClassID) = SeedEnrolment(21530002, "删课班", "钢琴", 0, "一号教室", "2026-03-02", "第一课", "2026-03-02 08:00:00", "2026-03-02 09:30:00", "删课生");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/Attend.aspx?ClassID=21530002&LessonTimeID=" + lessonTimeID);
            // Marks the student present in the session about to be deleted.
            RollCall(c, stuClassID, "1");
            // The test waits until the background count has set LastAttendDate, so the delete
            // below undoes a date that was really set.
            Queued(() => site.Sql("select LastAttendDate from StuClass where StuClassID = " + stuClassID) is DBNull);
            // 在班级的课次列表删去这节已点名的课：学员不再有上过的课
            c.Get("Class/LessonTime.aspx?ClassID=21530002");
            // Delete$0 deletes the class's only session from the session list.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Delete$0" } });
            Assert.Equal(0L, site.Sql("select count(*) from LessonTime where ClassID = 21530002"));
            // With no attended session left, LastAttendDate goes back to NULL.
            Assert.IsType<DBNull>(site.Sql("select LastAttendDate from StuClass where StuClassID = " + stuClassID));
        }

        [Fact]
        public void Attend_page_marks_a_student_whose_lessons_are_used_up()
        {
            // 按课时计（QType 1）的选班，10 课时已上完
            long lessonTimeID = SeedEnrolment(20260006, "钢琴6班", "钢琴", 1, "", "2026-03-02", "第一课", "2026-03-09 08:00:00", "2026-03-09 09:30:00", "周七", 10).LessonTimeID;

            // This enrolment's progress equals its 10 bought lessons, so nothing is left.
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/Attend.aspx?ClassID=20260006&LessonTimeID=" + lessonTimeID);
            // By default the roll list leaves out a student with no lessons left.
            Assert.DoesNotContain("周七", c.Body);
            // Ticking cbxShowAll through its own event target lists every enrolment.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "cbxShowAll" }, { "__EVENTARGUMENT", "" }, { "cbxShowAll", "on" }, { "ddlAtStateID", "1" }, { "tbxLessons", "2" }, { "tbxRemark", "" }, { "tbxSubject", "第一课" }, { "tbxVideoUrl", "" }, { "tbxCourseRemark", "" } });
            // “显示全部”的名单簿（列表框）中姓名后以纯文本标出课时不足
            Assert.Contains("周七(课时不足)</option>", c.Body);
        }

        [Fact]
        public void Attendance_list_shows_by_default_the_students_with_lessons_left()
        {
            // 2 of 10 lessons are used, and the enrolment date lies before the session.
            SeedEnrolment(20260007, "钢琴7班", "钢琴", 0, "一号教室", "2026-07-01", "第一课", "2026-07-06 08:00:00", "2026-07-06 09:30:00", "吴八", 2, "2026-07-01");
            // One present attendance of 2 lessons for the seeded session and enrolment.
            site.Sql("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons) values ((select max(LessonTimeID) from LessonTime), (select max(StuClassID) from StuClass), 1, 2)");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 学员考勤默认只列课程“未上完”（已上 2 / 共 10 课时）的学员
            c.Get("Attend/StuSignIn.aspx?DateAndTime=2026-07-06");
            // The state filter opens on option 1 by default.
            Assert.Contains("<option selected=\"selected\" value=\"1\">未上完</option>", c.Body);
            Assert.Contains("吴八", c.Body);
            // LessonState 3 is another filter choice; under it the student is left out.
            c.Get("Attend/StuSignIn.aspx?DateAndTime=2026-07-06&LessonState=3");
            Assert.DoesNotContain("吴八", c.Body);
        }

        [Fact]
        public void Teacher_timetable_opens_the_roll_call_as_the_teacher()
        {
            // One session on the teacher timetable's day.
            SeedEnrolment(20260008, "钢琴8班", "钢琴", 0, "一号教室", "2026-08-01", "第一课", "2026-08-05 08:00:00", "2026-08-05 09:30:00");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The teacher timetable links each session to the class control panel.
            c.Get("Teacher/TeacherTime.aspx?DateAndTime=2026-08-05");
            // 老师课表的课链到班级控制面板（module=3 为老师），面板先开点名
            c.Get("Teacher/" + WebUtility.HtmlDecode(Regex.Match(c.Body, "href=\"(\\.\\./class/ClassControlPanel\\.aspx[^\"]+)\"").Groups[1].Value));
            // The panel's title shows the teacher view.
            Assert.Contains("钢琴8班-控制面板(老师)", c.Body);
            // The panel frames the roll call first; its src is decoded and taken relative to the
            // Class folder.
            c.Get("Class/" + WebUtility.HtmlDecode(Regex.Match(c.Body, "src=\"(Attend\\.aspx[^\"]+)\"").Groups[1].Value));
            Assert.Contains("上课点名-教师", c.Body);
        }

        [Fact]
        public void Teacher_takes_the_roll_call_of_yesterdays_lesson()
        {
            // 老师在点名页给昨天的课点名：未设补考勤天数（HandAttendDays）时不限天数（首版：负数为无限制）
            site.Member("js280", 2, 0, 45, 50, 53);
            // The session is on yesterday by the machine clock, so the test runs the same on any
            // day.
            string day = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            SeedEnrolment(2280001, "补点名班", "钢琴", 0, "一号教室", "2026-03-02");
            // The new member becomes the class's teacher, so the roll call is for the teacher's
            // own class.
            site.Sql("update Class set TeacherID = (select UserID from Users where UserName = 'js280') where ClassID = 2280001");
            // The session and the enrolment below use fixed IDs, so the roll call can be opened
            // and posted without lookups.
            site.Sql("insert into LessonTime (LessonTimeID, ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, ClassroomID) values (2280001, 2280001, '第一课', '" + day + " 08:00:00', '" + day + " 09:30:00', 2, 1, 1, '系统管理员', 0)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName) values (2280001, '补点名生', 1, '总校')");
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (2280001, 2280001, '补点名生', 2280001, '补点名班', 1, 10, 1, '2026-03-01', 1, '总校')");
            SiteClient c = new SiteClient(site);
            c.Login("js280", "pw1");
            // module=3 opens the teacher's roll call.
            c.Get("Class/Attend.aspx?module=3&ClassID=2280001&LessonTimeID=2280001");
            // The button is rendered only when the roll may be taken.
            Assert.Contains("<input type=\"submit\" name=\"btnExe\" value=\"点 名\" id=\"btnExe\" />", c.Body);
            // Marks the enrolment present.
            RollCall(c, 2280001, "1");
            Assert.Equal(1L, site.Sql("select count(*) from Attend where StuClassID = 2280001"));
        }

        [Fact]
        public void Teacher_editing_a_wallet_paid_attendance_charges_the_lessons_of_the_row()
        {
            // 老师（只有老师工作台的查看班级、给自己学员考勤、编辑学员考勤）在点名页把从钱包扣费的考勤改为 1 课时：课价与钱包扣款按该行的课时乘单价
            site.Member("js198", 2, 0, 45, 50, 53);
            // The session is today by the machine clock.
            string day = DateTime.Today.ToString("yyyy-MM-dd");
            SeedEnrolment(21980001, "钱包考勤班", "钢琴", 0, "一号教室", "2026-03-02");
            site.Sql("update Class set TeacherID = (select UserID from Users where UserName = 'js198') where ClassID = 21980001");
            site.Sql("insert into LessonTime (LessonTimeID, ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, ClassroomID) values (21980001, 21980001, '第一课', '" + day + " 08:00:00', '" + day + " 09:30:00', 2, 1, 1, '系统管理员', 0)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, AvailableMoney) values (21980001, '钱包考勤生', 1, '总校', 1000)");
            // The enrolment costs 100 per lesson and is paid from the wallet.
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, Lessons, UnitPrice, QType, DateAndTime, SchoolID, SchoolName) values (21980001, 21980001, '钱包考勤生', 21980001, '钱包考勤班', 1, 10, 100, 1, '2026-03-01', 1, '总校')");
            // The wallet is topped up with 1000, enough for the roll call.
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMoney, DateAndTime) values (21980001, '钱包考勤生', 1, '交费', 1, 1000, '2026-03-01')");
            SiteClient c = new SiteClient(site);
            c.Login("js198", "pw1");
            c.Get("Class/Attend.aspx?module=3&ClassID=21980001&LessonTimeID=21980001");
            // The roll call charges the session's 2 lessons from the wallet.
            RollCall(c, 21980001, "1");
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$0" } });
            // The edit sets the row to 1 lesson while keeping state 1.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$ctl00" }, { "__EVENTARGUMENT", "" }, { "GridView1$ctl02$ddlAtStateID", "1" }, { "GridView1$ctl02$tbxCurrentLessons", "1" }, { "GridView1$ctl02$tbxRemark", "" } });
            // 1 lesson × 100 per lesson = 100; %g prints both numbers without trailing zeros.
            Assert.Equal("1|100", site.Sql("select printf('%g|%g', Lessons, Price) from Attend where StuClassID = 21980001"));
            // The payment linked to the attendance takes 100 from the wallet.
            Assert.Equal(-100m, Convert.ToDecimal(site.Sql("select PayMoney from Payment where PaymentID = (select PaymentID from Attend where StuClassID = 21980001)")));
        }

        [Fact]
        public void Class_control_panel_without_module_opens_its_pages_for_affairs()
        {
            // A class with classroom one and no sessions or students.
            SeedEnrolment(20260010, "钢琴10班", "钢琴", 0, "一号教室", "2026-10-01");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 课表等教务页打开面板时不带 module（面板的脚本按 1 即教务），页签与首页同样按教务打开
            c.Get("Class/ClassControlPanel.aspx?ClassID=20260010");
            // The panel's frame page is read from its src and opened relative to the Class folder.
            c.Get("Class/" + WebUtility.HtmlDecode(Regex.Match(c.Body, "src=\"(Class\\.aspx[^\"]+)\"").Groups[1].Value));
            // With no module the pages open for affairs.
            Assert.Contains("班级信息-教务", c.Body);
        }

        [Fact]
        public void Teacher_class_list_opens_the_lessons_to_take_the_roll()
        {
            // The session's subject is unique, so it can be found in the teacher's list.
            long lessonTimeID = SeedEnrolment(20260009, "钢琴9班", "钢琴", 0, "一号教室", "2026-09-01", "九班第一课", "2026-09-02 08:00:00", "2026-09-02 09:30:00").LessonTimeID;

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The class list holds a roll-call link for each class.
            c.Get("Teacher/ClassList.aspx");
            // “我的班级”的“点名”到老师自己的排课（Teacher/LessonTime.aspx），每节课链到老师的点名
            c.Get("Teacher/" + WebUtility.HtmlDecode(Regex.Match(c.Body, "href=\"([^\"]+ClassID=20260009)\">点名<").Groups[1].Value));
            Assert.Contains("九班第一课", c.Body);
            // Each session links to the roll call with module=3; & is HTML-encoded in the markup.
            Assert.Contains("../Class/Attend.aspx?module=3&amp;ClassID=20260009&amp;LessonTimeID=" + lessonTimeID, c.Body);
        }

        [Fact]
        public void Week_timetable_shows_the_lessons_of_the_week()
        {
            // A session from 14:00 to 15:30 in classroom two.
            SeedEnrolment(20260003, "美术3班", "美术", 1, "二号教室", "2026-04-01", "素描", "2026-04-08 14:00:00", "2026-04-08 15:30:00");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The week around the chosen Wednesday contains the session.
            c.Get("Class/LessonTable.aspx?SchoolID=1&DateAndTime=2026-04-08");
            Assert.Contains("周三(04-08)", c.Body);
            Assert.Contains("14:00~15:30", c.Body);
            Assert.Contains("美术3班", c.Body);
            Assert.Contains("二号教室", c.Body);
            // 下一周没有这节课
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "" }, { "ddlSchool", "1" }, { "tbxDateAndTime", "2026-04-08" }, { "ddlWeekStart", "2" }, { "btnDown", "下一周" } });
            // The week shown moves seven days on; the session is not in it.
            Assert.Contains("周三(04-15)", c.Body);
            Assert.DoesNotContain("美术3班", c.Body);
        }

        [Fact]
        public void Week_timetable_export_keeps_a_lesson_of_one_and_a_half_lessons()
        {
            // The session's lessons are changed to 1.5 after seeding.
            long lt = SeedEnrolment(21310001, "钢琴半课班", "钢琴", 0, "一号教室", "2026-09-01", "半课", "2026-09-09 08:00:00", "2026-09-09 09:30:00").LessonTimeID;
            site.Sql("update LessonTime set Lessons = 1.5 where LessonTimeID = " + lt);
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/LessonTable.aspx?SchoolID=1&DateAndTime=2026-09-09");
            // Posting the export button writes the workbook to the site's Temp folder.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "1" }, { "tbxDateAndTime", "2026-09-09" }, { "ddlWeekStart", "2" }, { "btnExportExcel", "导出 Excel" } });
            // 导出的工作簿先存到站点 Temp 目录：“本次课时”为 1.5，不取整
            using (FileStream f = File.OpenRead(SiteFixture.Src("Temp", "LessonTable.xls")))
            {
                // The second row of the first sheet holds the seeded session.
                NPOI.SS.UserModel.IRow row = new NPOI.HSSF.UserModel.HSSFWorkbook(f).GetSheetAt(0).GetRow(1);
                // Cell 4 is the subject.
                Assert.Equal("半课", row.GetCell(4).StringCellValue);
                // Cell 7 is the session's lessons, 1.5.
                Assert.Equal(1.5, row.GetCell(7).NumericCellValue);
            }
        }

        [Fact]
        public void Week_timetable_export_has_columns_of_the_width_the_page_gives_in_points()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/LessonTable.aspx?SchoolID=1&DateAndTime=2031-03-05");
            // An empty week still exports a workbook whose column widths come from the page.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "1" }, { "tbxDateAndTime", "2031-03-05" }, { "ddlWeekStart", "2" }, { "btnExportExcel", "导出 Excel" } });
            // 页面给的列宽 54 是磅（查询页导出模板的 ss:DefaultColumnWidth），约 10 个字符宽，不是 54 个字符
            using (FileStream f = File.OpenRead(SiteFixture.Src("Temp", "LessonTable.xls")))
            {
                // NPOI gives widths in 1/256 of a character, so the range allows 9 to 11
                // characters; 54 points is about 10 characters, while 54 characters would be 54 ×
                // 256.
                Assert.InRange(new NPOI.HSSF.UserModel.HSSFWorkbook(f).GetSheetAt(0).GetColumnWidth(2), 9 * 256, 11 * 256);
            }
        }

        [Fact]
        public void Lesson_calendar_shows_a_first_of_the_month_that_falls_on_a_sunday()
        {
            // The session is on the first of the month, a Sunday.
            SeedEnrolment(20260017, "钢琴17班", "钢琴", 0, "一号教室", "2026-10-01", "周日课", "2026-11-01 10:00:00", "2026-11-01 11:30:00");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 2026 年 11 月 1 日是周日：课表日历首行的周日格有当天的课
            Assert.Matches("calendar_day_lesson'[^>]*>1<", c.Get("Tools/LessonTable.aspx?DateAndTime=2026-11-15"));
        }

        [Fact]
        public void Week_timetable_of_a_Sunday_is_the_week_that_Sunday_ends()
        {
            // 周一开始的课表：选周日（2026-07-12）看的是 07-06 起的那一周，周一的课在内
            SeedEnrolment(20260018, "围棋18班", "围棋", 1, "二号教室", "2026-07-01", "布局", "2026-07-06 10:00:00", "2026-07-06 11:30:00");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The week start is Monday, so a chosen Sunday is the last day of its week and the
            // Monday six days before is in it.
            c.Get("Class/LessonTable.aspx?SchoolID=1&DateAndTime=2026-07-12");
            Assert.Contains("周日(07-12)", c.Body);
            Assert.Contains("围棋18班", c.Body);
        }

        [Fact]
        public void Teachers_week_table_tool_starting_on_Monday_shows_for_a_Sunday_the_week_that_Sunday_ends()
        {
            // 周一开始的一周里，周日是最后一天：选周日（2031-06-15）看的是 06-09 起的那一周，周一的课在内
            SeedEnrolment(21830001, "工具课表班", "钢琴", 1, "一号教室", "2031-06-01", "周一课", "2031-06-09 10:00:00", "2031-06-09 11:30:00");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Tools/LessonTeacherTable.aspx?SchoolID=1&DateAndTime=2031-06-15");
            // ddlWeekStart is posted as the event target with value 2, so the page redraws with
            // weeks starting on Monday.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "1" }, { "tbxDateAndTime", "2031-06-15" }, { "ddlTeacher", "0" }, { "ddlWeekStart", "2" }, { "__EVENTTARGET", "ddlWeekStart" } });
            Assert.Contains("周日(06-15)", c.Body);
            Assert.Contains("工具课表班", c.Body);
        }

        [Fact]
        public void Teacher_and_classroom_week_tables_give_each_teacher_and_classroom_one_row()
        {
            // 系统管理员在一号教室的两节课之间，另一位老师在二号教室上一节：两张课表仍各是一行
            SeedEnrolment(21530001, "课表1班", "钢琴", 0, "一号教室", "2031-05-01", "一", "2031-05-05 08:00:00", "2031-05-05 09:30:00");
            // A second teacher's session in classroom two falls on the day between the first
            // teacher's two sessions in classroom one.
            site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, ClassroomID) select 21530001, '二', '2031-05-06 08:00:00', '2031-05-06 09:30:00', 2, 1, 21530001, '甲老师', ClassroomID from Classroom where ClassroomName = '二号教室'");
            // The third session returns to the first teacher and classroom one.
            site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, ClassroomID) select 21530001, '三', '2031-05-07 08:00:00', '2031-05-07 09:30:00', 2, 1, 1, '系统管理员', ClassroomID from Classroom where ClassroomName = '一号教室'");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The teacher table must hold exactly one row for the first teacher.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(c.Get("Class/LessonTeacherTable.aspx?SchoolID=1&DateAndTime=2031-05-07"), "<td>系统管理员</td>"));
            // The classroom table must hold exactly one row for classroom one.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(c.Get("Class/LessonRoomTable.aspx?SchoolID=1&DateAndTime=2031-05-07"), "<td>一号教室</td>"));
        }

        [Fact]
        public void Month_table_by_classroom_gives_each_classroom_one_row()
        {
            // 一号教室的两节课之间二号教室有一节：按教室排的月课表一号教室仍是一行
            SeedEnrolment(21530003, "月表1班", "钢琴", 0, "一号教室", "2031-07-01", "一", "2031-07-01 08:00:00", "2031-07-01 09:30:00");
            // A session in classroom two falls between the two sessions in classroom one.
            site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, ClassroomID) select 21530003, '二', '2031-07-02 08:00:00', '2031-07-02 09:30:00', 2, 1, 1, '系统管理员', ClassroomID from Classroom where ClassroomName = '二号教室'");
            site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, ClassroomID) select 21530003, '三', '2031-07-03 08:00:00', '2031-07-03 09:30:00', 2, 1, 1, '系统管理员', ClassroomID from Classroom where ClassroomName = '一号教室'");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // SortType=0 orders the month table by classroom; classroom one appears once.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(c.Get("Class/LessonTable_Month.aspx?SchoolID=1&DateAndTime=2031-07-15&SortType=0"), "/>一号教室</td>"));
        }

        [Fact]
        public void Teacher_lesson_record_lists_and_deletes_the_class_lessons()
        {
            long classroomID = (long)site.Sql("select ClassroomID from Classroom where ClassroomName = '二号教室'");
            // ArrangeLessons starts at 4, the two sessions below at 2 lessons each.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, ClassroomID, ClassroomName, StartDate, Lessons, LessonMinute, ArrangeLessons, SchoolID, SchoolName) values (20260004, '书法4班', 0, '书法', 1, 1, '系统管理员', " + classroomID + ", '二号教室', '2026-05-01 00:00:00', 10, 45, 4, 1, '总校')");
            site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, ClassroomID) values (20260004, '楷书', '2026-05-04 10:00:00', '2026-05-04 11:30:00', 2, 1, 1, '系统管理员', " + classroomID + ")");
            site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, ClassroomID) values (20260004, '行书', '2026-05-11 10:00:00', '2026-05-11 11:30:00', 2, 1, 1, '系统管理员', " + classroomID + ")");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The teacher's lesson record lists both sessions.
            c.Get("Teacher/LessonDegree.aspx?ClassID=20260004");
            // Each row shows the date, the start and end times, and the weekday.
            Assert.Contains("2026-05-04 10:00-11:30 周一", c.Body);
            Assert.Contains("行书", c.Body);
            // Delete$1 deletes the second row, the later session.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Delete$1" } });

            // Only the earlier session is left.
            Assert.Equal(1L, site.Sql("select count(*) from LessonTime where ClassID = 20260004"));
            Assert.Equal("楷书", site.Sql("select Subject from LessonTime where ClassID = 20260004"));
            Assert.DoesNotContain("行书", c.Body);
            // 删除后重算班级已排课时
            Assert.Equal("2", Convert.ToString(site.Sql("select ArrangeLessons from Class where ClassID = 20260004")));
        }

        [Fact]
        public void Teacher_added_lesson_over_the_class_lessons_is_refused()
        {
            long classroomID = (long)site.Sql("select ClassroomID from Classroom where ClassroomName = '二号教室'");
            // ArrangeLessons starts at 2 of the class's 10 lessons.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, ClassroomID, ClassroomName, StartDate, Lessons, LessonMinute, ArrangeLessons, SchoolID, SchoolName) values (21770003, '超排班', 0, '书法', 1, 1, '系统管理员', " + classroomID + ", '二号教室', '2026-05-01 00:00:00', 10, 45, 2, 1, '总校')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Teacher/LessonDegree.aspx?ClassID=21770003");
            // This button opens the form for one added session.
            c.Post(new Dictionary<string, string> { { "btnAddOneLessonDegree", "补充排课" } });
            // 已排 2 课时，再排 9 课时超过班级的 10 课时：提示且不保存
            c.Post(new Dictionary<string, string> { { "tbxSubject", "超排" }, { "tbxStartDate", "2026-05-04" }, { "tbxStartTime", "08:00" }, { "tbxEndTime", "09:30" }, { "ddlLessons", "9" }, { "rblLessonType", "1" }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", classroomID.ToString() }, { "tbxRemark", "" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            // The page warns that the lessons would be exceeded.
            Assert.Contains("不得超课时排课。", c.Body);
            // No session is saved.
            Assert.Equal(0L, site.Sql("select count(*) from LessonTime where ClassID = 21770003"));
        }

        [Fact]
        public void Arrange_list_deletes_a_class_with_no_students_and_refuses_one_with_a_student()
        {
            // The first class has a session and no students.
            SeedEnrolment(21010001, "删班甲", "书法", 0, "一号教室", "2026-06-01", "一课", "2026-06-01 08:00:00", "2026-06-01 09:30:00");
            // The second class has one student and no session.
            SeedEnrolment(21010002, "删班乙", "书法", 0, "一号教室", "2026-06-01", student: "删班生");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // ctl02 is the first grid row; each list below is filtered to one class, so it holds
            // that class.
            var delete = new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$lbnDelete" } };

            // 没有学员的班连同排课一起删掉
            c.Get("Class/ArrangeCourse.aspx?ClassName=" + Uri.EscapeDataString("删班甲"));
            c.Post(delete);
            // The class row is deleted.
            Assert.Equal(0L, site.Sql("select count(*) from Class where ClassID = 21010001"));
            // Its sessions are deleted with it.
            Assert.Equal(0L, site.Sql("select count(*) from LessonTime where ClassID = 21010001"));

            c.Get("Class/ArrangeCourse.aspx?ClassName=" + Uri.EscapeDataString("删班乙"));
            // The class with a student is refused: the post throws with the page's message.
            Exception ex = Assert.ThrowsAny<Exception>(() => c.Post(delete));
            Assert.Contains("该班级已有学员选班，不能删除。", ex.Message);
            // The class is still there.
            Assert.Equal(1L, site.Sql("select count(*) from Class where ClassID = 21010002"));
        }

        [Fact]
        public void Order_chosen_on_the_arrange_page_is_the_same_order_on_the_class_list()
        {
            // 排课页与班级列表共用排序 Cookie（ClassList_Order）：在排课页选“开班日期”，班级列表也按开课日期
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/ArrangeCourse.aspx");
            // The option's value is read from the page, so the test does not depend on the order
            // numbers.
            string byDate = Regex.Match(c.Body, "<option[^>]*value=\"(\\d)\">开班日期</option>").Groups[1].Value;
            // Choosing it through the event target stores the order in the cookie.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlOrderMode" }, { "ddlOrderMode", byDate } });
            // The same client carries the cookie to the class list, which opens on its order by
            // start date.
            Assert.Contains("<option selected=\"selected\" value=\"1\">按开课日期</option>", c.Get("Register/ClassList.aspx"));
        }

        [Fact]
        public void Moving_a_student_back_to_a_former_class_puts_the_student_on_its_roll_again()
        {
            // 集体转班转回曾在的班：原选班（转班态 3）续上转来的课时并回到正常态，班级人数随之
            site.Sql("insert into Course (CourseID, CourseName, UnitID, UnitName, Lessons, Price) values (21360001, '转班课', 1, '课时', 10, 1000)");
            foreach (int id in new[] { 21360001, 21360002 })
            {
                site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, SchoolID, SchoolName, StartDate, Lessons) values (" + id + ", '转班" + id + "', 21360001, '转班课', 0, 1, '总校', '2026-12-01', 10)");
                // In the first class the enrolment is in state 3 with 0 lessons; in the second it
                // is in state 1 with 10 lessons at 100 each.
                site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (" + id + ", 21360001, '转回生', " + id + ", '转班" + id + "', " + (id == 21360001 ? 3 : 1) + ", 100, " + (id == 21360001 ? 0 : 10) + ", 1, '2026-12-01', 1, '总校')");
            }
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName) values (21360001, '转回生', 1, '总校')");
            // The second class's enrolment is linked to a bill item of 10 lessons at 100.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName, ServiceID) values (21360001, 21360002, '转班21360002', 1, 1, 100, 10, 1, '课时', 21360002)");
            // LastBillItemID points at that bill item.
            site.Sql("update StuClass set LastBillItemID = (select max(BillItemID) from BillItem) where StuClassID = 21360002");
            // 充值 1000 元、买课扣 1000 元：转班退回钱包的课时费再开单买入转去的班
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMethodName, PayMoney, DateAndTime) values (21360001, '转回生', 1, '充值', 1, '现金', 1000, '2026-12-01'), (21360001, '转回生', 5, '业务扣费', 2, '钱包', -1000, '2026-12-01')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The move page opens from the class the student is in now.
            c.Get("Class/CollChangeClass.aspx?ClassID=21360002");
            // Choosing the former class through its event target lists it as the target.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlClass" }, { "ddlClass", "21360001" } });
            // The student's enrolment is moved with the move button.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "ddlClass", "21360001" }, { "lbxSelected", "21360002" }, { "btnAddStudent", "转班 >>" } });
            // The old enrolment is back in state 1 with the 10 moved lessons; cast drops the
            // fraction so the text compares as 1|10.
            Assert.Equal("1|10", site.Sql("select ScStateID || '|' || cast(Lessons as integer) from StuClass where StuClassID = 21360001"));
            // StuCount of the former class counts the student again.
            Assert.Equal(1L, Convert.ToInt64(site.Sql("select StuCount from Class where ClassID = 21360001")));
        }

        [Fact]
        public void Post_lesson_page_adds_one_lesson_to_the_class()
        {
            // A class with no classroom, lessons or students.
            SeedEnrolment(20260005, "舞蹈5班", "舞蹈", 1, "", "2026-06-01");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/PostLessonTime.aspx?ClassID=20260005");
            // The form shows the class's 45 minutes per lesson.
            Assert.Contains("【45分钟/课时】", c.Body);
            // With no period chosen, the session runs from 18:00 to 19:30 in classroom 1, worth 2
            // lessons.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "" }, { "tbxSubject", "基本功" }, { "tbxStartDate", "2026-06-03" }, { "ddlPeriodTime", "请选择" }, { "tbxStartTime", "18:00" }, { "tbxEndTime", "19:30" }, { "tbxLessons", "2" }, { "rblLessonType", "1" }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", "1" }, { "tbxRemark", "" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });

            // The session starts on the posted day at the posted time.
            Assert.Equal(new DateTime(2026, 6, 3, 18, 0, 0), Convert.ToDateTime(site.Sql("select StartDate from LessonTime where ClassID = 20260005 and Subject = '基本功'")));
            // ArrangeLessons becomes the new session's 2 lessons.
            Assert.Equal("2", Convert.ToString(site.Sql("select ArrangeLessons from Class where ClassID = 20260005")));
        }

        [Fact]
        public void Change_lessons_page_moves_the_ticked_lessons_of_the_day_and_deletes_empty_ones()
        {
            // Two sessions on the same day, one in each class.
            long moved = SeedEnrolment(20260013, "调课1班", "钢琴", 0, "一号教室", "2026-07-01", "调走", "2026-07-06 14:00:00", "2026-07-06 15:30:00").LessonTimeID;
            long dropped = SeedEnrolment(20260014, "调课2班", "钢琴", 0, "一号教室", "2026-07-01", "停课", "2026-07-06 16:00:00", "2026-07-06 17:30:00").LessonTimeID;

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The change page lists the sessions of the chosen day.
            c.Get("Class/ChangeLessons.aspx?StartDate=2026-07-06");
            Assert.Contains("调课2班", c.Body);
            // Mode 1 moves the ticked session to the target day.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "0" }, { "tbxStartDate", "2026-07-06" }, { "id", moved.ToString() }, { "rblMode", "1" }, { "tbxToDate", "2026-07-08" }, { "btnTo", "执 行" } });
            // Mode 0 with no target day deletes the ticked session.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "0" }, { "tbxStartDate", "2026-07-06" }, { "id", dropped.ToString() }, { "rblMode", "0" }, { "tbxToDate", "" }, { "btnTo", "执 行" } });

            // The session keeps its start and end times on the new day.
            Assert.Equal("2026-07-08 14:00:00|2026-07-08 15:30:00", site.Sql("select StartDate || '|' || EndDate from LessonTime where LessonTimeID = " + moved));
            // The deleted session is gone.
            Assert.Equal(0L, site.Sql("select count(*) from LessonTime where LessonTimeID = " + dropped));
        }

        [Fact]
        public void Change_lessons_button_asks_before_it_runs()
        {
            // 执行按钮的 OnClientClick 为 Rs.Messages.确定执行：return delete_confirm(this, 提示)，页面须定义它，才先询问
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/ChangeLessons.aspx?StartDate=2026-07-06");
            // The button's onclick returns the prompt's answer, so a cancelled prompt stops the
            // post.
            Assert.Contains("value=\"执 行\" onclick=\"javascript:return delete_confirm(this,", c.Body);
            // The page defines the function its button calls.
            Assert.Contains("function delete_confirm(", c.Body);
        }

        [Fact]
        public void Moving_an_attended_lesson_moves_the_students_last_attended_date()
        {
            (long lessonTimeID, long stuClassID) = SeedEnrolment(22120001, "移课班", "钢琴", 0, "一号教室", "2026-03-02", "第一课", "2026-03-02 08:00:00", "2026-03-02 09:30:00", "移课生");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/Attend.aspx?ClassID=22120001&LessonTimeID=" + lessonTimeID);
            // Marks the student present in the session to be moved.
            RollCall(c, stuClassID, "1");
            // The test waits until the background count has set LastAttendDate, so the move below
            // changes a date that was really set.
            Queued(() => site.Sql("select LastAttendDate from StuClass where StuClassID = " + stuClassID) is DBNull);
            // 在调课页把这节已点名的课改到 3 月 9 日：学员最近上课的日期随之改为 3 月 9 日
            c.Get("Class/ChangeLessons.aspx?StartDate=2026-03-02");
            // Mode 1 moves the session a week later.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "0" }, { "tbxStartDate", "2026-03-02" }, { "id", lessonTimeID.ToString() }, { "rblMode", "1" }, { "tbxToDate", "2026-03-09" }, { "btnTo", "执 行" } });
            // The session starts a week later at the same 08:00.
            Assert.Equal(new DateTime(2026, 3, 9, 8, 0, 0), Convert.ToDateTime(site.Sql("select StartDate from LessonTime where LessonTimeID = " + lessonTimeID)));
            // LastAttendDate follows the session to its new start.
            Assert.Equal(new DateTime(2026, 3, 9, 8, 0, 0), Convert.ToDateTime(site.Sql("select LastAttendDate from StuClass where StuClassID = " + stuClassID)));
        }

        [Fact]
        public void Lesson_locked_by_the_lesson_time_lock_is_not_moved_on_the_change_lessons_page()
        {
            // 排课时间锁（Web.config 的 LessonTimeTimeLock）锁住 6 月 30 日及以前的课：同修改、删除排课，调课页也不能把 6 月 15 日的课调走
            ServiceTests.WithConfig(old => old.Replace("<appSettings>", "<appSettings><add key=\"LessonTimeTimeLock\" value=\"2026-06-30\" />"), s =>
            {
                // This test runs on the site built with the changed config, so its rows use their
                // own fixed IDs.
                s.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID) values (2274001, '锁课教室', 1)");
                s.Sql("insert into Class (ClassID, ClassName, CourseID, ClassroomID, Lessons, LessonMinute, SchoolID, SchoolName) values (2274001, '锁课班', 0, 2274001, 10, 45, 1, '总校')");
                // The session lies before the config's lock date.
                s.Sql("insert into LessonTime (LessonTimeID, ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, ClassroomID) values (2274001, 2274001, '锁课', '2026-06-15 08:00:00', '2026-06-15 09:30:00', 2, 1, 1, '系统管理员', 2274001)");
                SiteClient c = new SiteClient(s);
                c.Login("admin", "admin");
                c.Get("Class/ChangeLessons.aspx?StartDate=2026-06-15");
                // The move fails: the post throws with the page's message.
                Exception ex = Assert.ThrowsAny<Exception>(() => c.Post(new Dictionary<string, string> { { "ddlSchool", "0" }, { "tbxStartDate", "2026-06-15" }, { "id", "2274001" }, { "rblMode", "1" }, { "tbxToDate", "2026-07-15" }, { "btnTo", "执 行" } }));
                Assert.Contains("此数据已被时间锁锁定", ex.Message);
                // The session keeps its start.
                Assert.Equal(new DateTime(2026, 6, 15, 8, 0, 0), Convert.ToDateTime(s.Sql("select StartDate from LessonTime where LessonTimeID = 2274001")));
            });
        }

        [Fact]
        public void Typed_class_id_that_is_not_a_number_is_refused_with_a_message()
        {
            // 自定义编号（Web.config 的 CustomID）：取消“自动编号”后手填的班号不是数字时，改班型不按它拟班名，保存时提示“请输入班号”（电脑与手机的开班页）
            ServiceTests.WithConfig(old => old.Replace("<appSettings>", "<appSettings><add key=\"CustomID\" value=\"true\" />"), s =>
            {
                // A classroom and a course with their own fixed IDs, for the forms below.
                s.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID, Seating) values (2275001, '班号教室', 1, 30)");
                s.Sql("insert into Course (CourseID, CourseName, CourseTypeID, CourseTypeName, UnitID, UnitName, LessonMinute, Lessons, Price, UnitPrice) values (2275001, '班号课', 1, '默认类别', 1, '课时', 45, 20, 1000, 50)");
                SiteClient c = new SiteClient(s);
                c.Login("admin", "admin");
                c.Get("Class/PostClass.aspx");
                // Choosing the course type loads its courses.
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlCourseType" }, { "ddlCourseType", "1" }, { "ddlClassType", "0" }, { "ddlSchool", "0" } });
                // Choosing the course fills the class fields.
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlCourse" }, { "ddlCourseType", "1" }, { "ddlCourse", "2275001" }, { "ddlClassType", "0" }, { "ddlSchool", "0" } });
                // Ticking cbxAutoID through its event target lets the class ID be typed.
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "cbxAutoID" }, { "ddlCourseType", "1" }, { "ddlCourse", "2275001" }, { "ddlClassType", "0" }, { "ddlSchool", "0" } });
                // A class ID with letters is posted with the rest of a valid form.
                Dictionary<string, string> f = new Dictionary<string, string> { { "tbxClassID", "2027abcd" }, { "tbxClassName", "班号班" }, { "ddlCourseType", "1" }, { "ddlCourse", "2275001" }, { "ddlClassType", "1" },
                    { "ddlTeacher", "1" }, { "tbxStartDate", "2026-03-01" }, { "tbxTimeRule", "" }, { "ddlSchool", "1" }, { "tbxPlanCount", "10" }, { "ddlClassroom", "2275001" },
                    { "tbxLessons", "20" }, { "tbxLessonMinute", "45" }, { "ddlAutoAbsent", "-1" }, { "ddlAbsentDepleteLesson", "-1" }, { "ddlLeaveDepleteLesson", "-1" }, { "ddlAutoAttendLD", "-1" }, { "ddlUser", "1" } };
                // Changing the class type does not rename the class from the typed ID.
                c.Post(new Dictionary<string, string>(f) { { "__EVENTTARGET", "ddlClassType" } });
                Assert.Contains("value=\"班号班\"", c.Body);
                // Saving is refused with a message.
                c.Post(new Dictionary<string, string>(f) { { "btnSubmit", "保 存" } });
                Assert.Contains("请输入班号", c.Body);
                // 手机上的开班页（Mobile/Class/PostClass）同样
                c.Get("Mobile/Class/PostClass.aspx");
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlCourseType" }, { "ddlCourseType", "1" }, { "ddlClassType", "0" } });
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlCourse" }, { "ddlCourseType", "1" }, { "ddlCourse", "2275001" }, { "ddlClassType", "0" } });
                c.Post(new Dictionary<string, string>(f) { { "btnSubmit", "保 存" } });
                Assert.Contains("请输入班号", c.Body);
                // Neither form saved the class.
                Assert.Equal(0L, s.Sql("select count(*) from Class where ClassName = '班号班'"));
            });
        }

        [Fact]
        public void Roll_call_that_records_nobody_does_not_count_the_lesson_for_the_class()
        {
            (long lt, long sc) = SeedEnrolment(20260015, "欠费班", "钢琴", 0, "一号教室", "2026-08-03", "第一课", "2026-08-03 08:00:00", "2026-08-03 09:30:00", "欠费生");
            // 按课时计价而钱包无钱：点名时跳过该生
            site.Sql("update StuClass set UnitPrice = 100 where StuClassID = " + sc);

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/Attend.aspx?ClassID=20260015&LessonTimeID=" + lt);
            Dictionary<string, string> form = new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "" }, { "lbxStudents", sc.ToString() }, { "ddlAtStateID", "1" }, { "tbxLessons", "2" }, { "tbxRemark", "" }, { "tbxSubject", "第一课" }, { "tbxVideoUrl", "" }, { "tbxCourseRemark", "" }, { "btnExe", "点 名" } };
            // The same form is posted twice.
            c.Post(form);
            c.Post(form);

            // No attendance is saved for the session.
            Assert.Equal(0L, site.Sql("select count(*) from Attend where LessonTimeID = " + lt));
            // The class's CourseProgress stays 0.
            Assert.Equal(0m, Convert.ToDecimal(site.Sql("select CourseProgress from Class where ClassID = 20260015")));
        }

        [Fact]
        public void Teachers_class_student_list_shows_the_students_mobile_number()
        {
            SeedEnrolment(20260016, "手机班", "钢琴", 0, "一号教室", "2026-08-03", student: "有手机生");
            // The phone number is set after seeding.
            site.Sql("update Student set Phone = '13800001616' where StudentName = '有手机生'");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Teacher/ClassStudents.aspx?ClassID=20260016");
            // The number shows in its own cell.
            Assert.Contains("<td>13800001616</td>", c.Body);
            // 名单的报表链接（位置 4）不列新库自带的单据报表
            Assert.DoesNotContain("消费单</a>", c.Body);
        }

        [Fact]
        public void Teachers_class_student_list_of_another_teachers_class_shows_no_students()
        {
            // 老师（只有老师工作台的查看班级）打开别的老师（系统管理员）的班级名单：与班级页一样不列
            site.Member("js23470001", 2, 0, 45);
            // The class's teacher is the administrator, not the new member.
            SeedEnrolment(23470001, "别人的班", "钢琴", 0, "一号教室", "2026-08-03", student: "别班学生");
            SiteClient c = new SiteClient(site);
            c.Login("js23470001", "pw1");
            // Another teacher's class opens, but its students are not listed.
            c.Get("Teacher/ClassStudents.aspx?ClassID=23470001");
            Assert.DoesNotContain("别班学生", c.Body);
        }

        [Fact]
        public void Package_list_awaiting_a_class_leaves_out_a_package_whose_lessons_were_all_refunded()
        {
            // 退课时记为负的 BackLessons：10 课时退 10 课时的课时包已无余课，不再等待选班
            site.Sql("insert into Course (CourseName, UnitPrice, UnitID, UnitName) values ('待选课', 100, 1, '课时')");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName) values (21210001, '退光生', 1, '总校'), (21210002, '余课生', 1, '总校')");
            // Both students buy 10 lessons; one has 10 refunded and one 2, recorded as negative
            // BackLessons. 10 - 10 leaves 0, 10 - 2 leaves 8.
            site.Sql("insert into StuCourse (StudentID, CourseID, CourseName, Lessons, BackLessons, UnitPrice, LockState) select StudentID, (select max(CourseID) from Course), '待选课', 10, case StudentID when 21210001 then -10 else -2 end, 100, 1 from Student where StudentID in (21210001, 21210002)");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/SelectClass.aspx");
            // The student with 8 lessons left is waiting for a class.
            Assert.Contains("余课生", c.Body);
            // The student with 0 lessons left is not.
            Assert.DoesNotContain("退光生", c.Body);
        }

        [Fact]
        public void Class_lesson_list_shows_the_arranged_lessons_with_their_fraction()
        {
            // 10 课时的班已排 2.5 课时（一节 1.5、一节 1）：课次页的进度是 2.5/10，可再排 7 课时
            SeedEnrolment(21530006, "半课时班", "钢琴", 0, "一号教室", "2031-08-01");
            // ArrangeLessons is set to 2.5 directly.
            site.Sql("update Class set ArrangeLessons = 2.5 where ClassID = 21530006");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/LessonDegree.aspx?ClassID=21530006");
            // The progress shows the fraction, 2.5/10.
            Assert.Contains("title='2.5/10'", c.Body);
            // 10 - 2.5 leaves 7.5, so the lesson list stops at 7.
            Assert.Contains("<option value=\"7\">7</option>", c.Body);
            // 8 would exceed the class's lessons.
            Assert.DoesNotContain("<option value=\"8\">8</option>", c.Body);
        }

        [Fact]
        public void Lesson_record_pages_open_on_the_page_of_today()
        {
            // 今天以前 20 节、以后 10 节，每页 15 节：课次页像排课页一样打开今天起的 10 节，而不是最早的 5 节
            SeedEnrolment(22450001, "今日页班", "钢琴", 0, "", "2026-01-01");
            // The sessions below use their own classroom.
            site.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID) values (22450001, '今日页教室', 1)");
            List<string> rows = new List<string>();
            // i runs from -20 to 10 and skips 0: 20 sessions before today and 10 after, 30 in all.
            for (int i = -20; i <= 10; i++)
            {
                // Each session lasts from 12:00 to 13:00 on its day.
                if (i != 0) rows.Add("(22450001, '" + DateTime.Today.AddDays(i).ToString("yyyy-MM-dd") + " 12:00:00', '" + DateTime.Today.AddDays(i).ToString("yyyy-MM-dd") + " 13:00:00', 1, 1, 1, '系统管理员', 22450001)");
            }
            // All 30 sessions are inserted in one statement.
            site.Sql("insert into LessonTime (ClassID, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, ClassroomID) values " + string.Join(", ", rows));

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The class page and the teacher page must both open on today.
            foreach (string page in new[] { "Class/LessonDegree.aspx?ClassID=22450001", "Teacher/LessonDegree.aspx?ClassID=22450001" })
            {
                c.Get(page);
                // The page total is 30; the current page holds the 10 sessions from today on.
                Assert.Contains("总记录：30 当前：10", c.Body);
                // The last session, ten days ahead, is on the opening page.
                Assert.Contains(DateTime.Today.AddDays(10).ToString("yyyy-MM-dd"), c.Body);
            }
        }

        [Fact]
        public void Make_up_lesson_in_another_class_lists_the_other_classes()
        {
            // Both classes are seeded with no classroom, for the make-up form.
            SeedEnrolment(20260011, "补课本班", "钢琴", 0, "", "2025-09-01");
            SeedEnrolment(20260012, "补课他班", "钢琴", 0, "", "2025-09-01");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/PostLessonDegree.aspx?ClassID=20260011");
            // rblLessonType$1 as event target chooses make-up.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "rblLessonType$1" }, { "rblLessonType", "0" }, { "ddlLessons", "1" }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", "0" }, { "ddlUser", "1" } });
            // 补课地点选“他班”：列出进行中的班级，本班按班号从表中去掉
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ExtraLessons1$rblPlace$1" }, { "rblLessonType", "0" }, { "ExtraLessons1$rblPlace", "1" }, { "ddlLessons", "1" }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", "0" }, { "ddlUser", "1" } });

            // The other class is listed by ID and name.
            Assert.Contains("value=\"20260012\">补课他班</option>", c.Body);
            // The class's own ID is not offered.
            Assert.DoesNotContain("value=\"20260011\"", c.Body);
        }

        [Fact]
        public void Lesson_count_changed_before_a_valid_start_time_leaves_the_end_time()
        {
            // A class with no classroom, for the single-session form.
            SeedEnrolment(23290001, "课时数班", "钢琴", 0, "", "2026-03-01");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/PostLessonDegree.aspx?ClassID=23290001");
            // 上课时间还写错着（“9点”）就改课时数：结束时间不动，页面照常
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlLessons" }, { "tbxStartDate", "2026-03-02" }, { "tbxStartTime", "9点" }, { "tbxEndTime", "" }, { "rblLessonType", "1" }, { "ddlLessons", "2" }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", "0" }, { "ddlUser", "1" } });
            // The wrong start time is kept as typed.
            Assert.Contains("value=\"9点\"", c.Body);
            // 改正后再改课时数：结束时间为开始加 3 × 45 分钟
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlLessons" }, { "tbxStartDate", "2026-03-02" }, { "tbxStartTime", "09:00" }, { "tbxEndTime", "" }, { "rblLessonType", "1" }, { "ddlLessons", "3" }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", "0" }, { "ddlUser", "1" } });
            // 09:00 + 3 × 45 minutes = 09:00 + 135 minutes = 11:15.
            Assert.Contains("value=\"11:15\"", c.Body);
        }

        /// <summary>
        /// 教室月课表（Class/ClassroomTimeMonth）的教室列表（经 swq.Cache.Fill 取自教室缓存）
        /// </summary>
        private static string ClassroomList(SiteClient c)
        {
            // Singleline lets the pattern span the lines of the select, so it returns the whole
            // list from the opening tag to the closing tag.
            return Regex.Match(c.Get("Class/ClassroomTimeMonth.aspx"), "<select[^>]*ddlClassroom.*?</select>", RegexOptions.Singleline).Value;
        }

        [Fact]
        public void Classroom_list_of_a_form_follows_the_order_of_the_classroom_page()
        {
            // 编号在前的教室排在后面（Orders 大）
            site.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID, Orders, LockState) values (21480001, '排后教室', 1, 21480011, 1), (21480002, '排前教室', 1, 21480010, 1)");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 在教室页加一间教室（清教室缓存）
            c.Get("Class/Classroom.aspx");
            // Adding a classroom clears the classroom cache, so the list below is read from the
            // database again.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "1" }, { "tbxClassroomName", "新加教室" }, { "tbxSeating", "10" }, { "btnAdd", "添 加" } });
            string list = ClassroomList(c);
            // The classroom with the smaller Orders comes first.
            Assert.True(list.IndexOf("排前教室") >= 0 && list.IndexOf("排前教室") < list.IndexOf("排后教室"), list);
        }

        [Fact]
        public void Classroom_moved_up_on_the_classroom_page_moves_up_in_the_forms_at_once()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/Classroom.aspx");
            // The first classroom added comes before the second.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "1" }, { "tbxClassroomName", "甲上移教室" }, { "tbxSeating", "10" }, { "btnAdd", "添 加" } });
            c.Post(new Dictionary<string, string> { { "ddlSchool", "1" }, { "tbxClassroomName", "乙上移教室" }, { "tbxSeating", "10" }, { "btnAdd", "添 加" } });
            string list = ClassroomList(c);
            // The list first shows them in the order they were added.
            Assert.True(list.IndexOf("甲上移教室") < list.IndexOf("乙上移教室"), list);
            // 教室页上把乙上移一行
            c.Get("Class/Classroom.aspx");
            // The up button of the second classroom's row is found by its name after the row's
            // text.
            string up = Regex.Match(c.Body, "乙上移教室</td>.*?__doPostBack\\(&#39;(GridView1\\$ctl\\d+\\$btnUp)", RegexOptions.Singleline).Groups[1].Value;
            // Posting that button as the event target moves the row up.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", up }, { "__EVENTARGUMENT", "" } });
            list = ClassroomList(c);
            // The list follows at once, with the second classroom now first.
            Assert.True(list.IndexOf("乙上移教室") >= 0 && list.IndexOf("乙上移教室") < list.IndexOf("甲上移教室"), list);
        }
    }
}
