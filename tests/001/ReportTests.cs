/*
 * These xUnit tests check the site's statistics, analyzer, calendar and printing pages through a
 * shared SiteFixture. Each test seeds its rows directly with site.Sql, logs a SiteClient in as
 * admin, then fetches or posts pages and asserts on fragments of the returned HTML, XML, image or
 * exported file. Chart data is requested from Report/SilverReport.aspx with the chart page set as
 * Referer. Analyzer pages are driven by posting fields named after the page's controls. The print
 * tests follow one document from preview through the print queue to the print client's web
 * service. The second class calls TeacherLessons.Get03 directly on the core database, with no HTTP
 * in between.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using VELLEREN;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 001 的统计与打印：统计图表、超级分析器、收支日历，报表的打印队列与预览，经 HTTP 访问启动的站点。
    /// </summary>
    public class ReportTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// One fixture instance serves every test in the class, so data seeded by one test can be
        /// present when another runs. Assertions therefore look for rows tied to each test's own
        /// names, IDs or date ranges rather than comparing whole tables.
        /// </summary>
        private readonly SiteFixture site;

        /// <summary>
        /// xUnit passes in the shared fixture. Keeping it in a field is what gives each test its
        /// site, port and SQL access.
        /// </summary>
        public ReportTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// 去掉标签之间的空白，便于比较表格的一行
        /// </summary>
        private static string Flat(string html)
        {
            // Only whitespace runs that sit between a closing '>' and the next '<' are removed.
            // For example, "<td>总校</td>\n  <td>420</td>" becomes "<td>总校</td><td>420</td>", while
            // spaces inside cell text stay as they are. This lets assertions match adjacent cells
            // regardless of how the page indents its markup.
            return Regex.Replace(html, @">\s+<", "><");
        }

        /// <summary>
        /// 一位老师（工号返回）、他的一个班、两次课与三次考勤（同一站点只写一次）
        /// </summary>
        private long SeedLessons()
        {
            // The teacher 'wang' serves as the marker that seeding has already run. If he exists,
            // his ID is returned and nothing else is inserted. Without this guard, a second call
            // would add two more lessons and three more attendance rows, and the lesson counts and
            // the 360 fee asserted later would change.
            object seeded = site.Sql("select UserID from Users where UserName = 'wang'");
            if (seeded != null) return Convert.ToInt64(seeded);
            site.Sql("insert into Users (UserName, TrueName, Password, SchoolID, SchoolName, LockState, BasePay, HourFee) values ('wang', '王老师', 'x', 1, '总校', 1, 3000, 50)");
            // The new teacher's ID is read as the largest UserID right after his insert. Later
            // rows embed it as TeacherID, so the analyzer can group the lessons under him.
            long tid = (long)site.Sql("select max(UserID) from Users");
            // HourFee 50 on the teacher and two lesson hours on each lesson give the staff lesson
            // fee checked later: 50 × 4 = 200.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, LessonFee, LessonMinute, SchoolID, SchoolName) values (1001, '钢琴一班', 1, '钢琴', 1, " + tid + ", '王老师', 40, 90, 1, '总校')");
            site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, FactCount, LeStateID) values (1001, '第一课', '2026-05-02 09:00:00', '2026-05-02 10:30:00', 2, 1, " + tid + ", '王老师', 2, 1)");
            // The first lesson's ID is kept for its two attendance rows. The second lesson's ID is
            // assumed to be firstLesson + 1 when the third attendance row is written.
            long firstLesson = (long)site.Sql("select max(LessonTimeID) from LessonTime");
            site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, FactCount, LeStateID) values (1001, '第二课', '2026-05-09 09:00:00', '2026-05-09 10:30:00', 2, 1, " + tid + ", '王老师', 1, 1)");
            site.Sql("insert into StuClass (StudentID, StudentName, UnitPrice, ClassID, ClassName, DateAndTime, Lessons, CourseProgress, SchoolID, SchoolName) values (1, '张三', 60, 1001, '钢琴一班', '2026-05-01 08:00:00', 20, 4, 1, '总校')");
            long stuClassID = (long)site.Sql("select max(StuClassID) from StuClass");
            // Each attendance row carries Price 120. With three rows, the consumed fee for the
            // month is 3 × 120 = 360.
            site.Sql("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons, Price) values (" + firstLesson + ", " + stuClassID + ", 1, 2, 120)");
            site.Sql("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons, Price) values (" + firstLesson + ", " + stuClassID + ", 1, 2, 120)");
            site.Sql("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons, Price) values (" + (firstLesson + 1) + ", " + stuClassID + ", 1, 2, 120)");
            return tid;
        }

        [Fact]
        public void Income_statistics_chart_sums_fees_and_refunds_per_campus_without_wallet_deductions()
        {
            // Seeds a fee of 500 and a refund of -80 on the main campus in the same month. The
            // campus total should be 500 - 80 = 420.
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PayMoney, DateAndTime, PostSchoolID, PostSchoolName, UserID) values (1, '张三', 1, 500, '2026-03-05 10:00:00', 1, '总校', 1)");
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PayMoney, DateAndTime, PostSchoolID, PostSchoolName, UserID) values (1, '张三', 2, -80, '2026-03-06 10:00:00', 1, '总校', 1)");
            // 钱包的业务扣费不是收入；月外的交费不计
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PayMoney, DateAndTime, PostSchoolID, PostSchoolName, UserID) values (1, '张三', 5, 200, '2026-03-05 10:00:00', 1, '总校', 1)");
            // This 999 payment is dated after the queried range. If it were counted, the total
            // would no longer match 420.
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PayMoney, DateAndTime, PostSchoolID, PostSchoolName, UserID) values (1, '张三', 1, 999, '2026-04-01 10:00:00', 1, '总校', 1)");

            // A fresh client per test keeps its cookies, its Referer and the last page body
            // separate from every other test.
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Referer = "http://127.0.0.1:" + site.Port + "/Chart/Finance_Income.aspx";
            // Type=0 asks for the payment-based income. The Type=1 test below asks for bill-based
            // income from the same report name.
            string b = Flat(c.Get("Report/SilverReport.aspx?reportDb=" + Uri.EscapeDataString("今日各校区收入") + "&StartDate=2026-03-01&EndDate=2026-03-31&Type=0"));
            // The table title is built from the month of StartDate.
            Assert.Contains("3月份收入统计表", b);
            Assert.Contains("<td>总校</td><td>420</td>", b);

            // 本月收入按天排成 31 个点
            b = Flat(c.Get("Report/SilverReport.aspx?reportDb=" + Uri.EscapeDataString("本月收入") + "&YearAndMonth=2026-3&SchoolID=1&SchoolName=x&Type=0"));
            // Removing the row breaks joins neighbouring rows into one string. That puts day 5
            // with its 500 directly before the cell for day 6, which proves the per-day rows come
            // out in date order.
            Assert.Contains("<td>5</td><td>500</td><td>6</td>", b.Replace("</tr><tr>", ""));
            // The last day carries 0, showing that days without any payment still get a point, so
            // the series covers the whole month.
            Assert.Contains("<td>31</td><td>0</td>", b);
        }

        [Fact]
        public void Month_income_chart_by_campus_without_an_item_count_draws_every_campus()
        {
            // Adds a second campus with an ID unlikely to clash with other data. The finally block
            // removes it again.
            site.Sql("insert into School (SchoolID, SchoolName, Orders, LockState) values (2335001, '分校h335', 2, 1)");
            // The branch takes 300 and the main campus 100. Ordering by income puts the branch
            // first in DataSeries.
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PayMoney, DateAndTime, PostSchoolID, PostSchoolName, UserID) values (1, '张三', 1, 300, '2035-10-06 10:00:00', 2335001, '分校h335', 1)");
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PayMoney, DateAndTime, PostSchoolID, PostSchoolName, UserID) values (1, '张三', 1, 100, '2035-10-07 10:00:00', 1, '总校', 1)");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            try
            {
                // 校区缓存重读，列出新加的分校
                c.Get("Admin/SystemCache.aspx");
                // Posts the lbnCear event back to the cache page fetched on the previous line, so
                // the campus list is reread and includes the new branch.
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "lbnCear" } });
                c.Referer = "http://127.0.0.1:" + site.Port + "/Chart/Finance_Income.aspx";
                // 未给项数（items 为 0，即全部）：每个校区一条曲线，收入多的在前
                string b = c.Get("Report/SilverReport.aspx?reportDb=" + Uri.EscapeDataString("本月校区收入") + "&YearAndMonth=2035-10&Type=0&silver=true");
                Assert.Contains("DataSeries=分校h335;总校,", b);
            }
            finally
            {
                // Deletes the extra campus and then reloads the cache again. Otherwise later tests
                // would see a campus that no longer exists in the table. Referer is cleared first
                // so the cache page is not requested with the chart page as referrer.
                site.Sql("delete from School where SchoolID = 2335001");
                c.Referer = null;
                c.Get("Admin/SystemCache.aspx");
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "lbnCear" } });
            }
        }

        [Fact]
        public void Income_chart_by_bills_sums_the_sales_bills_without_the_return_bills()
        {
            // 一张消费单实收 300，一张退货单（BillTypeID 0）退回 50：按消费单的收入为 300
            site.Sql("insert into Bill (BillID, BillTypeID, StudentID, StudentName, DateAndTime, Payed, PostSchoolID, PostSchoolName, UserID, TrueName) values (21170011, 1, 1, '张三', '2026-09-10 10:00:00', 300, 1, '总校', 1, '系统管理员')");
            site.Sql("insert into Bill (BillID, BillTypeID, StudentID, StudentName, DateAndTime, Payed, PostSchoolID, PostSchoolName, UserID, TrueName) values (21170012, 0, 1, '张三', '2026-09-10 11:00:00', 50, 1, '总校', 1, '系统管理员')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Referer = "http://127.0.0.1:" + site.Port + "/Chart/Finance_Income.aspx";
            // Type=1 switches the same campus income report from payments to bills. The single-day
            // range matches the day both bills were written.
            Assert.Contains("<td>总校</td><td>300</td>", Flat(c.Get("Report/SilverReport.aspx?reportDb=" + Uri.EscapeDataString("今日各校区收入") + "&StartDate=2026-09-10&EndDate=2026-09-10&Type=1")));
        }

        [Fact]
        public void Course_income_chart_sums_the_course_items_after_discount()
        {
            // 收费页记的课程收费项：ProductID 为课程，KeyID 为所报的班级
            site.Sql("insert into Course (CourseName, CourseTypeID, UnitPrice, LessonMinute, Orders, LockState, UnitID, UnitName) values ('英语', 1, 100, 45, 1, 1, 1, '课时')");
            // This bill gives no BillTypeID, so it is stored as whatever the table's default type
            // is, and it is treated as a sale.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (20260705000001, 1, '张三', '2026-07-05 10:00:00', 1, '总校', 1, '系统管理员')");
            // Ten lesson hours at 100 with a Discount of -100 give 10 × 100 - 100 = 900 for the
            // course. KeyID names the class the student enrolled in.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, Discount, KeyID) values (20260705000001, (select max(CourseID) from Course), '英语', 1, 100, 10, -100, 1090)");
            // 退货单（BillTypeID 0）退回的 3 课时不算作课程收入
            site.Sql("insert into Bill (BillID, BillTypeID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (22470001, 0, 1, '张三', '2026-07-06 10:00:00', 1, '总校', 1, '系统管理员')");
            // QType -1 marks the returned quantity of 3 on the return bill. Counting it would
            // lower the course figure to 600 or raise it to 1200, depending on the sign used.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount) values (22470001, (select max(CourseID) from Course), '英语', 1, -1, 100, 3)");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Referer = "http://127.0.0.1:" + site.Port + "/Chart/Finance_Course.aspx";
            // The date range covers both bills. items=10 caps the number of courses charted.
            string b = Flat(c.Get("Report/SilverReport.aspx?reportDb=" + Uri.EscapeDataString("课程收入分布") + "&StartDate=2026-07-01&EndDate=2026-07-31&SchoolID=0&SchoolName=x&items=10&Chart=0"));
            // 10 课时 × 100 − 优惠 100
            Assert.Contains("<td>英语</td><td>900</td>", b);
        }

        [Fact]
        public void Class_statistics_count_the_bill_items_of_the_class_and_only_renewals_as_renewed()
        {
            site.Sql("insert into Course (CourseName, CourseTypeID, UnitPrice, LessonMinute, Orders, LockState, UnitID, UnitName) values ('钢琴', 1, 100, 45, 1, 1, 1, '课时')");
            // The class takes the largest CourseID as its course. That is the piano course
            // inserted on the line above.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons) values (21170001, '续报班', (select max(CourseID) from Course), '钢琴', 1, '总校', 10)");
            // 一个新增（1）、一个续报（2）的课程收费项报了此班（KeyID），另一项报的是别的班
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, KeyID, ContinueReg) values (21170001, 1, '钢琴', 1, 100, 10, 21170001, 1)");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, KeyID, ContinueReg) values (21170002, 1, '钢琴', 1, 100, 5, 21170001, 2)");
            // The product ID of this item equals the class ID, but its KeyID points to another
            // class. The count of 2 therefore proves that class statistics match items on KeyID,
            // not on ProductID.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, KeyID, ContinueReg) values (21170003, 21170001, '钢琴', 1, 100, 5, 21170099, 2)");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The title '1/2' reads as one renewal (ContinueReg 2) out of the two items whose
            // KeyID is this class.
            Assert.Contains("<span title='1/2'>", c.Get("Chart/Affairs_Class.aspx?ClassID=21170001"));
        }

        [Fact]
        public void Teacher_lesson_analysis_counts_lessons_pay_and_consumed_fees()
        {
            SeedLessons();
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // The page is fetched first so the following Post goes back to it with its page state.
            c.Get("EasyAnalyzer/BasicLesson.aspx");
            // 只勾选工号、老师姓名、总课次、总课时、员工总课时费、消耗学费
            c.Post(new Dictionary<string, string> { { "tbxStartDate", "2026-05-01" }, { "tbxEndDate", "2026-05-31" },
                { "cblColumn$0", "工号" }, { "cblColumn$1", "老师姓名" }, { "cblColumn$4", "总课次" }, { "cblColumn$5", "总课时" }, { "cblColumn$13", "员工总课时费" }, { "cblColumn$15", "消耗学费" },
                { "btnAcc", "计 算" } });
            string b = Flat(c.Body);
            // 2 次课、4 课时，基本课时费 50 × 4 课时，3 次考勤各 120
            Assert.Contains("<td>王老师</td><td>2</td><td>4.00</td><td>200.00</td><td>360.00</td>", b);
            // The base pay column was not checked, so the grid must not offer a sort link for it.
            Assert.DoesNotContain("Sort$基本工资", b);
        }

        [Fact]
        public void Teacher_lesson_analysis_shows_its_rows_without_the_staff_number_column()
        {
            SeedLessons();
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("EasyAnalyzer/BasicLesson.aspx");
            // 不勾选“工号”：明细链接取不到工号，不加链接列，其余各列照常列出
            c.Post(new Dictionary<string, string> { { "tbxStartDate", "2026-05-01" }, { "tbxEndDate", "2026-05-31" }, { "cblColumn$1", "老师姓名" }, { "cblColumn$4", "总课次" }, { "btnAcc", "计 算" } });
            // The result is still a grid of the checked columns, even though the staff number that
            // detail links would need was not selected.
            Assert.Contains("<td>王老师</td><td>2</td>", Flat(c.Body));
        }

        [Fact]
        public void Teacher_pay_counts_only_the_lessons_held()
        {
            // The class and its teacher share one number. The first lesson has FactCount 1 and
            // LeStateID 1, which makes it a held lesson.
            site.Sql("insert into Class (ClassID, ClassName, ClassType, TeacherID, TeacherName, SchoolID) values (21320002, '未上课班', 1, 21320002, '孙老师', 1)");
            site.Sql("insert into LessonTime (ClassID, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, FactCount, LeStateID) values (21320002, '2026-08-03 09:00:00', '2026-08-03 10:30:00', 2, 1, 21320002, '孙老师', 1, 1)");
            // 排到月底、还没点名的课（上课状态 0）不计老师的课次与课时费
            site.Sql("insert into LessonTime (ClassID, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName) values (21320002, '2026-08-31 09:00:00', '2026-08-31 10:30:00', 2, 1, 21320002, '孙老师')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("EasyAnalyzer/TeachersCount.aspx");
            // tbxC carries the fee rate of 30. The column indices here belong to this page's own
            // checkbox list, not BasicLesson's.
            c.Post(new Dictionary<string, string> { { "tbxStartDate", "2026-08-01" }, { "tbxEndDate", "2026-08-31" }, { "ddlUnit", "1" }, { "fee", "RadioButton1" }, { "tbxC", "30" },
                { "cblColumn$0", "工号" }, { "cblColumn$1", "老师" }, { "cblColumn$2", "课次" }, { "cblColumn$3", "人次" }, { "cblColumn$4", "课时费" }, { "Button1", "计 算" } });
            // One held lesson shows as 1.00, with one attendee from FactCount and a fee of 30.00.
            // The unheld lesson at month end adds to none of these.
            Assert.Contains("<td>孙老师</td><td>1.00</td><td>1</td><td>30.00</td>", Flat(c.Body));
        }

        [Fact]
        public void Teacher_lesson_analysis_keeps_its_own_rows_after_a_teachers_detail_is_opened()
        {
            SeedLessons();
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("EasyAnalyzer/BasicLesson.aspx");
            c.Post(new Dictionary<string, string> { { "tbxStartDate", "2026-05-01" }, { "tbxEndDate", "2026-05-31" }, { "cblColumn$0", "工号" }, { "cblColumn$1", "老师姓名" }, { "btnAcc", "计 算" } });
            // 老师的“明细”在新窗口打开（同一登录）；回到汇总页按列排序（与导出一样读本页存下的结果），仍是老师的汇总
            string detail = System.Net.WebUtility.HtmlDecode(Regex.Match(c.Body, "href=\"(BasicLessonShow\\.aspx[^\"]+)\"").Groups[1].Value);
            // A second client with its own login stands in for the new window, so opening the
            // detail does not change c's current page.
            SiteClient d = new SiteClient(site);
            d.Login("admin", "admin");
            Assert.Contains("班级名称", d.Get("EasyAnalyzer/" + detail));
            // A sort postback has to resend the date boxes and column checkboxes, just as the
            // browser would post them along with the grid event.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Sort$老师姓名" }, { "tbxStartDate", "2026-05-01" }, { "tbxEndDate", "2026-05-31" }, { "cblColumn$0", "工号" }, { "cblColumn$1", "老师姓名" } });
            Assert.Contains("<td>王老师</td>", Flat(c.Body));
        }

        [Fact]
        public void Teachers_lesson_detail_recalculates_for_the_dates_in_its_boxes()
        {
            long tid = SeedLessons();
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 明细从六月的汇总打开，日期改为五月（或点“上月”）再“计算”，列出的是五月的课
            c.Get("EasyAnalyzer/BasicLessonShow.aspx?teacherid=" + tid + "&schoolid=0&classtype=-1&lessontype=-1&startdate=2026-06-01&enddate=2026-06-30");
            c.Post(new Dictionary<string, string> { { "ddlSchool", "0" }, { "ddlClassType", "-1" }, { "ddlLessonType", "-1" }, { "tbxStartDate", "2026-05-01" }, { "tbxEndDate", "2026-05-31" }, { "ddlDetailsType", "1" },
                { "cblColumn$0", "班号" }, { "cblColumn$1", "班级名称" }, { "cblColumn$2", "总课次" }, { "btnAcc", "计 算" } });
            // Both seeded lessons belong to this one class, so the class row shows 2 lessons.
            Assert.Contains("<td>钢琴一班</td><td>2</td>", Flat(c.Body));
        }

        [Fact]
        public void Campus_fee_balance_export_leaves_out_the_chart_columns_the_grid_hides()
        {
            // Gives the campus a class balance to report: 20 lessons bought at 60, with 4 already
            // taken.
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, UnitPrice, ClassID, ClassName, Lessons, CourseProgress, SchoolID, SchoolName) values (2287001, 2287001, '余费生', 60, 2287001, '余费班', 20, 4, 1, '总校')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("EasyAnalyzer/FeeSurplus.aspx");
            Dictionary<string, string> cols = new Dictionary<string, string>();
            string[] names = { "校区编号", "校区名称", "总课时", "已上课时", "剩余课时", "总学费", "消耗学费", "剩余学费" };
            // Maps the eight column captions to cblColumn$0 through cblColumn$7 in order. The
            // export is expected to have exactly these eight columns.
            for (int i = 0; i < names.Length; i++) cols["cblColumn$" + i] = names[i];
            // Each Post gets a copy of cols, so Button1 is not sent again with the export request
            // that follows.
            c.Post(new Dictionary<string, string>(cols) { { "ddlChartType", "10" }, { "Button1", "计 算" } });
            Assert.DoesNotContain("ChartText", c.Body);
            c.Post(new Dictionary<string, string>(cols) { { "ddlChartType", "10" }, { "btnExportExcel", "导出 Excel" } });
            // 导出的首行与表格的列一样，止于“剩余学费”，不带画图用的 ChartText、ChartValue
            using (System.IO.FileStream f = System.IO.File.OpenRead(SiteFixture.Src("Temp", "Search_bl_1.xls")))
            {
                NPOI.SS.UserModel.IRow head = new NPOI.HSSF.UserModel.HSSFWorkbook(f).GetSheetAt(0).GetRow(0);
                // NPOI's LastCellNum is one more than the last cell index. A value of 8 therefore
                // means cells 0 to 7, matching the eight checked columns and nothing after them.
                Assert.Equal(8, head.LastCellNum);
                Assert.Equal("剩余学费", head.GetCell(7).StringCellValue);
            }
        }

        [Fact]
        public void Income_calendar_shows_spending_and_income_of_each_day()
        {
            // Income 1 is shown as 收 (income) and Income 0 as 支 (spending), as the assertion below
            // shows: 120.5 as 收 and 30 as 支.
            site.Sql("insert into Income (Income, IncomeClassID, IncomeClassName, Price, AccountDate, SchoolID, SchoolName, UserID) values (1, 1, '学费', 120.5, '2026-02-10 00:00:00', 1, '总校', 1)");
            site.Sql("insert into Income (Income, IncomeClassID, IncomeClassName, Price, AccountDate, SchoolID, SchoolName, UserID) values (0, 2, '房租', 30, '2026-02-10 00:00:00', 1, '总校', 1)");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            string b = c.Get("Finance/IncomeTable.aspx?DateAndTime=2026-02-01");
            Assert.Contains("2026年2月", b);
            // The two amounts sit inside the cell of day 10, with spending listed before income.
            Assert.Contains("<div class='calendar_day_z'>支:30</div><div class='calendar_day_s'>收:120.5</div></div>10<", b);

            // 下个月：二月的收支不在三月里
            c.Post(new Dictionary<string, string> { { "tbxDateAndTime", "2026-02-01" }, { "btnDown", "下个月" } });
            Assert.Contains("2026年3月", c.Body);
            // The test takes the absence of calendar_day_sz as evidence that no day in the next
            // month carries the February entries.
            Assert.DoesNotContain("calendar_day_sz", c.Body);
        }

        [Fact]
        public void Income_calendar_shows_a_first_of_the_month_that_falls_on_a_sunday()
        {
            site.Sql("insert into Income (Income, IncomeClassID, IncomeClassName, Price, AccountDate, SchoolID, SchoolName, UserID) values (1, 1, '学费', 80, '2026-11-01 00:00:00', 1, '总校', 1)");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 2026 年 11 月 1 日是周日：收支日历首行的周日格有当天的收入
            Assert.Contains("<div class='calendar_day_s'>收:80</div></div>1<", c.Get("Finance/IncomeTable.aspx?DateAndTime=2026-11-15"));
        }

        [Fact]
        public void Report_dataset_is_defined_on_its_page_and_listed()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Report/PostDataSet.aspx");
            // The parameter name in the SQL matches the one chosen in ddlParamName.
            string sql = "Select * from Bill where BillID = @KeyID";
            // The same SQL is posted into both the visible editor and its hidden field, since the
            // page's editor control carries both.
            c.Post(new Dictionary<string, string> { { "tbxDataSetName", "消费单明细" }, { "ddlParamName", "@KeyID" }, { "ddlParamType", "1" },
                { "tbxContent$tbxHtmlEdit", sql }, { "tbxContent$hidContent", sql }, { "tbxRemark", "按单号" }, { "btnPost", "保 存" } });
            // Checks the stored row by its name, parameter name and type, with the exact SQL text
            // that was posted.
            Assert.Equal(sql, site.Sql("select Content from DataSet where DataSetName = '消费单明细' and ParamName = '@KeyID' and ParamType = 1"));

            Assert.Contains(">消费单明细</a>", c.Get("Report/DataSetList.aspx"));
        }

        [Fact]
        public void Renamed_report_dataset_renames_it_in_its_reports()
        {
            // The report keeps its own copy of the dataset name, which is why renaming the dataset
            // has to update the report too.
            site.Sql("insert into DataSet (DataSetName, ParamName, ParamType, Content, LockState) values ('退费单', '@KeyID', 1, 'Select * from Payment where PaymentID = @KeyID', 1)");
            long ds = (long)site.Sql("select max(DataSetID) from DataSet");
            site.Sql("insert into Report (ReportName, Location, DataSetID, DataSetName, Content, LockState) values ('退费收据', 6, " + ds + ", '退费单', '', 1)");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Report/PostDataSet.aspx?DataSetID=" + ds);
            string sql = "Select * from Payment where PaymentID = @KeyID";
            c.Post(new Dictionary<string, string> { { "tbxDataSetName", "退款单" }, { "ddlParamName", "@KeyID" }, { "ddlParamType", "1" },
                { "tbxContent$tbxHtmlEdit", sql }, { "tbxContent$hidContent", sql }, { "tbxRemark", "" }, { "btnPost", "保 存" } });
            // After the rename, the report's copy of the name must follow the dataset's new name.
            // The next line checks the dataset itself.
            Assert.Equal("退款单", site.Sql("select DataSetName from Report where DataSetID = " + ds));
            Assert.Equal("退款单", site.Sql("select DataSetName from DataSet where DataSetID = " + ds));
        }

        [Fact]
        public void Query_list_of_a_menu_group_opens_from_the_menu_link_and_lists_its_queries()
        {
            // SetGroup '3' places the query in the group that groupid=3 requests below.
            site.Sql("insert into Search (SearchName, SearchType, Content, SetGroup, LockState, Allow) values ('教务名单', 0, 'select TrueName from Users', '3', 1, 0)");
            long id = (long)site.Sql("select max(SearchID) from Search");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 设置 SearchShowType 为 1 时左侧菜单“查询”节点的链接（baseLeft）
            Assert.Contains("search.aspx?SearchID=" + id, c.Get("Search/SearchItems.aspx?title=x&groupid=3&tick=1"));
        }

        /// <summary>
        /// 一条充值记录（以新库自带的默认充值单报表打印），返回其编号
        /// </summary>
        private long SeedPayment()
        {
            // The payment of 300 is what later shows as 金额：300.00 on the printed page.
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMoney, DateAndTime, PostSchoolID, PostSchoolName, UserID) values (7, '李四', 1, '交费', 300, '2026-01-05 10:00:00', 1, '总校', 1)");
            return (long)site.Sql("select max(PaymentID) from Payment");
        }

        /// <summary>
        /// 该位置的默认报表编号
        /// </summary>
        private long Default(ReportClass.ReportLocation location)
        {
            // The lowest ReportID is taken when several enabled default reports share one
            // location.
            return (long)site.Sql("select min(ReportID) from Report where Location = " + (int)location + " and IsDefault = 1 and LockState = 1");
        }

        [Fact]
        public void Bill_made_at_the_desk_of_a_new_site_prints_and_waits_in_the_queue_until_the_print_client_takes_it()
        {
            // Seeds a student and an other-fee item of 30 each. The hardware password is what the
            // print client later logs in with.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (2324001, '打印生', 1, '总校', 1, 1, '2026-01-01')");
            site.Sql("insert into OtherFee (OtherFeeID, OtherFeeName, QType, UnitName, Price, Orders, LockState) values (2324001, '教材费', 1, '套', 30, 1, 1)");
            site.Sql("update School set HardwarePwd = 'hw123' where SchoolID = 1");
            SiteClient user = new SiteClient(site);
            user.Login("admin", "admin");
            // 收费页卖 2 套教材费，现金付清
            user.Get("Register/PostSellBill.aspx?StudentID=2324001");
            // Takes the bill number the sell page prefilled in tbxBillID. The same number
            // identifies the bill in the list, the preview and the printed text.
            string bill = Regex.Match(user.Body, "value=\"(\\d+)\" name=\"tbxBillID\"").Groups[1].Value;
            // The dictionary f carries the form across postbacks. Setting __EVENTTARGET to a
            // dropdown makes the page refill the lists that depend on it, first the products for
            // the type and then the selected product.
            Dictionary<string, string> f = new Dictionary<string, string> { { "ddlPostSchool", "1" }, { "ddlPayMethod", "1" }, { "ddlUser", "1" }, { "ddlDiscount", "10" }, { "ddlDiscountDecimal", "0" },
                { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxBillID", bill }, { "ddlProductType", "2$0" }, { "__EVENTTARGET", "ddlProductType" } };
            user.Post(f);
            f["ddlProduct"] = "2324001";
            f["__EVENTTARGET"] = "ddlProduct";
            user.Post(f);
            // The event target is cleared so the next posts act through their buttons instead of a
            // dropdown change.
            f["__EVENTTARGET"] = "";
            user.Post(new Dictionary<string, string>(f) { { "tbxAmount", "2" }, { "tbxUnitPrice", "30.00" }, { "btnAddItem", "增 加" } });
            // Pays 2 × 30 = 60.00 in full.
            user.Post(new Dictionary<string, string>(f) { { "tbxThenPaid", "60.00" }, { "btnPost", "确定支付" } });

            // 消费单列表的“打印”以单号打开新库自带的默认消费单报表：预览为打印引擎画出的图片
            string list = user.Get("Register/StuBill.aspx?StudentID=2324001");
            Assert.Contains("__mt_PrintConfirm(" + bill + ")", list);
            // Reads the path from the list's window.open script, removes its script escapes and
            // appends the bill number, which the script would have concatenated at run time.
            string preview = Regex.Unescape(Regex.Match(list, "window\\.open\\('/([^']*)'\\+").Groups[1].Value) + bill;
            // "BM" is the signature at the start of a bitmap file, so the preview returned an
            // image.
            Assert.StartsWith("BM", user.Get(preview));
            Assert.Equal("Report/GetPreview.aspx?ReportID=" + Default(ReportClass.ReportLocation.消费单) + "&KeyID=" + bill, preview);

            // 提交到打印队列（报表的 doctype 为 2，A4 单据）
            Assert.Equal("0", user.Get("Report/request.ashx?schoolid=1&doctype=2"));
            Assert.Contains("成功提交打印队列", user.Get(preview + "&print=1&Title=" + Uri.EscapeDataString("消费单")));
            Assert.Equal("1", user.Get("Report/request.ashx?schoolid=1&doctype=2"));
            Assert.Equal("1", user.Get("Report/request.ashx?schoolid=1&doctype=0"));
            Assert.Equal("0", user.Get("Report/request.ashx?schoolid=1&doctype=3"));

            // 打印客户端：校区登录后取走队列中的文档
            SiteClient client = new SiteClient(site);
            client.Url = "http://127.0.0.1:" + site.Port + "/webapi/Print.asmx/GetFiles";
            // Before SchoolLogin, GetFiles returns a nil result, so nothing can be taken without
            // logging in.
            Assert.Contains("xsi:nil=\"true\"", client.Post(new Dictionary<string, string> { { "schoolid", "1" }, { "doctype", "2" } }));
            client.Url = "http://127.0.0.1:" + site.Port + "/webapi/Print.asmx/SchoolLogin";
            // The print client sends the MD5 of the campus hardware password. A result of 1 means
            // it logged in.
            Assert.Contains(">1</int>", client.Post(new Dictionary<string, string> { { "SchoolID", "1" }, { "Password", SiteClient.Md5("hw123") }, { "Params", "" }, { "Version", "1" } }));
            client.Url = "http://127.0.0.1:" + site.Port + "/webapi/Print.asmx/GetFiles";
            string files = client.Post(new Dictionary<string, string> { { "schoolid", "1" }, { "doctype", "2" } });
            Assert.Contains("单号：" + bill, files);
            Assert.Contains("学员：打印生", files);
            Assert.Contains("教材费", files);
            Assert.Contains("经办：系统管理员", files);

            // Taking the files empties the Printing table, and the queue count drops back to 0.
            Assert.Equal(0L, site.Sql("select count(*) from Printing"));
            Assert.Equal("0", user.Get("Report/request.ashx?schoolid=1&doctype=2"));
        }

        [Fact]
        public void Report_page_is_transformed_for_the_print_client_and_previewed_as_an_image()
        {
            long pid = SeedPayment();
            long rid = Default(ReportClass.ReportLocation.充值单);
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            string xml = c.Get("Report/getxml.ashx?ReportID=" + rid + "&KeyID=" + pid);
            // getxml returns the page rewritten for the print client: a page-setting header
            // followed by positioned text elements in millimetres.
            Assert.StartsWith("<html><head><pagesetting>", xml);
            Assert.Contains("<text x=\"0\" y=\"19mm\">学员：李四</text><text x=\"100mm\" y=\"19mm\">经办：系统管理员</text>", xml);
            Assert.Contains("金额：300.00", xml);

            // 预览：打印引擎画出的第一页
            Assert.StartsWith("BM", c.Get("Report/GetPreview.aspx?ReportID=" + rid + "&KeyID=" + pid));

            // 签到页询问打印时，考勤号以预览读取的 KeyID 交给默认考勤单报表
            Assert.Contains("GetPreview.aspx?ReportID=" + Default(ReportClass.ReportLocation.考勤单) + "&KeyID='+id", c.Get("Register/AddConsume.aspx"));

            // 禁用的报表不出内容
            site.Sql("insert into Report (ReportName, DataSetID, Content, LockState) select ReportName, DataSetID, Content, 0 from Report where ReportID = " + rid);
            Assert.Contains("报表已禁用", c.Get("Report/getxml.ashx?ReportID=" + site.Sql("select max(ReportID) from Report") + "&KeyID=" + pid));
        }

        [Fact]
        public void Print_client_logged_in_as_the_school_gets_the_report_page_without_a_staff_login()
        {
            long pid = SeedPayment();
            long rid = Default(ReportClass.ReportLocation.充值单);
            site.Sql("update School set HardwarePwd = 'hw123' where SchoolID = 1");
            SiteClient client = new SiteClient(site);
            // With no staff or campus login, the page refuses to return report content.
            Assert.Contains("登录失败", client.Get("Report/getxml.ashx?ReportID=" + rid + "&KeyID=" + pid));
            // 打印客户端以校区登录后取报表内容
            client.Url = "http://127.0.0.1:" + site.Port + "/webapi/Print.asmx/SchoolLogin";
            Assert.Contains(">1</int>", client.Post(new Dictionary<string, string> { { "SchoolID", "1" }, { "Password", SiteClient.Md5("hw123") }, { "Params", "" }, { "Version", "1" } }));
            string xml = client.Get("Report/getxml.ashx?ReportID=" + rid + "&KeyID=" + pid);
            Assert.StartsWith("<html><head><pagesetting>", xml);
            Assert.Contains("金额：300.00", xml);
        }

        [Fact]
        public void List_print_hands_the_report_url_to_the_print_client_through_its_protocol_link()
        {
            long rid = Default(ReportClass.ReportLocation.充值单);
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // ReportControl 的链接经 __mt_ListPrint 打开 Photograph：载入后以 VerifyPlugins、__mt_Link 转到 cytania:// 地址
            string b = c.Get("Report/Photograph.aspx?ReportID=" + rid + "&KeyID=7&DocType=2");
            Assert.Contains("function VerifyPlugins()", b);
            Assert.Contains("function __mt_Link(url)", b);
            Assert.Contains("__mt_Link(\"cytania://type=2&", b);
            // The getxml URL is passed percent-encoded inside the link, with the report ID and
            // KeyID 7 in it.
            Assert.Contains("xmlurl=report%2fgetxml.ashx%3fReportID%3d" + rid + "%26KeyID%3d7", b);
        }

        [Fact]
        public void Receipt_list_prints_a_receipt_through_the_default_receipt_report()
        {
            long pid = SeedPayment();
            long rid = Default(ReportClass.ReportLocation.充值单);
            // A student row and a locked-in insert time let the receipt list show this payment.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (7, '李四', 1, '总校', 1, 1, '2026-01-01')");
            site.Sql("update Payment set InsertTime = '2026-01-05 10:00:00', LockState = 1 where StudentID = 7");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            string b = c.Get("Register/StuPayment.aspx?StudentID=7");
            // The receipt ID is URL-encoded by the page's script before it is appended to the
            // preview URL.
            Assert.Contains("GetPreview.aspx?ReportID=" + rid + "&KeyID='+encodeURIComponent(id)", b);
            Assert.Contains("__mt_PrintConfirm(" + pid + ");", b);
            // 手机版的充值单列表同样
            Assert.Contains("__mt_PrintConfirm(" + pid + ");", c.Get("Mobile/Register/StuPayment.aspx?StudentID=7"));
        }

        [Fact]
        public void Amount_in_words_for_the_print_templates_keeps_the_wan_and_reads_two_fraction_digits()
        {
            // 报表模板的 MTString:CHSMoney：中间四位以零结尾时仍有“万”，多于两位的小数只读角、分
            VELLEREN.MTString mt = new VELLEREN.MTString();
            // 101000000 splits as 1|0100|0000. The middle group 0100 reads 零壹佰 and keeps 万 even
            // though it ends in zeros.
            Assert.Equal("壹亿零壹佰万元整", mt.CHSMoney("101000000"));
            // 111005678 splits as 1|1100|5678 and gives 壹亿, 壹仟壹佰万, then 伍仟陆佰柒拾捌元.
            Assert.Equal("壹亿壹仟壹佰万伍仟陆佰柒拾捌元整", mt.CHSMoney("111005678"));
            // Only the first two decimals are read: .33 gives 叁角叁分, and the remaining digits are
            // dropped.
            Assert.Equal("叁拾叁元叁角叁分", mt.CHSMoney("33.333333"));
        }
    }

    /// <summary>
    /// 超级分析器的学费提成（db.EasyAnalyzer.TeacherLessons.Get03）在新建的库上：考勤按正常、本班补课、他班补课分开
    /// </summary>
    [Collection("001 核心库")]
    public class EasyAnalyzerFeeTests
    {
        [Fact]
        public void Consumed_fees_are_split_into_normal_own_class_and_other_class_make_ups()
        {
            // Makes sure the core database exists before pi.db is used directly.
            CoreDatabase.Ensure();
            VELLEREN.pi.db.exc1("insert into Class (ClassID, ClassName, ClassType, TeacherID, TeacherName, SchoolID) values (2001, '甲班', 1, 9, '赵老师', 1)");
            VELLEREN.pi.db.exc1("insert into Class (ClassID, ClassName, ClassType, TeacherID, TeacherName, SchoolID) values (2002, '乙班', 1, 8, '钱老师', 1)");
            VELLEREN.pi.db.exc1("insert into LessonTime (LessonTimeID, ClassID, StartDate, EndDate, Lessons, TeacherID, TeacherName) values (901, 2001, '2025-06-03 09:00:00', '2025-06-03 10:00:00', 1, 9, '赵老师')");
            VELLEREN.pi.db.exc1("insert into StuClass (StuClassID, StudentID, ClassID) values (801, 1, 2001)");
            VELLEREN.pi.db.exc1("insert into StuClass (StuClassID, StudentID, ClassID) values (802, 2, 2002)");
            // Four attendance rows on lesson 901: 100 normal for the own class, 30 own-class
            // make-up, 50 make-up by a student of class 2002, and 7 with AtStateID 4.
            VELLEREN.pi.db.exc1("insert into Attend (LessonTimeID, StuClassID, AtStateID, MakeUp, Price) values (901, 801, 1, 0, 100)");
            VELLEREN.pi.db.exc1("insert into Attend (LessonTimeID, StuClassID, AtStateID, MakeUp, Price) values (901, 801, 2, 1, 30)");
            VELLEREN.pi.db.exc1("insert into Attend (LessonTimeID, StuClassID, AtStateID, MakeUp, Price) values (901, 802, 1, 1, 50)");
            VELLEREN.pi.db.exc1("insert into Attend (LessonTimeID, StuClassID, AtStateID, MakeUp, Price) values (901, 801, 4, 0, 7)");

            // Picks teacher 9's row from the result. The 0.1m argument is the rate applied to the
            // total consumed fee.
            System.Data.DataRow r = VELLEREN.db.EasyAnalyzer.TeacherLessons.Get03(1, -1, "2025-06-01", "2025-06-30", 0.1m, true).Select("工号 = 9")[0];
            Assert.Equal(1, (int)r["课次"]);
            Assert.Equal(4, (int)r["听课人次"]);
            // 100 + 30 + 50 + 7 = 187. Normal is 100 + 7 = 107, since the AtStateID 4 row is not a
            // make-up. The commission is 187 × 0.1 = 18.7.
            Assert.Equal(187m, (decimal)r["总消耗学费"]);
            Assert.Equal(107m, (decimal)r["正常消耗"]);
            Assert.Equal(30m, (decimal)r["本班补课"]);
            Assert.Equal(50m, (decimal)r["他班补课"]);
            Assert.Equal(18.7m, (decimal)r["提成金额"]);

            // 只计出勤：旷课的不算
            r = VELLEREN.db.EasyAnalyzer.TeacherLessons.Get03(1, -1, "2025-06-01", "2025-06-30", 0.1m, false).Select("工号 = 9")[0];
            // With the last argument false, the 7 of the AtStateID 4 row drops out: 187 - 7 = 180.
            Assert.Equal(180m, (decimal)r["总消耗学费"]);
        }
    }
}
