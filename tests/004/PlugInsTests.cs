/*
 * Checks four report pages under PlugIns/ end to end. Each page is registered as a plug-in query
 * through the admin page, reached from the academic-affairs menu, queried, and exported to an .xls
 * file that NPOI reads back. The class shares one SiteFixture. The constructor finds the site's
 * src folder by walking up from the test base directory, then seeds the registrations and report
 * data under a static lock. That seeding only runs when no search row for AttendancePage.aspx
 * exists yet. Open signs in and follows the menu link; Export posts the export button and reads
 * the workbook the page wrote to Temp/.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 004 的四个报表页：由 001 的查询列表链接到 PlugIns/ 下打开，查询出库中的数据，再导出 .xls（以 NPOI 读回）。
    /// </summary>
    public class PlugInsTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// The lock is static, so the check-then-seed in the constructor runs for one instance at a
        /// time.
        /// </summary>
        private static readonly object seedLock = new object();
        private readonly SiteFixture site;
        private readonly string siteRoot;
        private readonly DateTime lesson;

        public PlugInsTests(SiteFixture site)
        {
            this.site = site;
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "001_VELLEREN"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            siteRoot = Path.Combine(dir, "001_VELLEREN", "src");
            DateTime now = DateTime.Now;
            // The seeded lesson falls at 10:00 on the first day of the current month, inside the
            // current-month reports.
            lesson = new DateTime(now.Year, now.Month, 1, 10, 0, 0);
            lock (seedLock)
            {
                // Seeding only runs while the attendance plug-in is not yet registered, so a
                // second test instance reuses the same rows.
                if ((long)site.Sql("select count(*) from Search where Params = 'AttendancePage.aspx'") == 0) Seed();
            }
        }

        /// <summary>
        /// 四个插件查询（SearchType 1，Params 为页面文件），由管理员在 001 的“登记插件”页（Search/PostSearchPlugIns）登记，出现在教务（3）；
        /// 一个班（课程名含年级、科目、班型），一名在读学员，本月一节 2 课时的课与出勤
        /// </summary>
        private void Seed()
        {
            SiteClient admin = new SiteClient(site);
            admin.Login("admin", "admin");
            // For each report, the registration page is fetched first so the post carries its form
            // state. The post files the page under group 3 (academic affairs) through the third
            // group checkbox.
            foreach (string[] s in new[] { new[] { "出勤表", "AttendancePage.aspx" }, new[] { "课程表", "CourseSchedulePage.aspx" }, new[] { "学员考勤消费表", "mt202001354-01.aspx" }, new[] { "老师课时费", "ClassFeeReport.aspx" } })
            {
                admin.Get("Search/PostSearchPlugIns.aspx");
                admin.Post(new Dictionary<string, string> { { "tbxSearchName", s[0] }, { "ddlReportFiles", s[1] }, { "cblSetGroup$2", "3" }, { "ddlAllow", "0" }, { "rblLockState", "1" }, { "tbxRemark", "" }, { "btnSubmit", "提 交" } });
            }
            // All four registrations must be stored with SearchType 1 and SetGroup 3.
            Assert.Equal(4L, site.Sql("select count(*) from Search where SearchType = 1 and SetGroup = '3'"));
            // The course name carries the grade prefix 05年级, the subject and the class type
            // one-to-one, which the fee report splits into rows and columns.
            site.Sql("insert into Course (CourseName, CourseTypeID, Price, Orders, LockState) values ('05年级数学一对一', 1, 100, 1, 1)");
            long courseID = (long)site.Sql("select max(CourseID) from Course");
            // The pay test expects 2 lessons at 20 each to be raised to 50 × 2 = 100. Here 20 and
            // 50 appear as LessonFee and Custom1.
            site.Sql(string.Format("insert into Class (ClassID, ClassName, CourseID, CourseName, TeacherID, TeacherName, StartDate, LessonFee, Custom1, Custom4, StuCount, SchoolID, SchoolName) values (9001, '数学一班', {0}, '05年级数学一对一', 1, '系统管理员', '{1}-01-10 00:00:00', 20, '50', '一对一', 1, 1, '总校')", courseID, lesson.Year));
            // The student has 10 lessons; after the 2 attended below, the attendance export shows
            // 8 remaining.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, Lessons, CourseProgress, ScStateID, SchoolID) values (1, '张三', 9001, '数学一班', 10, 4, 1, 1)");
            long stuClassID = (long)site.Sql("select max(StuClassID) from StuClass");
            site.Sql(string.Format("insert into LessonTime (ClassID, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, LeStateID, FactCount) values (9001, '{0:yyyy-MM-dd HH:mm:ss}', '{1:yyyy-MM-dd HH:mm:ss}', 2, 1, 1, '系统管理员', 1, 1)", lesson, lesson.AddHours(2)));
            long lessonTimeID = (long)site.Sql("select max(LessonTimeID) from LessonTime");
            // One attendance of 2 lessons priced 100 for the current-month lesson.
            site.Sql(string.Format("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons, Price) values ({0}, {1}, 1, 2, 100)", lessonTimeID, stuClassID));
            // 上一年开的班，三月上过一节 2 课时的课
            site.Sql(string.Format("insert into Class (ClassID, ClassName, CourseID, CourseName, TeacherID, TeacherName, StartDate, LessonFee, SchoolID, SchoolName) values (9002, '语文一班', {0}, '05年级语文一对一', 1, '系统管理员', '{1}-03-01 00:00:00', 20, 1, '总校')", courseID, lesson.Year - 1));
            // This class started in the previous year, so it only appears when that year is
            // selected.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, Lessons, CourseProgress, ScStateID, SchoolID) values (2, '李四', 9002, '语文一班', 10, 2, 1, 1)");
            stuClassID = (long)site.Sql("select max(StuClassID) from StuClass");
            site.Sql(string.Format("insert into LessonTime (ClassID, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, LeStateID, FactCount) values (9002, '{0}-03-02 10:00:00', '{0}-03-02 12:00:00', 2, 1, 1, '系统管理员', 1, 1)", lesson.Year - 1));
            lessonTimeID = (long)site.Sql("select max(LessonTimeID) from LessonTime");
            site.Sql(string.Format("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons, Price) values ({0}, {1}, 1, 2, 100)", lessonTimeID, stuClassID));
        }

        /// <summary>
        /// 登录后从教务左侧菜单“查询”下的链接（查询的 SetGroup 为 3，教务）打开插件页
        /// </summary>
        private SiteClient Open(string page)
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The link in the academic-affairs menu proves the registration made the page visible
            // to that group.
            c.Get("frame/AffairsLeft.aspx");
            Assert.Contains("../PlugIns/" + page, c.Body);
            c.Get("PlugIns/" + page);
            return c;
        }

        /// <summary>
        /// 按导出按钮回发，读回写到站点 Temp/ 中、随响应发出的工作簿
        /// </summary>
        private ISheet Export(SiteClient c, string button, string file)
        {
            string path = Path.Combine(siteRoot, "Temp", file);
            // The old export is deleted first, so the file read below must come from this post.
            File.Delete(path);
            c.Post(new Dictionary<string, string> { { button, "导 出" } });
            // 响应以工作簿开头，不是页面（Mono 的 Response.End 偶尔不中止线程，其后可能还跟着页面）
            Assert.False(c.Body.TrimStart().StartsWith("<"), "导出返回的是页面");
            using (FileStream f = File.OpenRead(path))
            {
                // Only the first sheet is returned; the stream closes once HSSFWorkbook has read
                // it.
                return new HSSFWorkbook(f).GetSheetAt(0);
            }
        }

        [Fact]
        public void Attendance_report_counts_lessons_in_the_months_of_the_chosen_year_and_exports()
        {
            // The default year is the current one, so only the class started this year is listed.
            SiteClient c = Open("AttendancePage.aspx");
            Assert.Contains("张三", c.Body);
            Assert.Contains("正常", c.Body);
            Assert.DoesNotContain("李四", c.Body);

            // 上一年：只有那年开的班，各月是那一年的
            c.Post(new Dictionary<string, string> { { "ddlSJ", (lesson.Year - 1).ToString() }, { "btnCX", "查 询" } });
            Assert.Contains("李四", c.Body);
            Assert.DoesNotContain("张三", c.Body);

            ISheet sheet = Export(c, "btnExport1", "chuqinbiao1.xls");
            Assert.EndsWith("出勤表", sheet.GetRow(0).GetCell(0).StringCellValue);
            // Row 0 holds the title and row 1 the header, so row 2 is the first student.
            IRow row = sheet.GetRow(2);
            Assert.Equal("李四", row.GetCell(1).StringCellValue);
            Assert.Equal("正常", row.GetCell(5).StringCellValue);
            // 一月在第 10 列（J）：三月出勤 2 课时，剩余 8 课时
            Assert.Equal(2.0, row.GetCell(11).NumericCellValue);
            Assert.Equal("", row.GetCell(12).ToString());
            Assert.Equal("8", row.GetCell(21).ToString().Split('.')[0]);
            // The previous year's export has exactly one student row.
            Assert.Null(sheet.GetRow(3));
        }

        [Fact]
        public void Course_schedule_joins_the_students_of_each_class_and_exports()
        {
            SiteClient c = Open("CourseSchedulePage.aspx");
            Assert.Contains("数学一班", c.Body);

            ISheet sheet = Export(c, "btnExport1", "kcb1.xls");
            Assert.EndsWith("课程表", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("数学一班", sheet.GetRow(2).GetCell(2).StringCellValue);
            // The students of a class are joined with a space after each name, so one student
            // gives the name plus a trailing space.
            Assert.Equal("张三 ", sheet.GetRow(2).GetCell(10).StringCellValue);
        }

        [Fact]
        public void Exported_workbook_is_not_followed_by_the_text_of_the_aborted_thread()
        {
            SiteClient c = Open("CourseSchedulePage.aspx");
            Export(c, "btnExport1", "kcb1.xls");
            // Response.End 中止线程；导出方法的 catch 不得把这个异常写到工作簿后面
            Assert.DoesNotContain("ThreadAbortException", c.Body);
        }

        [Fact]
        public void Exports_read_a_template_that_cannot_be_written()
        {
            // 模板只供读取：设为不可改（chattr +i，测试以 root 运行，只读权限挡不住 root）后各插件照样导出
            string[][] pages = { new[] { "AttendancePage.aspx", "btnExport1", "chuqinbiao.xls", "chuqinbiao1.xls" }, new[] { "CourseSchedulePage.aspx", "btnExport1", "kechengbiao.xls", "kcb1.xls" },
                new[] { "mt202001354-01.aspx", "btnExport", "mt20201354_01.xls", "mt20201354_01_1.xls" }, new[] { "ClassFeeReport.aspx", "btnExport", "kechengbiao.xls", "kcb1.xls" } };
            foreach (string[] p in pages)
            {
                string template = Path.Combine(siteRoot, "PlugIns", "Templet", p[2]);
                // WaitForExit makes sure the immutable flag is set before the export runs.
                System.Diagnostics.Process.Start("chattr", "+i \"" + template + "\"").WaitForExit();
                try
                {
                    // A non-empty title cell in the exported sheet shows the page still produced
                    // the workbook from a template it cannot write.
                    Assert.NotEqual("", Export(Open(p[0]), p[1], p[3]).GetRow(0).GetCell(0).StringCellValue);
                }
                finally
                {
                    // The flag is cleared in finally, so the template can be changed again after
                    // the test.
                    System.Diagnostics.Process.Start("chattr", "-i \"" + template + "\"").WaitForExit();
                }
            }
        }

        [Fact]
        public void Attendance_fees_fall_in_the_grade_row_and_subject_column_and_export()
        {
            // 课程名无年级前缀（getNJ 返回 ""）的班本月也有一笔考勤消费：不计入年级行，页面照常打开。
            // 前年开班、无在读学员、旷课（不计课时费），出勤表、课程表、老师课时费都看不到它
            site.Sql(string.Format("insert into Course (CourseID, CourseName, CourseTypeID, Price, Orders, LockState) values (2340001, '暑期集训数学班', 1, 80, 1, 1); insert into Class (ClassID, ClassName, CourseID, CourseName, TeacherID, TeacherName, StartDate, SchoolID, SchoolName) values (2340001, '集训一班', 2340001, '暑期集训数学班', 1, '系统管理员', '{0}-07-01 00:00:00', 1, '总校'); insert into LessonTime (LessonTimeID, ClassID, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, LeStateID) values (2340001, 2340001, '{1:yyyy-MM-dd HH:mm:ss}', '{2:yyyy-MM-dd HH:mm:ss}', 2, 1, 1, '系统管理员', 1); insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons, Price) values (2340001, 2340001, 4, 2, 80)", lesson.Year - 2, lesson, lesson.AddHours(2)));
            SiteClient c = Open("mt202001354-01.aspx");
            Assert.Contains("数学", c.Body);

            // 班型“小班课”：本课程是一对一，没有科目列
            c.Post(new Dictionary<string, string> { { "ddlClassType", "小班课" }, { "btnCX", "查 询" } });
            Assert.DoesNotContain("数学", c.Body);
            c.Post(new Dictionary<string, string> { { "ddlClassType", "一对一" }, { "btnCX", "查 询" } });
            Assert.Contains("数学", c.Body);

            ISheet sheet = Export(c, "btnExport", "mt20201354_01_1.xls");
            Assert.EndsWith("学员考勤消费表", sheet.GetRow(0).GetCell(0).StringCellValue);
            // Grade rows start after the two header rows, so grade 5 is row 2 + 5 = 7.
            IRow grade5 = sheet.GetRow(2 + 5);
            Assert.Equal("05年级", grade5.GetCell(0).StringCellValue);
            // The grade-5 row holds 100, which matches the seeded attendance priced 100. The 80
            // from the class without a grade prefix is not part of it.
            Assert.Equal(100m, decimal.Parse(grade5.GetCell(1).ToString()));
            Assert.Equal(100m, decimal.Parse(sheet.GetRow(2 + 13).GetCell(2).ToString()));
        }

        [Fact]
        public void Lesson_pay_is_raised_to_the_guaranteed_minimum_and_exports()
        {
            SiteClient c = Open("ClassFeeReport.aspx");
            // 2 课时 × 每课时 20 = 40，低于保底 50 × 2 = 100
            Assert.Matches("id=\"labHJ\">100(\\.0+)?<", c.Body);

            ISheet sheet = Export(c, "btnExport", "kcb1.xls");
            IRow row = sheet.GetRow(2);
            Assert.Equal("数学一班", row.GetCell(2).StringCellValue);
            // Column 14 of the first data row carries the raised pay of 100.
            Assert.Equal(100m, decimal.Parse(row.GetCell(14).ToString()));
        }
    }
}
