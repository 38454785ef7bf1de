/*
 * Drives the front-desk, consultant and academic-affairs pages of a running site over HTTP, and
 * checks both the returned HTML and the database rows left behind. FrontDeskTests shares one
 * SiteFixture across its tests, so its constructor seeds a catalogue (course, classroom, class,
 * fee, storeroom, commodity) once, and the tests then add their own students and rows under
 * distinct names or explicit IDs. The helpers log in, insert a student by SQL, gather the billing
 * form's fields, and replay the postbacks a browser would send to pick a product, add it and pay.
 * Assertions read values back through site.Sql, often joining several columns with || into one
 * string so one Equal checks them all. The two classes in the "swq" collection each start a site
 * with a rewritten Web.config through ServiceTests.WithConfig.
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
    /// 001 的前台学员页（Register、Consultant、ConsultManage、Affairs）：报班收费、买课时包与退课时、退货、服务与收费项、
    /// 积分兑换、评分与优惠券、控制面板的页签、顾问的学员、结果原因与回访，经 HTTP 访问启动的站点。
    /// </summary>
    public class FrontDeskTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// The one fixture given to every test in this class through IClassFixture, so rows written
        /// by one test stay visible to the next. Tests therefore use their own student names,
        /// explicit IDs, or max() lookups rather than assuming empty tables.
        /// </summary>
        private readonly SiteFixture site;

        /// <summary>
        /// xUnit builds a new instance for each test, so this constructor runs before every test.
        /// The count check on the 钢琴 course lets only the first run insert the shared catalogue.
        /// Later runs return early and reuse those rows.
        /// </summary>
        public FrontDeskTests(SiteFixture site)
        {
            this.site = site;
            // 课程、教室、班级、收费项目与积分商品由站点缓存，故在打开任何页面前一次建好
            if ((long)site.Sql("select count(*) from Course where CourseName = '钢琴'") > 0) return;
            // Later tests address the seeded rows as ID 1 (ddlProduct "1", ClassroomID 1,
            // OtherFeeID 1, ddlStoreroom "1", StoCommodityID 1), so these inserts must land as the
            // first rows of their tables. The course price of 100 per lesson is the figure most
            // money assertions below are built from.
            site.Sql("insert into Course (CourseName, CourseTypeID, UnitPrice, LessonMinute, Orders, LockState, UnitID, UnitName) values ('钢琴', 1, 100, 45, 1, 1, 1, '课时')");
            site.Sql("insert into Classroom (ClassroomName, SchoolID, Seating, Orders, LockState) values ('101', 1, 10, 1, 1)");
            // The class is given an explicit ID, 20260001, which many tests hard-code. Its
            // PlanCount of 10 is raised to 100 by SellClassAndRenew, because other tests enrol
            // students here directly.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, ClassType, TeacherID, TeacherName, StartDate, Lessons, PlanCount) values (20260001, '钢琴一班', 1, '钢琴', 1, '总校', 0, 1, '系统管理员', '2026-06-01', 10, 10)");
            // The fee item's price of 10 per time drives the bus-fee sums below. For example, 5
            // times cost 50, 4 times less a discount of 4 give 36, and a refund of 2 times at 10
            // returns 20.
            site.Sql("insert into OtherFee (OtherFeeName, QType, UnitName, Price, Orders, LockState) values ('校车', 1, '次', 10, 1, 1)");
            site.Sql("insert into Storeroom (StoreroomName, SchoolID, Sell, Orders, LockState) values ('总仓', 1, 1, 1, 1)");
            // The commodity costs 10 points each and has 20 in stock.
            // Points_are_added_then_exchanged expects 总仓(20) on the page, then 18 in stock and 50
            // − 2×10 = 30 points after exchanging two.
            site.Sql("insert into Commodity (CommodityName, CommodityTypeID, UnitName, UnitPrice, AllowPoints, Points, Amount, Orders, LockState) values ('笔记本', 0, '本', 5, 1, 10, 20, 1, 1)");
            // The storeroom stock row carries the same 20 as the commodity. The exchange test
            // reads this row back as StoCommodityID 1 after the sale.
            site.Sql("insert into StoCommodity (CommodityID, CommodityName, StoreroomID, StoreroomName, Amount) values (1, '笔记本', 1, '总仓', 20)");
        }

        #region 辅助
        /// <summary>
        /// Returns a fresh SiteClient already logged in as the admin account. Each test that calls
        /// it gets its own client instead of sharing one with other tests.
        /// </summary>
        private SiteClient Admin()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            return c;
        }

        /// <summary>
        /// Inserts a minimal student in school 1, with consultant 1 and a fixed phone, then reads
        /// back max(StudentID) as the new row's ID. The consultant test later asserts that this
        /// phone appears on the student's detail page.
        /// </summary>
        private long NewStudent(string name)
        {
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName, Phone, StudentType, UserID, InsertTime, ConsultantID, ConsultantName) values ('" + name + "', 1, '总校', '13700000000', 1, 1, '2026-01-01', 1, '系统管理员')");
            return (long)site.Sql("select max(StudentID) from Student");
        }

        /// <summary>
        /// 收费页（已打开）的表单：校区、录入员、现金收款与页面给出的单号
        /// </summary>
        private static Dictionary<string, string> BillForm(SiteClient c)
        {
            // Builds the fields a browser would post from an open billing page: school, product
            // type, amount, discount lists, pay method, clerk, a timestamp, and the bill number
            // the page generated. Callers add to or overwrite entries before posting. If the bill
            // number input is not found, the regex group yields an empty string rather than
            // throwing.
            return new Dictionary<string, string>
            {
                { "ddlPostSchool", "1" }, { "ddlProductType", "0$0" }, { "tbxAmount", "1" }, { "ddlDiscount", "10" }, { "ddlDiscountDecimal", "0" },
                { "ddlPayMethod", "1" }, { "ddlUser", "1" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                { "tbxBillID", Regex.Match(c.Body, "value=\"(\\d+)\" name=\"tbxBillID\"").Groups[1].Value }
            };
        }

        /// <summary>
        /// 以收费页卖给学员一项产品（type 为产品类别的值），现金付清
        /// </summary>
        private void Sell(SiteClient c, long studentID, string type, string productID, string amount, string price, string discount = null)
        {
            // Replays the browser sequence for one sale: open the bill page, post the type
            // dropdown so the product list fills, post the product so price and unit load, add the
            // item, then pay. The steps must stay in this order, because each postback supplies
            // the options the next field is chosen from.
            c.Get("Register/PostSellBill.aspx?StudentID=" + studentID);
            Dictionary<string, string> f = BillForm(c);
            f["ddlProductType"] = type;
            // Setting __EVENTTARGET to the dropdown's name makes WebForms treat the post as that
            // control's change event, not as a button click.
            f["__EVENTTARGET"] = "ddlProductType";
            c.Post(f);
            f["ddlProduct"] = productID;
            f["__EVENTTARGET"] = "ddlProduct";
            c.Post(f);
            // The event target is cleared so the next post counts as the Add button click rather
            // than another product change.
            f["__EVENTTARGET"] = "";
            f["tbxAmount"] = amount;
            f["tbxUnitPrice"] = price;
            // The button is added to a copy of the form, so btnAddItem is not carried into the
            // final payment post. If it were, that post would add the item a second time.
            c.Post(new Dictionary<string, string>(f) { { "btnAddItem", "增 加" } });
            // Pays exactly what the page computed after adding the item. The pattern expects value
            // to come before name in the input tag, as in BillForm.
            f["tbxThenPaid"] = Regex.Match(c.Body, "value=\"([^\"]*)\"[^>]*name=\"tbxThenPaid\"").Groups[1].Value;
            // An optional whole-bill discount, recorded as a negative amount. For example, 4 ×
            // 10.00 with "-4" gives a payable of 36.
            if (discount != null) f["tbxDiscount"] = discount;
            c.Post(new Dictionary<string, string>(f) { { "btnPost", "确定支付" } });
        }

        /// <summary>
        /// 新学员在收费页缴费报班（钢琴一班，课时包 A），再以续报单续报（课时包 B 归此选班备用），busFee 时续报单上另加一项校车费；返回学号
        /// </summary>
        private long SellClassAndRenew(SiteClient c, string name, bool busFee)
        {
            // Makes two passes over the billing page. The first, with ClassID, enrols the new
            // student in the piano class and creates package A. The second, with StuClassID,
            // renews that enrolment and creates package B. With busFee set, only the renewal bill
            // gets an extra bus-fee line. Tests that edit "the renewal bill" take max(BillID) for
            // the student.
            long sid = NewStudent(name);
            // 别的测试直接写入此班的学员也占座位
            site.Sql("update Class set PlanCount = 100 where ClassID = 20260001");
            foreach (string url in new[] { "ClassID=20260001", "StuClassID=" })
            {
                // The StuClassID query runs only on the second pass, after the first bill has been
                // paid and the enrolment row exists. If no row existed, site.Sql would give null
                // and ToString would throw before the page opened.
                c.Get("Register/PostSellBill.aspx?StudentID=" + sid + "&" + url + (url.EndsWith("=") ? site.Sql("select StuClassID from StuClass where StudentID = " + sid).ToString() : ""));
                Dictionary<string, string> f = BillForm(c);
                // url.EndsWith("=") is true only for the renewal pass, so the bus fee appears only
                // on the second bill.
                if (busFee && url.EndsWith("="))
                {
                    foreach (string[] step in new[] { new[] { "ddlProductType", "2$0" }, new[] { "ddlProduct", "1" } })
                    {
                        f[step[0]] = step[1];
                        f["__EVENTTARGET"] = step[0];
                        c.Post(f);
                    }
                    f["__EVENTTARGET"] = "";
                    // The bus fee is added at 10.00 with BillForm's default amount of 1. The price
                    // goes only into the posted copy, so f keeps no tbxUnitPrice entry for the
                    // payment post.
                    c.Post(new Dictionary<string, string>(f) { { "tbxUnitPrice", "10.00" }, { "btnAddItem", "增 加" } });
                }
                // Each pass pays its own bill in full before the next pass opens the page again.
                PayBill(c, f);
            }
            return sid;
        }

        /// <summary>
        /// 以页面给出的实收付清收费页（已打开）上的账单
        /// </summary>
        private static void PayBill(SiteClient c, Dictionary<string, string> f)
        {
            // Clears any event target and argument left in f by the caller, such as GridView1 with
            // Delete$0. Otherwise the payment post would repeat that grid event instead of
            // clicking btnPost.
            f["__EVENTTARGET"] = "";
            f["__EVENTARGUMENT"] = "";
            // Reads the amount the page now shows, so the payment always matches the bill as
            // edited.
            f["tbxThenPaid"] = Regex.Match(c.Body, "value=\"([^\"]*)\"[^>]*name=\"tbxThenPaid\"").Groups[1].Value;
            c.Post(new Dictionary<string, string>(f) { { "btnPost", "确定支付" } });
        }
        #endregion

        /// <summary>
        /// Checks two page rules: the quantity box stays editable for a per-lesson course, and is
        /// disabled once a per-term course is chosen.
        /// </summary>
        [Fact]
        public void Desk_bill_lets_the_quantity_of_a_lesson_course_be_typed_and_locks_a_term_course()
        {
            SiteClient c = Admin();
            // 课程页新增一门按学期的课（单位下拉“学期”为 1，存为单位 2）
            c.Get("Mobile/Admin/Course.aspx");
            // Creates the term course through the admin course page, not by SQL, so it gets
            // whatever unit and fields that page stores.
            c.Post(new Dictionary<string, string> { { "ddlCourseType", "1" }, { "tbxCourseName", "前台期课" }, { "ddlUnit", "1" }, { "tbxUnitPrice", "1200" }, { "tbxLessonMinute", "45" }, { "btnAdd", "新 增" } });
            string term = site.Sql("select CourseID from Course where CourseName = '前台期课'").ToString();
            c.Get("Register/PostSellBill.aspx?StudentID=" + NewStudent("数量生"));
            // 未开启优惠（FavEnabled）时页面锁住折扣下拉（Enabled = false）：如 .NET 写成 disabled，不能选折扣
            Assert.Matches("name=\"ddlDiscount\"[^>]*disabled=\"disabled\"", c.Body);
            Dictionary<string, string> f = BillForm(c);
            // 不设 SemesterMultiAmount 时按期的课只卖一份，数量框锁住；按课时的课（钢琴）可填课时数
            foreach (string[] step in new[] { new[] { "ddlProductType", "1$0" }, new[] { "ddlProduct", "1" } })
            {
                f[step[0]] = step[1];
                f["__EVENTTARGET"] = step[0];
                c.Post(f);
            }
            // Product 1 is the seeded piano course sold per lesson, so the amount input must not
            // carry a disabled attribute.
            Assert.DoesNotMatch("name=\"tbxAmount\"[^>]*disabled", c.Body);
            // __EVENTTARGET still names ddlProduct from the last loop step, so this post is again
            // a product change, this time to the term course.
            f["ddlProduct"] = term;
            c.Post(f);
            Assert.Matches("name=\"tbxAmount\"[^>]*disabled", c.Body);
        }

        [Fact]
        public void Finding_a_student_to_add_to_a_class_matches_the_middle_of_the_name()
        {
            // The explicit ID and PYSimple value let the test search for text from the middle of
            // both the name and the simple code.
            site.Sql("insert into Student (StudentID, StudentName, PYSimple, SchoolID, SchoolName) values (22600003, '欧阳查找', 'OYCZ', 1, '总校')");
            SiteClient c = Admin();
            // 同学员列表：姓名、拼音简码含关键字即可，不必从头写起
            foreach (string key in new[] { "查找", "YCZ" })
            {
                // The search page is reloaded for each key, so each search starts from a fresh
                // form.
                c.Get("Register/AddStudent.aspx");
                c.Post(new Dictionary<string, string> { { "tbxStudentID", key }, { "btnSearch", "查 找" } });
                // Joining the URL and the body lets the assertion pass whether the ID appears in
                // the address reached or in a link on the page.
                Assert.Contains("StudentID=22600003", c.Url + c.Body);
            }
        }

        [Fact]
        public void Term_course_sold_with_its_class_at_the_desk_does_not_expire_the_same_day()
        {
            // 课程页新增一门按学期的课，其班级在收费页开单付清：学期不按单位推算到期（BillManager.GetExpiryDate），选班不会当天到期
            SiteClient c = Admin();
            c.Get("Mobile/Admin/Course.aspx");
            // The new course uses unit option 1 at 1500. Its ID is read back by name, because the
            // page assigns it.
            c.Post(new Dictionary<string, string> { { "ddlCourseType", "1" }, { "tbxCourseName", "学期课" }, { "ddlUnit", "1" }, { "tbxUnitPrice", "1500" }, { "tbxLessonMinute", "45" }, { "btnAdd", "新 增" } });
            string course = site.Sql("select CourseID from Course where CourseName = '学期课'").ToString();
            // The class spans a school year with 40 lessons and points at the new course. Its
            // explicit ID lets the bill page open preselected on it.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, ClassType, TeacherID, TeacherName, StartDate, EndDate, Lessons, PlanCount) values (22660001, '学期班', " + course + ", '学期课', 1, '总校', 0, 1, '系统管理员', '2026-09-01', '2027-06-30', 40, 10)");
            long sid = NewStudent("学期生");
            c.Get("Register/PostSellBill.aspx?StudentID=" + sid + "&ClassID=22660001");
            // The ClassID in the URL makes the page prefill the course line, so the bill is paid
            // without choosing a product.
            PayBill(c, BillForm(c));
            // ifnull turns a null ServiceEnd into an empty string. "学期|" therefore means the line
            // keeps its term unit and has no end date worked out from that unit.
            Assert.Equal("学期|", site.Sql("select UnitName || '|' || ifnull(ServiceEnd, '') from BillItem where ProductID = " + course));
            // The enrolment is stored with QType 2 and no expiry date, which is what keeps it from
            // expiring on the day of sale.
            Assert.Equal("2|", site.Sql("select QType || '|' || ifnull(ExpiryDate, '') from StuClass where StudentID = " + sid));
        }

        [Fact]
        public void Registered_student_picks_a_class_and_pays_the_bill_from_the_control_panel()
        {
            long sid = NewStudent("报班生");
            SiteClient c = Admin();
            // Passing both IDs opens the add-to-class page with this student and the piano class
            // already chosen.
            c.Get("Register/AddStudent.aspx?StudentID=" + sid + "&ClassID=20260001");
            Assert.Contains("钢琴一班", c.Body);
            // “时间冲突检查”打开它的 data-url（Register/TimeConflict），所选班级与学员的课没有冲突
            Match ct = Regex.Match(c.Body, "<div id=\"ct\" onclick=\"window.open\\(this.getAttribute\\(&#39;data-url&#39;\\)\\)\" data-url=\"([^\"]+)\"");
            Assert.True(ct.Success);
            // The link is HTML-decoded so &amp; becomes &, and its leading "../Register/" is cut
            // off so the rest can be joined to "Register/" like every other path here.
            Assert.Contains("没有上课时间冲突。", c.Get("Register/" + HttpUtility.HtmlDecode(ct.Groups[1].Value).Substring("../Register/".Length)));
            // The page is opened again because the client last visited the conflict page, and the
            // pay button must be posted from the add-to-class page.
            c.Get("Register/AddStudent.aspx?StudentID=" + sid + "&ClassID=20260001");
            // 缴费报班转到学员的控制面板，打开的页签为以所选班级开单的收费页
            c.Post(new Dictionary<string, string> { { "btnPay", "缴费报班" } });
            Assert.Contains("StuControlPanel.aspx", c.Url);
            // The panel shows the chosen tab in an iframe whose src is in single quotes. The src
            // is decoded before being compared and opened.
            string src = HttpUtility.HtmlDecode(Regex.Match(c.Body, "iframe[^>]*src='([^']*)'").Groups[1].Value);
            Assert.StartsWith("PostSellBill.aspx?StudentID=" + sid, src);
            c.Get("Register/" + src);
            Dictionary<string, string> f = BillForm(c);
            // Ten remaining lessons at the course price of 100 give 1000, which is paid here.
            f["tbxThenPaid"] = "1000.00";
            c.Post(new Dictionary<string, string>(f) { { "btnPost", "确定支付" } });

            // 一张付清的账单，学员进了班级，课时为班级余下的 10 课时
            Assert.Equal("1000|1000", site.Sql("select Payables || '|' || Payed from Bill where StudentID = " + sid));
            // The enrolment holds all 10 lessons of the class, matching the 1000 paid at 100 each.
            Assert.Equal(10m, Convert.ToDecimal(site.Sql("select Lessons from StuClass where ClassID = 20260001 and StudentID = " + sid)));
            string billID = site.Sql("select BillID from Bill where StudentID = " + sid).ToString();
            Assert.Contains(billID, c.Get("Register/StuBill.aspx?StudentID=" + sid));
            long stuClassID = (long)site.Sql("select StuClassID from StuClass where StudentID = " + sid);
            // The purchase log for the enrolment lists the same bill, reached through its
            // StuClassID.
            Assert.Contains(billID, c.Get("Register/BuyLessonsLog.aspx?StuClassID=" + stuClassID));
        }

        [Fact]
        public void Bought_lessons_become_a_package_that_is_renamed_and_returns_two_lessons_to_the_wallet()
        {
            long sid = NewStudent("课时包生");
            SiteClient c = Admin();
            // Sells 10 lessons of course 1 at 100.00, which the site stores as a lesson package
            // rather than an enrolment.
            Sell(c, sid, "1$0", "1", "10", "100.00");
            long pkg = (long)site.Sql("select StuCourseID from StuCourse where StudentID = " + sid);
            Assert.Equal("10|100", site.Sql("select Lessons || '|' || UnitPrice from StuCourse where StuCourseID = " + pkg));
            Assert.Contains("已创建课时包", c.Get("Register/StuProduct.aspx?StudentID=" + sid));

            // A remark written by SQL must appear on the package edit page, which shows the form
            // loads the stored row.
            site.Sql("update StuCourse set Remark = '周末用' where StuCourseID = " + pkg);
            Assert.Contains("周末用", c.Get("Register/PostStuCourse.aspx?StudentID=" + sid + "&StuCourseID=" + pkg));
            // 选“全部课程”：课时包列表按首版的范围码显示为“共享”
            string all = Regex.Match(c.Body, "<option[^>]*value=\"(\\d)\">全部课程<").Groups[1].Value;
            c.Post(new Dictionary<string, string> { { "tbxTitle", "钢琴十课时" }, { "ddlUseScope", all }, { "ddlStuClass", "0" }, { "ddlLockState", "1" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" } });
            Assert.Contains("钢琴十课时", c.Body);

            // 退 2 课时：按课价退回钱包，课时包余 8 课时；退的多于所余的不受理
            c.Get("Register/BackLessons.aspx?StuCourseID=" + pkg);
            c.Post(new Dictionary<string, string> { { "tbxLessons", "2" }, { "tbxRemark", "退两节" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "退课时" } });
            // Two lessons at the package price of 100 give 200 on the refund row.
            Assert.Equal(200m, Convert.ToDecimal(site.Sql("select TotalPrice from BackLessons where StuCourseID = " + pkg)));
            // The wallet holds 200 after the refund, since the new student was inserted with no
            // money in it.
            Assert.Equal(200m, Convert.ToDecimal(site.Sql("select AvailableMoney from Student where StudentID = " + sid)));
            // 10 − 2 leaves 8 lessons on the package list.
            Assert.Contains("余：8", c.Get("Register/StuCourse.aspx?StudentID=" + sid));
            Assert.Contains("共享", c.Body);
            c.Get("Register/BackLessons.aspx?StuCourseID=" + pkg);
            // 不受理时转到产品的出错页：报出原因，不给“发送”错误报告，不记退款
            Assert.ThrowsAny<Exception>(() => c.Post(new Dictionary<string, string> { { "tbxLessons", "9" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "退课时" } }));
            Assert.EndsWith("/Error.aspx", c.Url);
            Assert.Contains("课时超出总量", c.Body);
            // The error page gives the reason but not the name of the class that raised it, and
            // offers no button to send a report.
            Assert.DoesNotContain("StuCourseManager", c.Body);
            Assert.DoesNotContain("btnSendBUG", c.Body);
            // The rejected refund adds no second BackLessons row.
            Assert.Equal(1L, site.Sql("select count(*) from BackLessons where StuCourseID = " + pkg));
            // 之后打开不存在的页面，出错页只报找不到文件
            Assert.Contains("找不到文件：/Register/NoSuch.aspx", c.Get("Register/NoSuch.aspx"));
            // The later not-found error must not still show the earlier message.
            Assert.DoesNotContain("课时超出总量", c.Body);
        }

        [Fact]
        public void Purchase_log_of_a_one_to_one_class_lists_the_bill_of_the_package_it_was_opened_with()
        {
            // 一对一开班（Register/PostOneClass）以买来的课时包开班：选班记下课时包（StuCourseID），课时包不记选班
            long sid = NewStudent("一对一购课生");
            SiteClient c = Admin();
            Sell(c, sid, "1$0", "1", "10", "100.00");
            // Builds an enrolment with INSERT … SELECT so that its StuCourseID comes from the
            // package just sold. The package itself is left without a StuClassID.
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, StuCourseID, ScStateID, Lessons, UnitPrice, QType, DateAndTime, SchoolID, SchoolName) select 2275002, StudentID, '一对一购课生', 2275002, '一对一购课班', StuCourseID, 1, 10, 100, 1, '2026-12-01', 1, '总校' from StuCourse where StudentID = " + sid);
            // The log is found only by following the enrolment's StuCourseID to the package, and
            // from the package to its bill.
            Assert.Contains(site.Sql("select BillID from Bill where StudentID = " + sid).ToString(), c.Get("Register/BuyLessonsLog.aspx?StuClassID=2275002"));
        }

        [Fact]
        public void Deleting_a_refund_of_a_second_package_gives_the_enrolment_its_lessons_back()
        {
            // 选班以课时包 A 上课，续报的课时包 B 也归此选班：退 B 的 2 课时后删去该退课，选班总课时回到 20
            long sid = NewStudent("续包退课生");
            SiteClient c = Admin();
            // Two sales of 10 lessons give two packages.
            Sell(c, sid, "1$0", "1", "10", "100.00");
            Sell(c, sid, "1$0", "1", "10", "100.00");
            // b = a + 1 expects the second sale's package to take the next ID after the first.
            long a = (long)site.Sql("select min(StuCourseID) from StuCourse where StudentID = " + sid), b = a + 1;
            // The enrolment starts on package A with 20 lessons, the total of both packages.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, StuType, StuCourseID, ScStateID, Lessons, UnitPrice, QType, DateAndTime, SchoolID, SchoolName) values (" + sid + ", '续包退课生', 20260001, '钢琴一班', 1, " + a + ", 1, 20, 100, 1, '2026-06-01', 1, '总校')");
            // Ties both packages to the new enrolment, so refunding from B must change the
            // enrolment's total.
            site.Sql("update StuCourse set StuClassID = (select max(StuClassID) from StuClass), UseState = 1 where StudentID = " + sid);
            c.Get("Register/BackLessons.aspx?StuCourseID=" + b);
            c.Post(new Dictionary<string, string> { { "tbxLessons", "2" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "退课时" } });
            // 20 − 2 refunded from B leaves 18 on the enrolment.
            Assert.Equal(18m, Convert.ToDecimal(site.Sql("select Lessons from StuClass where StudentID = " + sid)));
            // Deletes the first row of the refund grid on the same page, which is the refund just
            // made. This gives the 2 lessons back: 18 + 2 = 20.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Delete$0" } });
            Assert.Equal(20m, Convert.ToDecimal(site.Sql("select Lessons from StuClass where StudentID = " + sid)));
        }

        [Fact]
        public void Editing_a_renewal_bill_recounts_the_class_its_package_belongs_to()
        {
            // 缴费报班（课时包 A）后续报 10 课时（课时包 B 归此选班备用），再把续报单改为 5 课时
            SiteClient c = Admin();
            long sid = SellClassAndRenew(c, "改续报生", false);
            // The renewal bill was paid second, so it has the larger BillID.
            string bill = site.Sql("select max(BillID) from Bill where StudentID = " + sid).ToString();
            // Opening the bill page with a BillID edits that bill instead of starting a new one.
            c.Get("Register/PostSellBill.aspx?BillID=" + bill + "&StudentID=" + sid);
            Dictionary<string, string> f = BillForm(c);
            f["__EVENTTARGET"] = "GridView1";
            f["__EVENTARGUMENT"] = "Edit$0";
            // Edit$0 puts the first grid row, the course line, into edit mode.
            c.Post(f);
            // In WebForms naming, ctl02 is the first data row after the header, and its ctl00
            // control is the row's update link that the next post fires.
            f["__EVENTTARGET"] = "GridView1$ctl02$ctl00";
            f["__EVENTARGUMENT"] = "";
            // Only the amount changes, from 10 to 5. The other cells of the edited row are posted
            // as the page expects them.
            c.Post(new Dictionary<string, string>(f) { { "GridView1$ctl02$tbxUnitPrice", "100" }, { "GridView1$ctl02$tbxAmount", "5" }, { "GridView1$ctl02$tbxDiscount", "0" }, { "GridView1$ctl02$tbxServiceStart", "" }, { "GridView1$ctl02$tbxServiceEnd", "" } });
            PayBill(c, f);
            // 课时包 B 改为 5 课时，选班的总课时（尚未上课）按它的两个课时包重算
            Assert.Equal(5m, Convert.ToDecimal(site.Sql("select Lessons from StuCourse where BillItemID = (select max(BillItemID) from BillItem where BillID = " + bill + ")")));
            // The enrolment's total must equal the sum of its packages, so 10 + 5 = 15, not the
            // earlier 20.
            Assert.Equal(Convert.ToDecimal(site.Sql("select sum(Lessons) from StuCourse where StudentID = " + sid)), Convert.ToDecimal(site.Sql("select Lessons from StuClass where StudentID = " + sid)));
        }

        [Fact]
        public void Goods_added_to_a_bill_being_edited_are_sold_with_it()
        {
            // 学员账单列表的“编辑”打开收费页改单，增加一项仓库商品（曾因改单的明细表没有 ServiceName 列而出错）
            long sid = NewStudent("改单加货生");
            SiteClient c = Admin();
            // The bill starts with one bus-fee line of 10.
            Sell(c, sid, "2$0", "1", "1", "10.00");
            string bill = site.Sql("select BillID from Bill where StudentID = " + sid).ToString();
            c.Get("Register/PostSellBill.aspx?BillID=" + bill + "&StudentID=" + sid);
            Dictionary<string, string> f = BillForm(c);
            // The product type change fills the product list, and product 1 of this type is the
            // seeded notebook.
            foreach (string[] step in new[] { new[] { "ddlProductType", "8$0" }, new[] { "ddlProduct", "1" } })
            {
                f[step[0]] = step[1];
                f["__EVENTTARGET"] = step[0];
                c.Post(f);
            }
            f["__EVENTTARGET"] = "";
            // A storeroom must be chosen for goods. Storeroom 1 is the seeded one holding the
            // notebook.
            f["ddlStoreroom"] = "1";
            c.Post(new Dictionary<string, string>(f) { { "tbxUnitPrice", "5.00" }, { "btnAddItem", "增 加" } });
            // 改单多出的 5 元从钱包扣
            site.Sql("update Student set AvailableMoney = 5 where StudentID = " + sid);
            // The edited bill is paid at 15, the old 10 plus the notebook's 5.
            c.Post(new Dictionary<string, string>(f) { { "tbxThenPaid", "15.00" }, { "btnPost", "确定支付" } });
            // Payables of 15 and two lines show the notebook was added to the existing bill and
            // not sold on a new one.
            Assert.Equal("15|2", site.Sql("select Payables || '|' || (select count(*) from BillItem where BillID = " + bill + ") from Bill where BillID = " + bill));
        }

        [Fact]
        public void Taking_the_renewal_off_its_bill_takes_its_lessons_off_the_class()
        {
            // 续报单上另有一项校车费；改单时删去续报这一项，课时包 B 随之删去
            SiteClient c = Admin();
            // The renewal bill here carries the course line first and the bus fee second.
            long sid = SellClassAndRenew(c, "删续报生", true);
            string bill = site.Sql("select max(BillID) from Bill where StudentID = " + sid).ToString();
            c.Get("Register/PostSellBill.aspx?BillID=" + bill + "&StudentID=" + sid);
            Dictionary<string, string> f = BillForm(c);
            f["__EVENTTARGET"] = "GridView1";
            f["__EVENTARGUMENT"] = "Delete$0";
            // Deletes grid row 0, the course line of the renewal. PayBill then saves the edit with
            // the event fields cleared.
            c.Post(f);
            PayBill(c, f);
            // 选班只余课时包 A，总课时（尚未上课）按它重算
            Assert.Equal(1L, site.Sql("select count(*) from StuCourse where StudentID = " + sid));
            // The enrolment total is recounted from package A alone, so it falls back to 10.
            Assert.Equal(Convert.ToDecimal(site.Sql("select sum(Lessons) from StuCourse where StudentID = " + sid)), Convert.ToDecimal(site.Sql("select Lessons from StuClass where StudentID = " + sid)));
        }

        [Fact]
        public void A_course_line_whose_package_was_never_made_can_be_taken_off_its_bill()
        {
            // 续报单上的课程项没有建成课时包（ServiceID 为空、未处理）：改单时删去它，账单只余校车费
            SiteClient c = Admin();
            long sid = SellClassAndRenew(c, "未建包删项生", true);
            string bill = site.Sql("select max(BillID) from Bill where StudentID = " + sid).ToString();
            // Removes the package the course line created, so the line looks as though its package
            // was never made.
            site.Sql("delete from StuCourse where BillItemID = (select BillItemID from BillItem where ProductType = 1 and BillID = " + bill + ")");
            // Clears the link and state on the line to match the missing package.
            site.Sql("update BillItem set ServiceID = null, ServiceState = 0 where ProductType = 1 and BillID = " + bill);
            c.Get("Register/PostSellBill.aspx?BillID=" + bill + "&StudentID=" + sid);
            Dictionary<string, string> f = BillForm(c);
            f["__EVENTTARGET"] = "GridView1";
            f["__EVENTARGUMENT"] = "Delete$0";
            c.Post(f);
            PayBill(c, f);
            // After deleting row 0, the bill keeps no course line and only the bus-fee line
            // remains.
            Assert.Equal(0L, site.Sql("select count(*) from BillItem where ProductType = 1 and BillID = " + bill));
            Assert.Equal(1L, site.Sql("select count(*) from BillItem where BillID = " + bill));
        }

        [Fact]
        public void Out_bill_with_its_only_item_taken_off_takes_a_discount_without_error()
        {
            long sid = NewStudent("退空生");
            // A hand-built bill for the student, given an explicit ID so the return page can name
            // its line.
            site.Sql("insert into Bill (BillID, BillTypeID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (2334003, 1, " + sid + ", '退空生', '2026-03-01', 1, '总校', 1, '系统管理员')");
            // One bus-fee line of 5 at 10 is the only item the return page starts with.
            site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, Discount, UnitID, UnitName) values (2334003, 2334003, 1, '校车', 2, 1, 10, 5, 0, 1, '次')");
            SiteClient c = Admin();
            // Opening the return page with a BillItemID preloads that line for returning.
            c.Get("Register/PostOutBill.aspx?StudentID=" + sid + "&BillItemID=2334003");
            // 退货页删去唯一的一项（合计为 0）再选折扣：优惠按比例分摊时不除以零，应退为 0
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Delete$0" } });
            // Changing the discount recomputes the shares. With a total of 0, each share must come
            // out as 0 instead of dividing by zero.
            c.Post(new Dictionary<string, string> { { "ddlDiscount", "9" }, { "ddlDiscountDecimal", "0" }, { "__EVENTTARGET", "ddlDiscount" } });
            Assert.Matches("value=\"0.00\"[^>]*name=\"tbxPayed\"", c.Body);
        }

        [Fact]
        public void Sold_item_is_returned_to_the_wallet_by_an_out_bill()
        {
            long sid = NewStudent("退货生");
            SiteClient c = Admin();
            // Sells 5 bus trips at 10, a total of 50.
            Sell(c, sid, "2$0", "1", "5", "10.00");
            // 消费单列表的“退费”先到已购项目选要退的项
            c.Get("Register/StuBill.aspx?StudentID=" + sid);
            // Follows the 退费 link from the bill list, decoding its &amp; entities first.
            c.Get("Register/" + HttpUtility.HtmlDecode(Regex.Match(c.Body, "href='([^']*)'>退费<").Groups[1].Value));
            // Captures the checkbox's generated name and its value, the sold line's BillItemID,
            // from the bought-items page.
            Match box = Regex.Match(c.Body, "name=\"([^\"]*cbxProductID)\" [^>]*value=\"(\\d+)\"");
            // A browser sends only checked boxes, so posting the name and value marks that line
            // for return.
            c.Post(new Dictionary<string, string> { { box.Groups[1].Value, box.Groups[2].Value }, { "btnBack", "退 费" } });
            Assert.Contains("PostOutBill.aspx", c.Url);
            // The return form is built once and reused later for the edit, with 50.00 given back
            // in full.
            Dictionary<string, string> f = new Dictionary<string, string> { { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxPayed", "50.00" }, { "ddlDiscount", "10" }, { "ddlDiscountDecimal", "0" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" } };
            // A copy carries the button, so f stays free of btnPost for reuse.
            c.Post(new Dictionary<string, string>(f) { { "btnPost", "退 货" } });

            // 退货单（BillTypeID 0）的行指向所退的消费明细，其状态为已退；50 元回到钱包
            Assert.Equal(1L, site.Sql("select count(*) from Bill where BillTypeID = 0 and StudentID = " + sid));
            // The sold line's ServiceState of −1 marks it as returned.
            Assert.Equal(-1L, Convert.ToInt64(site.Sql("select ServiceState from BillItem where BillItemID = " + box.Groups[2].Value)));
            // The return line points back at the sold line through SellID.
            Assert.Equal(1L, site.Sql("select count(*) from BillItem where SellID = " + box.Groups[2].Value));
            // The 50 returned ends up in the wallet.
            Assert.Equal(50m, Convert.ToDecimal(site.Sql("select AvailableMoney from Student where StudentID = " + sid)));
            // 已购项目只列所购的一项（已退），不把退货单的行列作又买了一次、可再退
            Assert.Single(Regex.Matches(c.Get("Register/StuProduct.aspx?StudentID=" + sid), "cbxProductID\" type"));

            // 消费单列表中退货单的“编辑”打开退货页（不是收费页），改备注后保存
            string bill = site.Sql("select BillID from Bill where BillTypeID = 0 and StudentID = " + sid).ToString();
            c.Get("Register/StuBill.aspx?StudentID=" + sid);
            // The edit link sits inside an attribute with its quotes encoded as &quot;. The lazy
            // pattern takes the first aspx link naming this return bill's ID.
            c.Get("Register/" + HttpUtility.HtmlDecode(Regex.Match(c.Body, "href=&quot;(\\w+\\.aspx\\?[^ ]*?BillID=" + bill + ".*?)&quot;").Groups[1].Value));
            Assert.Contains("学员退货登记", c.Body);
            // The same fields are posted with a new remark and the 更新 button of the return page.
            c.Post(new Dictionary<string, string>(f) { { "tbxRemark", "退回五次" }, { "btnPost", "更新" } });
            Assert.Equal("退回五次", site.Sql("select Remark from Bill where BillID = " + bill));
        }

        [Fact]
        public void Clerk_sees_edit_only_on_the_bills_he_may_edit()
        {
            // 前台的学员消费单（Register/StuBill）只在能改的单（本人当天录入）上显示“编辑”，同“删除”；别人录入的单两者都隐去
            site.Member("qt2306", 1, 0, 15);
            // A bill entered today by the admin (user 1). The clerk must see neither edit nor
            // delete on it.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, PostSchoolID, PostSchoolName, UserID, TrueName, InsertTime) values (23060001, 23060001, '消费单生', datetime('now', 'localtime'), 100, 100, 1, '总校', 1, '系统管理员', datetime('now', 'localtime'))");
            // A bill entered today by the clerk. INSERT … SELECT takes the clerk's UserID from
            // Users, so only the author differs from the first bill.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, PostSchoolID, PostSchoolName, UserID, TrueName, InsertTime) select 23060002, 23060001, '消费单生', datetime('now', 'localtime'), 50, 50, 1, '总校', UserID, 'qt2306', datetime('now', 'localtime') from Users where UserName = 'qt2306'");
            SiteClient c = new SiteClient(site);
            c.Login("qt2306", "pw1");
            c.Get("Register/StuBill.aspx?StudentID=23060001");
            // Only the clerk's own bill carries a link with its BillID.
            Assert.Contains("BillID=23060002", c.Body);
            Assert.DoesNotContain("BillID=23060001", c.Body);
        }

        [Fact]
        public void Clerk_without_the_package_edit_right_sees_no_edit_on_lesson_packages()
        {
            // 前台的学员课时包（Register/StuCourse）：没有“学员课时包编辑”的前台看不到课时包上的“编辑”，同“删除”
            site.Member("qt2309", 1, 0, 20);
            long sid = NewStudent("课包编辑生");
            // A package with an explicit ID, so its title can be found on the list.
            site.Sql("insert into StuCourse (StuCourseID, StudentID, Title, CourseID, CourseName, TotalFee, Lessons, UnitPrice, UseScope, LockState, PostSchoolID, InsertTime) values (23090001, " + sid + ", '无权编辑包', 1, '钢琴', 1000, 10, 100, 0, 1, 1, '2026-12-01')");
            // A bill line whose ServiceID points at the package, as a sold line would.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitName, ServiceID) values (1, 1, '钢琴', 1, 100, 10, '课时', 23090001)");
            // Links the package back to the line just inserted, the one with the largest
            // BillItemID.
            site.Sql("update StuCourse set BillItemID = (select max(BillItemID) from BillItem) where StuCourseID = 23090001");
            SiteClient c = new SiteClient(site);
            c.Login("qt2309", "pw1");
            c.Get("Register/StuCourse.aspx?StudentID=" + sid);
            Assert.Contains("无权编辑包", c.Body);
            // The list shows the package but gives no link to its edit page.
            Assert.DoesNotContain("PostStuCourse.aspx", c.Body);
        }

        [Fact]
        public void Service_bought_on_a_bill_is_opened_used_once_and_partly_refunded()
        {
            long sid = NewStudent("服务生");
            SiteClient c = Admin();
            // Sells 5 bus trips at 10.
            Sell(c, sid, "2$0", "1", "5", "10.00");
            c.Get("Register/StuProduct.aspx?StudentID=" + sid);
            // Follows the bought line's link to create the service record from it.
            c.Get("Register/" + HttpUtility.HtmlDecode(Regex.Match(c.Body, "href=\"(PostStuService\\.aspx[^\"]*)\"").Groups[1].Value));
            // Saves the service with 5 times and a next price of 50.00.
            c.Post(new Dictionary<string, string> { { "rblType", "0" }, { "tbxAmount", "5" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxNextPrice", "50.00" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" } });
            // Only one service exists for this new student, so the scalar query returns its ID.
            long service = (long)site.Sql("select StuServiceID from StuService where StudentID = " + sid);
            Assert.Equal(5m, Convert.ToDecimal(site.Sql("select Amount from StuService where StuServiceID = " + service)));

            // 在服务列表点“使用”，用掉一次
            c.Get("Register/StuService.aspx?StudentID=" + sid);
            // The use link may be quoted with either quote character, so the pattern accepts both.
            c.Get("Register/" + HttpUtility.HtmlDecode(Regex.Match(c.Body, "href=[\"'](StuServiceSub\\.aspx[^\"']*)").Groups[1].Value));
            Assert.Contains("校车", c.Body);
            // rblType 1 records one use.
            c.Post(new Dictionary<string, string> { { "rblType", "1" }, { "tbxAmount", "1" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "接送" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" } });
            // 5 − 1 = 4 times remain.
            Assert.Equal(4m, Convert.ToDecimal(site.Sql("select Amount from StuService where StuServiceID = " + service)));
            Assert.Equal(1L, site.Sql("select count(*) from StuServiceSub where SubType = 1 and StuServiceID = " + service));

            // 保存后页面重新载入；选“退费”退回两次（按均价 10 元一次，20 元）：服务余下两次
            c.Get(new Uri(c.Url).PathAndQuery.TrimStart('/'));
            // Posting the radio list alone switches the page to refund mode, so its refund fields
            // are present for the next post.
            c.Post(new Dictionary<string, string> { { "rblType", "0" } });
            // Returns 2 times at 10.00.
            c.Post(new Dictionary<string, string> { { "rblType", "0" }, { "tbxAmount", "2" }, { "tbxBackPrice", "10.00" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" } });
            // The refund row records 2 × 10 = 20. Formatting with "0.##" compares the number
            // regardless of how many decimals were stored.
            Assert.Equal("20", Convert.ToDecimal(site.Sql("select NextPrice from StuServiceSub where SubType = 0 and StuServiceID = " + service)).ToString("0.##"));
            // 4 − 2 = 2 times remain on the service.
            Assert.Equal(2m, Convert.ToDecimal(site.Sql("select Amount from StuService where StuServiceID = " + service)));
        }

        [Fact]
        public void Service_with_a_fractional_amount_keeps_it_when_edited()
        {
            // 页面显示 2.5 次（"0.####"），只改备注保存：次数仍为 2.5
            long sid = NewStudent("半次服务生");
            // The service is stored with 2.5 times to test that a fractional amount survives a
            // save.
            site.Sql("insert into StuService (StuServiceID, OtherFeeID, StudentID, StudentName, QType, Amount, NextPrice, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName, InsertTime) values (22750001, 1, " + sid + ", '半次服务生', 1, 2.5, 10, '2026-12-01', 1, '总校', 1, '系统管理员', '2026-12-01')");
            SiteClient c = Admin();
            c.Get("Register/PostStuService.aspx?StuServiceID=22750001&StudentID=" + sid);
            Assert.Contains("value=\"2.5\"", c.Body);
            // Posts only the remark and the save button. The amount must keep its stored value.
            c.Post(new Dictionary<string, string> { { "tbxRemark", "改备注" }, { "btnSave", "保 存" } });
            Assert.Equal(2.5m, Convert.ToDecimal(site.Sql("select Amount from StuService where StuServiceID = 22750001")));
        }

        [Fact]
        public void Renewing_a_service_adds_to_the_students_latest_service_of_that_item()
        {
            // 学员有两条校车服务（旧的余 2 次，新增的余 10 次）；再买 5 次续费：页面与保存都按最新的一条，10 + 5 = 15
            long sid = NewStudent("续服务生");
            // The older service (lower ID) has 2 times left and the newer one has 10.
            foreach (string[] r in new[] { new[] { "22350011", "2" }, new[] { "22350012", "10" } })
                site.Sql("insert into StuService (StuServiceID, OtherFeeID, StudentID, StudentName, QType, Amount, NextPrice, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName, InsertTime) values (" + r[0] + ", 1, " + sid + ", '续服务生', 1, " + r[1] + ", 10, '2026-12-01', 1, '总校', 1, '系统管理员', '2026-12-01')");
            SiteClient c = Admin();
            // Buys 5 more bus trips, which the next page adds to an existing service.
            Sell(c, sid, "2$0", "1", "5", "10.00");
            c.Get("Register/StuProduct.aspx?StudentID=" + sid);
            c.Get("Register/" + HttpUtility.HtmlDecode(Regex.Match(c.Body, "href=\"(PostStuService\\.aspx[^\"]*)\"").Groups[1].Value));
            // rblType 1 here adds to the student's existing service rather than creating a new
            // one.
            c.Post(new Dictionary<string, string> { { "rblType", "1" }, { "tbxNextPrice", "50.00" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" } });
            // group_concat over the services ordered by ID gives the older first: the old one
            // stays at 2 and the newest becomes 10 + 5 = 15.
            Assert.Equal("2|15", site.Sql("select group_concat(cast(Amount as int), '|') from (select Amount from StuService where StudentID = " + sid + " order by StuServiceID)"));
        }

        [Fact]
        public void Refund_of_a_service_by_dates_moves_its_end_date_and_leaves_its_amount()
        {
            // 按时段的服务（QType 2）退费：结束日期提前，没有数量可减（上课登记页的服务列表显示数量）
            long sid = NewStudent("时段退费生");
            // A QType 2 service with start and end dates and an amount of 0.
            site.Sql("insert into StuService (StuServiceID, OtherFeeID, StudentID, StudentName, QType, StartDate, EndDate, Amount, NextPrice, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName, InsertTime) values (21860002, 1, " + sid + ", '时段退费生', 2, '2026-12-01', '2027-03-01', 0, 300, '2026-12-01', 1, '总校', 1, '系统管理员', '2026-12-01')");
            SiteClient c = Admin();
            c.Get("Register/StuServiceSub.aspx?StuServiceID=21860002&StudentID=" + sid);
            // 按时段的服务只能退费：页面令“使用”（ListItem.Enabled = false）不可选
            Assert.Matches("id=\"rblType_1\"[^>]*disabled=\"disabled\"", c.Body);
            // Moves the end date a month earlier with a refund of 100.00.
            c.Post(new Dictionary<string, string> { { "rblType", "0" }, { "tbxEndDate", "2027-02-01" }, { "tbxBackPrice", "100.00" }, { "btnSave", "保 存" } });
            // substr keeps only the date part of EndDate. The amount must still be 0, since a
            // date-based service has no count to reduce.
            Assert.Equal("2027-02-01|0", site.Sql("select substr(EndDate, 1, 10) || '|' || Amount from StuService where StuServiceID = 21860002"));
        }

        [Fact]
        public void Finance_staff_open_the_service_and_file_pages_from_the_tabs_under_their_own_rights()
        {
            // 财务员（权限组只有财务）在控制面板的页签（module=2）中：服务的“使用/退费”“编辑”与档案的“查看”都在财务的权限下打开
            long sid = NewStudent("财务页签生");
            // Creates the finance-only user the tabs are opened as.
            site.Member("cw186", 4, 0);
            site.Sql("insert into StuService (StuServiceID, OtherFeeID, StudentID, StudentName, QType, Amount, NextPrice, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName, InsertTime) values (21860001, 1, " + sid + ", '财务页签生', 1, 5, 10, '2026-12-01', 1, '总校', 1, '系统管理员', '2026-12-01')");
            // The file row points at an image path with a .png extension. max(UserID) is the user
            // just created, so the file is recorded as that user's.
            site.Sql("insert into StuFiles (StudentID, FileName, FilePath, FileSize, Extension, PostSchoolID, PostSchoolName, UserID, TrueName, DateAndTime) values (" + sid + ", '标志', '/images/logo.png', 1, '.png', 1, '总校', (select max(UserID) from Users), 'cw186', '2026-12-01')");
            SiteClient c = new SiteClient(site);
            c.Login("cw186", "pw1");
            // module=2 opens the list as a control-panel tab. The links it produces must carry the
            // finance rights.
            c.Get("Register/StuService.aspx?module=2&StudentID=" + sid);
            c.Get("Register/" + HttpUtility.HtmlDecode(Regex.Match(c.Body, "href=[\"'](StuServiceSub\\.aspx[^\"']*)").Groups[1].Value));
            // The title suffix shows the use/refund page opened under the finance section.
            Assert.Contains("其它服务处理-财务", c.Body);
            c.Get("Register/StuService.aspx?module=2&StudentID=" + sid);
            // The edit link is in an onclick with encoded quotes and &amp; separators. The pattern
            // keeps those parts and stops at the closing &quot;.
            c.Get("Register/" + HttpUtility.HtmlDecode(Regex.Match(c.Body, "location.href=&quot;(PostStuService\\.aspx[^&]*(&amp;[^&]+)*?)&quot;").Groups[1].Value));
            c.Post(new Dictionary<string, string> { { "tbxRemark", "财务改" }, { "btnSave", "保 存" } });
            // After saving, the page still shows its finance title and the new remark.
            Assert.Contains("学员其它服务-财务", c.Body);
            Assert.Contains("财务改", c.Body);
            c.Get("Register/StuFiles.aspx?module=2&StudentID=" + sid);
            // The view link opens through window.open with the same encoded quoting.
            c.Get("Register/" + HttpUtility.HtmlDecode(Regex.Match(c.Body, "window.open\\(&quot;(StuFileShow\\.aspx[^&]*(&amp;[^&]+)*?)&quot;").Groups[1].Value));
            Assert.Contains("PNG", c.Body);
        }

        [Fact]
        public void Discounted_bill_item_is_listed_with_its_amount_after_the_discount()
        {
            long sid = NewStudent("优惠生");
            SiteClient c = Admin();
            // 4 次校车共 40，整单优惠 -4（优惠以负数记）
            Sell(c, sid, "2$0", "1", "4", "10.00", "-4");
            // 4 × 10 = 40, and the −4 discount gives a payable of 36.
            Assert.Equal("36|-4", site.Sql("select Payables || '|' || Discount from Bill where StudentID = " + sid));
            // The bought-items list shows the line at 36, its amount after the discount.
            Assert.Contains("<td>36</td>", c.Get("Register/StuProduct.aspx?StudentID=" + sid));
        }

        [Fact]
        public void Desk_bill_goes_on_to_the_students_bill_list_after_asking_to_print()
        {
            long sid = NewStudent("开单后列表生");
            SiteClient c = Admin();
            Sell(c, sid, "2$0", "1", "2", "10.00");
            // 询问打印后转去的消费单列表仍是这名学员的
            c.Get("Register/" + Regex.Match(c.Body, "window.location.href='([^']+)'").Groups[1].Value.Replace("\\u0026", "&"));
            Assert.Contains(site.Sql("select BillID from Bill where StudentID = " + sid).ToString(), c.Body);
        }

        [Fact]
        public void Students_class_list_marks_an_enrolment_as_a_renewal()
        {
            long sid = NewStudent("续报生");
            // ContinueReg is set to 1 here, the code the list shows as 新增.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, UnitPrice, ScStateID, ContinueReg, SchoolID, SchoolName, UserID, TrueName) values (" + sid + ", '续报生', 20260001, '钢琴一班', '2026-12-01', 1, 10, 100, 1, 1, 1, '总校', 1, '系统管理员')");
            SiteClient c = Admin();
            c.Get("Register/StuClass.aspx?StudentID=" + sid);
            Assert.Contains("新增", c.Body);
            // Puts the enrolment row into edit mode on the class list.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$0" } });
            // 新增为 1、续报为 2（与列表显示的代码相同）
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$ctl00" }, { "__EVENTARGUMENT", "" }, { "GridView1$ctl02$ddlContinueReg", "2" } });
            // The saved code is 2.
            Assert.Equal(2L, Convert.ToInt64(site.Sql("select ContinueReg from StuClass where StudentID = " + sid)));
            // The list now shows 续报.
            Assert.Contains("续报", c.Body);
        }

        [Fact]
        public void Trial_enrolment_saved_unchanged_from_the_class_list_stays_a_trial()
        {
            long sid = NewStudent("试听生");
            // ContinueReg is set to 0 here, which the test treats as a trial enrolment.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, UnitPrice, ScStateID, ContinueReg, SchoolID, SchoolName, UserID, TrueName) values (" + sid + ", '试听生', 20260001, '钢琴一班', '2026-12-01', 1, 10, 100, 1, 0, 1, '总校', 1, '系统管理员')");
            SiteClient c = Admin();
            c.Get("Register/StuClass.aspx?StudentID=" + sid);
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$0" } });
            // 浏览器送回编辑行选中的项（没有选中的项时为第一项）
            string list = Regex.Match(c.Body, "name=\"GridView1\\$ctl02\\$ddlContinueReg\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
            Match chosen = Regex.Match(list, "selected=\"selected\" value=\"([^\"]*)\"");
            string value = chosen.Success ? chosen.Groups[1].Value : Regex.Match(list, "value=\"([^\"]*)\"").Groups[1].Value;
            // Posts the edit row back with whatever choice the page offered, as an unchanged save
            // would.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$ctl00" }, { "__EVENTARGUMENT", "" }, { "GridView1$ctl02$ddlContinueReg", value } });
            // The saved code must still be 0, so an unchanged save does not turn the trial into
            // another kind.
            Assert.Equal(0L, Convert.ToInt64(site.Sql("select ContinueReg from StuClass where StudentID = " + sid)));
        }

        [Fact]
        public void Consumption_sign_in_records_the_students_lessons_and_not_on_a_classmates_page()
        {
            long a = NewStudent("签到甲"), b = NewStudent("签到乙");
            // Both students join the piano class with 10 lessons at 100, so the second one's page
            // could list the first one's attendance if pages mixed them.
            foreach (long sid in new[] { a, b })
            {
                site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, UnitPrice, ScStateID, SchoolID, SchoolName, UserID, TrueName) values (" + sid + ", '签到生', 20260001, '钢琴一班', '2026-12-01', 1, 10, 100, 1, 1, '总校', 1, '系统管理员')");
            }
            // 甲不用课时包：考勤从钱包扣
            site.Sql("update Student set AvailableMoney = 1000 where StudentID = " + a);
            // A payment row matching the 1000 in the wallet, so the wallet's balance has a source.
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMoney, DateAndTime, UserID, TrueName, InsertTime) values (" + a + ", '签到甲', 1, '交费', 1, 1000, '2026-12-01', 1, '系统管理员', '2026-12-01')");
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            // A lesson today lasting two lessons. Its date must be today for the sign-in page to
            // offer it.
            site.Sql("insert into LessonTime (ClassID, StartDate, EndDate, Lessons, LessonType, ClassroomID, TeacherID, TeacherName, Subject) values (20260001, '" + today + " 09:00', '" + today + " 10:30', 2, 1, 1, 1, '系统管理员', '今日课')");
            SiteClient c = Admin();
            c.Get("Register/AddConsume.aspx?StudentID=" + a);
            // The school and search fields are posted with every event, as the page's form would
            // send them.
            Dictionary<string, string> f = new Dictionary<string, string> { { "ddlSchool", "0" }, { "tbxStudentID", "" }, { "__EVENTTARGET", "gdvLessons" }, { "__EVENTARGUMENT", "Edit$0" } };
            c.Post(f);
            // The edit row prefills 2, the lesson count of today's lesson.
            Assert.Contains("value=\"2\" name=\"gdvLessons$ctl02$tbxCurrentLessons\"", c.Body);
            f["__EVENTTARGET"] = "gdvLessons$ctl02$ctl00";
            f["__EVENTARGUMENT"] = "";
            // A blank price makes the page price the attendance itself.
            c.Post(new Dictionary<string, string>(f) { { "gdvLessons$ctl02$ddlAtStateID", "1" }, { "gdvLessons$ctl02$tbxCurrentLessons", "2" }, { "gdvLessons$ctl02$tbxPrice", "" }, { "gdvLessons$ctl02$tbxRemark", "甲已签到" } });

            // 按选班的课价扣 2 课时，钱包扣 200；同班同学的签到页不显示甲的考勤
            Assert.Equal("2|200|2", site.Sql("select Attend.Lessons || '|' || Attend.Price || '|' || StuClass.CourseProgress from Attend, StuClass where Attend.StuClassID = StuClass.StuClassID and StuClass.StudentID = " + a));
            // 1000 − 200 leaves 800 in the wallet.
            Assert.Equal(800m, Convert.ToDecimal(site.Sql("select AvailableMoney from Student where StudentID = " + a)));
            Assert.Contains("甲已签到", c.Body);
            // Student b's sign-in page must not show the remark saved for student a.
            Assert.DoesNotContain("甲已签到", c.Get("Register/AddConsume.aspx?StudentID=" + b));
        }

        [Fact]
        public void Fee_item_of_a_student_is_saved_from_its_bill_item_and_listed()
        {
            long sid = NewStudent("收费项生");
            SiteClient c = Admin();
            // Sells 3 bus trips at 10.
            Sell(c, sid, "2$0", "1", "3", "10.00");
            // The largest BillItemID is the line just sold.
            string item = site.Sql("select max(BillItemID) from BillItem").ToString();
            c.Get("Register/PostStuFeeItem.aspx?StudentID=" + sid + "&ProductID=1&BillItemID=" + item);
            // Saves the fee item with dates, 3 times, and a next price of 30.
            c.Post(new Dictionary<string, string> { { "rblType", "0" }, { "tbxStartDate", "2026-12-01" }, { "tbxEndDate", "2027-03-01" }, { "tbxAmount", "3" }, { "tbxNextPrice", "30" }, { "tbxRemark", "寒假校车" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" } });
            // The saved row is tied to the student and to that bill line.
            Assert.Equal(1L, site.Sql("select count(*) from StuFeeItem where StudentID = " + sid + " and BillItemID = " + item + " and NextPrice = 30"));
            Assert.Contains("寒假校车", c.Get("Register/StuFeeItem.aspx?StudentID=" + sid));
        }

        [Fact]
        public void Points_are_added_then_exchanged_for_a_commodity_from_the_store()
        {
            long sid = NewStudent("积分生");
            SiteClient c = Admin();
            c.Get("Register/PointManage.aspx?StudentID=" + sid);
            // Adds 50 points.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "1" }, { "tbxPoints", "50" }, { "tbxRemark", "全勤奖励" }, { "btnPost", "增 加" } });
            Assert.Equal(50L, Convert.ToInt64(site.Sql("select Points from Student where StudentID = " + sid)));

            // 兑换 2 本笔记本（每本 10 积分）：选商品后页面列出有货的仓库
            c.Get("Register/PointExchange.aspx?StudentID=" + sid);
            // Posting with ddlCommodity as the event target makes the page list the storerooms
            // holding the notebook, before any amount or storeroom is given.
            Dictionary<string, string> f = new Dictionary<string, string> { { "ddlSchool", "1" }, { "ddlCommodity", "1" }, { "tbxAmount", "" }, { "ddlStoreroom", "0" }, { "__EVENTTARGET", "ddlCommodity" } };
            c.Post(f);
            // The storeroom option shows its stock in brackets.
            Assert.Contains("总仓(20)", c.Body);
            f["__EVENTTARGET"] = "";
            f["tbxAmount"] = "2";
            f["ddlStoreroom"] = "1";
            // Exchanges 2 notebooks from storeroom 1.
            c.Post(new Dictionary<string, string>(f) { { "btnPost", "兑 换" } });
            // 50 − 2 × 10 = 30 points left.
            Assert.Equal(30L, Convert.ToInt64(site.Sql("select Points from Student where StudentID = " + sid)));
            // The seeded stock row drops from 20 to 18.
            Assert.Equal(18m, Convert.ToDecimal(site.Sql("select Amount from StoCommodity where StoCommodityID = 1")));
            Assert.Contains("笔记本", c.Body);
        }

        [Fact]
        public void Opinion_of_an_enrolment_and_a_coupon_are_given_to_the_student()
        {
            long sid = NewStudent("评价生");
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, UnitPrice, ScStateID, SchoolID, SchoolName, UserID, TrueName) values (" + sid + ", '评价生', 20260001, '钢琴一班', '2026-12-01', 1, 10, 100, 1, 1, '总校', 1, '系统管理员')");
            long stuClassID = (long)site.Sql("select max(StuClassID) from StuClass");
            // Five of ten lessons done, which the progress bar draws as half its width.
            site.Sql("update StuClass set CourseProgress = 5 where StuClassID = " + stuClassID);
            SiteClient c = Admin();
            c.Get("Register/PostOpinion.aspx?StuClassID=" + stuClassID);
            Assert.Contains("评价生", c.Body);
            // 进度条宽 40px，10 课时上了 5 课时：填充 20px
            Assert.Contains("height:8px;width:20px", c.Body);
            // Saves a score, grade and opinion on the enrolment.
            c.Post(new Dictionary<string, string> { { "tbxOpinionDate", "2026-12-13" }, { "tbxScore", "95" }, { "ddlGrade", "优" }, { "tbxOpinion", "进步很大" }, { "btnSubmit", "保 存" } });
            // All three values are stored on the enrolment row itself.
            Assert.Equal("95|优|进步很大", site.Sql("select Score || '|' || Grade || '|' || Opinion from StuClass where StuClassID = " + stuClassID));

            // 发一张券组里的券；同一券组的券不再发第二张
            site.Sql("insert into wx_CouponGroup (CouponGroupName, StartDate, EndDate, Amount, Progress, AmountOfMoney, MaxBuyMoney, Cover, Succeed, Fail, TakeType, DateAndTime, UserID, Orders) values ('新生券', '2026-01-01', '2099-12-31', 10, 0, 50, 100, '', '', '', 0, '2026-01-01', 1, 1)");
            c.Get("Register/StuCoupon.aspx?StudentID=" + sid);
            // The first issue succeeds.
            c.Post(new Dictionary<string, string> { { "ddlCoupon", "1" }, { "btnAdd", "发 放" } });
            Assert.Contains("领券成功", c.Body);
            // A second issue from the same group is refused with 已领.
            c.Post(new Dictionary<string, string> { { "ddlCoupon", "1" }, { "btnAdd", "发 放" } });
            Assert.Contains("已领", c.Body);
            // Exactly one unused coupon worth 50 belongs to the student.
            Assert.Equal(1L, site.Sql("select count(*) from wx_Coupon where State = 0 and AmountOfMoney = 50 and StudentID = " + sid));
        }

        [Fact]
        public void Score_item_renamed_in_the_grid_is_offered_by_the_item_list_at_once()
        {
            long sid = NewStudent("评分生");
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, ScStateID, SchoolID, SchoolName) values (" + sid + ", '评分生', 20260001, '钢琴一班', '2026-12-01', 1, 10, 1, 1, '总校')");
            SiteClient c = Admin();
            c.Get("Register/PostOpinion.aspx?StuClassID=" + site.Sql("select max(StuClassID) from StuClass"));
            // Adds a score item named 节奏.
            c.Post(new Dictionary<string, string> { { "tbxScoreName", "节奏" }, { "tbxSubScore", "90" }, { "btnAddItem", "增 加" } });
            // An async postback on the dictionary's update panel with argument tbxScoreName$9. Its
            // response lists the names the item box can offer. It is reused unchanged after the
            // rename.
            Dictionary<string, string> list = new Dictionary<string, string> { { "__EVENTTARGET", "Dictionary1$UpdatePanel2" }, { "__EVENTARGUMENT", "tbxScoreName$9" } };
            // The new name is offered at once.
            Assert.Contains("Select('节奏')", c.Post(list));
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$0" } });
            // Renames the row to 音准 through the grid's update link.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$ctl00" }, { "GridView1$ctl02$tbxScoreName", "音准" }, { "GridView1$ctl02$tbxDateAndTime", "2026-12-14" }, { "GridView1$ctl02$tbxScore", "90" } });
            // 改名与“增加”一样清除词典缓存：成绩项的词典（类别 9）随即有新名
            Assert.Contains("Select('音准')", c.Post(list));
        }

        [Fact]
        public void A_coupon_chosen_on_a_desk_bill_lowers_the_amount_and_is_marked_used_deleting_the_bill_frees_it()
        {
            long sid = NewStudent("用券生");
            // Two unused coupons worth 30 and 20, each usable on a purchase of 100, with BillID 0
            // meaning not yet on a bill.
            foreach (int money in new[] { 30, 20 })
                site.Sql("insert into wx_Coupon (CouponGroupID, StudentID, DateAndTime, AmountOfMoney, MaxBuyMoney, StartDate, EndDate, AddType, State, BillID) values (1, " + sid + ", '2026-01-01', " + money + ", 100, '2026-01-01', '2099-12-31', 2, 0, 0)");
            // The 20 coupon was inserted last, so it has the largest CouponID.
            long coupon = (long)site.Sql("select max(CouponID) from wx_Coupon");
            SiteClient c = Admin();
            c.Get("Register/PostSellBill.aspx?StudentID=" + sid);
            Dictionary<string, string> f = BillForm(c);
            foreach (string[] step in new[] { new[] { "ddlProductType", "1$0" }, new[] { "ddlProduct", "1" } })
            {
                f[step[0]] = step[1];
                f["__EVENTTARGET"] = step[0];
                c.Post(f);
            }
            f["__EVENTTARGET"] = "";
            f["tbxUnitPrice"] = "100.00";
            // Adds one lesson at 100.00, the amount of 1 coming from BillForm.
            c.Post(new Dictionary<string, string>(f) { { "btnAddItem", "增 加" } });
            // 满 100 可用的两张券中选面额 20 的那张：应付 80，优惠分到明细
            f["ddlCoupon"] = coupon.ToString();
            f["__EVENTTARGET"] = "ddlCoupon";
            // Posting the coupon dropdown change makes the page apply the coupon before payment.
            c.Post(f);
            f["__EVENTTARGET"] = "";
            // 100 − 20 = 80 is paid.
            f["tbxThenPaid"] = "80.00";
            c.Post(new Dictionary<string, string>(f) { { "btnPost", "确定支付" } });
            long bill = (long)site.Sql("select BillID from Bill where StudentID = " + sid);
            // The bill's payable is 80, and the −20 is spread over its lines.
            Assert.Equal("80|-20", site.Sql("select Payables || '|' || (select sum(Discount) from BillItem where BillID = Bill.BillID) from Bill where BillID = " + bill));
            // The chosen coupon is marked used (State 1) and tied to the bill.
            Assert.Equal("1|" + bill, site.Sql("select State || '|' || BillID from wx_Coupon where CouponID = " + coupon));
            // The 30 coupon stays unused.
            Assert.Equal(1L, site.Sql("select count(*) from wx_Coupon where State = 0 and StudentID = " + sid));

            // 删除账单，券退回未用
            c.Get("Register/StuBill.aspx?StudentID=" + sid);
            // Deletes the first bill on the list, the only bill this student has.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Delete$0" } });
            // The coupon is unused again and tied to no bill.
            Assert.Equal("0|0", site.Sql("select State || '|' || BillID from wx_Coupon where CouponID = " + coupon));
        }

        [Fact]
        public void Control_panel_tabs_show_the_students_classes_lessons_leave_files_and_follow_ups()
        {
            long sid = NewStudent("面板生");
            // An enrolment, a past lesson, attendance at it, and a leave give each tab something
            // to show.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, UnitPrice, ScStateID, SchoolID, SchoolName, UserID, TrueName) values (" + sid + ", '面板生', 20260001, '钢琴一班', '2026-12-01', 1, 10, 100, 1, 1, '总校', 1, '系统管理员')");
            site.Sql("insert into LessonTime (ClassID, StartDate, EndDate, Lessons, ClassroomID, TeacherID, TeacherName, Subject) values (20260001, '2026-12-05 09:00', '2026-12-05 10:00', 1, 1, 1, '系统管理员', '音阶练习')");
            // The attendance links the newest lesson to the newest enrolment, both created just
            // above.
            site.Sql("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons) values ((select max(LessonTimeID) from LessonTime), (select max(StuClassID) from StuClass), 1, 1)");
            site.Sql("insert into Leave (StudentID, StudentName, DateAndTime, StartDate, EndDate, PostSchoolID, PostSchoolName, UserID, TrueName, Remark, InsertTime) values (" + sid + ", '面板生', '2026-12-01', '2026-12-02', '2026-12-02 23:59:59', 1, '总校', 1, '系统管理员', '发烧', '2026-12-01')");
            SiteClient c = Admin();
            // Opens the panel with a PageIndex. The title and the StuClass iframe are checked
            // next.
            c.Get("Register/StuControlPanel.aspx?StudentID=" + sid + "&PageIndex=4");
            Assert.Contains("面板生-控制面板(客服)", c.Body);
            Assert.Contains("src='StuClass.aspx?StudentID=" + sid, c.Body);

            Assert.Contains("钢琴一班", c.Get("Register/StuClass.aspx?StudentID=" + sid));
            Assert.Contains("音阶练习", c.Get("Register/StuLessons.aspx?StudentID=" + sid));
            Assert.Contains("发烧", c.Get("Register/StuLeave.aspx?StudentID=" + sid));
            c.Get("Register/StuFiles.aspx?StudentID=" + sid);
            c.Get("Register/StuReply.aspx?StudentID=" + sid);
            // Saves a follow-up with an empty next date.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "1" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxContent", "家长来电问进度" }, { "tbxNextReplyDate", "" }, { "btnSubmit", "保 存" } });
            Assert.Contains("家长来电问进度", c.Body);
            // One follow-up row for the student.
            Assert.Equal(1L, site.Sql("select count(*) from StuReply where StudentID = " + sid));
        }

        [Fact]
        public void Campus_member_picks_the_students_classes_in_the_lesson_details()
        {
            // 只管总校的前台（用户组校区 1）：课时明细的班级下拉列出学员在本校区的选班
            long sid = NewStudent("校区课时生");
            // A front-desk member is created, then restricted to school 1 on the next line.
            site.Member("qs22350001", 1, 0);
            site.Sql("update GroupUsers set SchoolID = 1 where UserID = (select max(UserID) from Users)");
            // The enrolment is in school 1, the member's school, so the member's class dropdown
            // must list it.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, UnitPrice, ScStateID, SchoolID, SchoolName, UserID, TrueName) values (" + sid + ", '校区课时生', 22350001, '校区甲班', '2026-12-01', 1, 10, 100, 1, 1, '总校', 1, '系统管理员')");
            SiteClient c = new SiteClient(site);
            c.Login("qs22350001", "pw1");
            Assert.Contains(">校区甲班</option>", c.Get("Register/StuLessons.aspx?StudentID=" + sid));
        }

        [Fact]
        public void Front_desk_clerk_opens_a_class_from_the_enrolment_class_list()
        {
            // 前台文员：咨询报名模块、前台文员角色，有“开班信息查询”而无教务权限
            site.Member("前台班表", 1, 2, 26);
            SiteClient c = new SiteClient(site);
            c.Login("前台班表", "pw1");
            c.Get("Register/ClassList.aspx");
            // The class link is HTML-decoded and opened relative to Register.
            string link = HttpUtility.HtmlDecode(Regex.Match(c.Body, "href=\"(Class\\.aspx\\?ClassID=20260001[^\"]*)\"").Groups[1].Value);
            c.Get("Register/" + link);
            // The class page opens within Register, not in a module the clerk lacks.
            Assert.Contains("Register/Class.aspx", c.Url);
            Assert.Contains("钢琴一班", c.Body);
        }

        [Fact]
        public void Consultant_lists_own_students_and_opens_one_with_its_classes()
        {
            long sid = NewStudent("顾问生");
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, UnitPrice, ScStateID, SchoolID, SchoolName, UserID, TrueName) values (" + sid + ", '顾问生', 20260001, '钢琴一班', '2026-12-01', 1, 10, 100, 1, 1, '总校', 1, '系统管理员')");
            SiteClient c = Admin();
            // The name filter is URL-encoded because it is Chinese text in the query string.
            c.Get("Consultant/StudentList.aspx?StudentName=" + HttpUtility.UrlEncode("顾问生"));
            Assert.Contains("StudentShow.aspx?StudentID=" + sid, c.Body);
            // 学员详情只从学员列表进入
            c.Referer = "http://127.0.0.1:" + site.Port + "/Consultant/StudentList.aspx";
            // The detail page shows the student's phone, the fixed number NewStudent inserts.
            Assert.Contains("13700000000", c.Get("Consultant/StudentShow.aspx?StudentID=" + sid));
            // Cleared so later requests carry no referer.
            c.Referer = null;
            Assert.Contains("钢琴一班", c.Get("Consultant/StuClass.aspx?StudentID=" + sid));
        }

        [Fact]
        public void Manager_adds_a_status_reason_and_follows_up_a_prospect_with_it()
        {
            SiteClient c = Admin();
            c.Get("ConsultManage/StatusReason.aspx");
            // Adds a reason tied to status 3.
            c.Post(new Dictionary<string, string> { { "tbxStatusReasonName", "价格原因" }, { "ddlStatus", "3" }, { "btnAdd", "添 加" } });
            Assert.Contains("价格原因", c.Body);
            string reason = site.Sql("select StatusReasonID from StatusReason where StatusReasonName = '价格原因'").ToString();

            // A prospect owned by the admin, so it appears on the manager's list.
            site.Sql("insert into Potential (PotentialName, CourseID, CourseName, DateAndTime, Phone, StatusID, StatusName, UserID, TrueName, SchoolID, SchoolName, LastPostTime, InsertTime) values ('周五', 1, '英语', '2026-12-01', '13911112222', 1, '一般', 1, '系统管理员', 1, '总校', '2026-12-01', '2026-12-01')");
            long pid = (long)site.Sql("select max(PotentialID) from Potential");
            Assert.Contains("Reply.aspx?PotentialID=" + pid, c.Get("ConsultManage/PotentialList.aspx"));
            // 选回访结果后页面只列出该状态（及共享）的原因
            c.Get("ConsultManage/Reply.aspx?PotentialID=" + pid);
            // Posting the status dropdown change with status 3 reloads the reason list for that
            // status.
            Dictionary<string, string> f = new Dictionary<string, string> { { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "ddlStatus", "3" }, { "tbxContent", "" }, { "tbxNextReplyDate", "" }, { "__EVENTTARGET", "ddlStatus" } };
            c.Post(f);
            // The reason appears with its ID as the option value.
            Assert.Contains("value=\"" + reason + "\">价格原因", c.Body);
            f["__EVENTTARGET"] = "";
            f["ddlStatusReason"] = reason;
            // Submits the follow-up with the reason chosen and no content.
            c.Post(new Dictionary<string, string>(f) { { "btnSubmit", "确 定" } });
            // With no content typed, the follow-up records the reason's name as its content,
            // together with status 3.
            Assert.Equal("价格原因|3", site.Sql("select Content || '|' || StatusID from Reply where PotentialID = " + pid));
            // The prospect itself now carries the reason's name.
            Assert.Equal("价格原因", site.Sql("select StatusReasonName from Potential where PotentialID = " + pid));
        }

        [Fact]
        public void Consultant_without_the_edit_right_is_refused_the_managers_prospect_form()
        {
            site.Sql("insert into Potential (PotentialName, CourseID, CourseName, DateAndTime, Phone, StatusID, StatusName, UserID, TrueName, SchoolID, SchoolName, LastPostTime, InsertTime) values ('无权改', 1, '英语', '2026-12-01', '13911114444', 1, '一般', 1, '系统管理员', 1, '总校', '2026-12-01', '2026-12-01')");
            long pid = (long)site.Sql("select max(PotentialID) from Potential");
            // 咨询报名模块、无“咨询信息编辑”（30）：管理者的编辑页按此权限拒绝
            site.Member("无编辑顾问", 1, 0, 29);
            SiteClient c = new SiteClient(site);
            c.Login("无编辑顾问", "pw1");
            c.Get("ConsultManage/PostPotential.aspx?PotentialID=" + pid);
            // The refusal names the missing right. Decoding the URL and joining it with the body
            // finds it whether it arrives in the redirect address or on the page.
            Assert.Contains("咨询信息编辑", HttpUtility.UrlDecode(c.Url) + c.Body);
            // The form must not be filled with the prospect's name.
            Assert.DoesNotContain("value=\"无权改\"", c.Body);
        }

        [Fact]
        public void Academic_affairs_opens_a_one_to_one_class_for_a_bought_lesson_item()
        {
            long sid = NewStudent("一对一生");
            SiteClient c = Admin();
            // Sells 10 lessons, the line that the class is opened for.
            Sell(c, sid, "1$0", "1", "10", "100.00");
            string item = site.Sql("select max(BillItemID) from BillItem").ToString();
            // The page prefills the 10 lessons of the bought line.
            c.Get("Affairs/POST_OneClass.aspx?StudentID=" + sid + "&ProductID=1&BillItemID=" + item);
            Assert.Contains("value=\"10\" name=\"tbxLessons\"", c.Body);
            // The page proposes a class ID, which is posted back unchanged.
            string classID = Regex.Match(c.Body, "value=\"(\\d+)\" name=\"tbxClassID\"").Groups[1].Value;
            c.Post(new Dictionary<string, string>
            {
                { "tbxClassID", classID }, { "tbxClassName", "一对一钢琴" }, { "ddlCourse", "1" }, { "tbxStartDate", "2026-12-20" }, { "ddlTeacher", "1" },
                { "ddlSchool", "1" }, { "ddlClassroom", "1" }, { "tbxLessonMinute", "45" }, { "ddlAutoAbsent", "-1" }, { "ddlAbsentDepleteLesson", "-1" },
                { "ddlLeaveDepleteLesson", "-1" }, { "ddlAutoAttendLD", "-1" }, { "tbxLessons", "10" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                { "ddlContinueReg", "1" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSubmit", "创建班级" }
            });
            // One class of type 1 with this name was created.
            Assert.Equal(1L, site.Sql("select count(*) from Class where ClassType = 1 and ClassName = '一对一钢琴'"));
            // The student is enrolled in it with all 10 lessons.
            Assert.Equal(10m, Convert.ToDecimal(site.Sql("select StuClass.Lessons from StuClass, Class where StuClass.ClassID = Class.ClassID and Class.ClassName = '一对一钢琴' and StuClass.StudentID = " + sid)));
        }

        [Fact]
        public void Weixin_binding_page_shows_the_students_qr_code()
        {
            long sid = NewStudent("绑定生");
            SiteClient c = Admin();
            c.Get("Register/stu2code.aspx?studentid=" + sid);
            // 二维码是块的背景图：接在页面自带的样式之后，须以分号隔开才生效
            Assert.Contains("background-repeat:no-repeat;background-image:url(../mobile/qrcode.ashx?width=350&amp;height=350&amp;studentid=" + sid, c.Body);
        }
    }

    /// <summary>
    /// 学员列表只列自己录入的学员（Web.config 的 PrivateStudentList）：本测试改好 Web.config 再启动自己的站点，测试后复原。
    /// </summary>
    [Collection("swq")]
    public class PrivateStudentListTests
    {
        [Fact]
        public void Campus_member_sees_only_the_students_he_entered()
        {
            // The first lambda inserts the setting just before the closing appSettings tag of the
            // config text. The second runs the test against the site started with that config.
            ServiceTests.WithConfig(old => old.Replace("</appSettings>", "<add key=\"PrivateStudentList\" value=\"true\" /></appSettings>"), site =>
            {
                // 属于校区 1 的前台文员（学员报名查询）
                site.Member("lb22190001", 1, 0, 13);
                site.Sql("update GroupUsers set SchoolID = 1 where UserID = (select UserID from Users where UserName = 'lb22190001')");
                // INSERT … SELECT stores this student with the clerk's own UserID.
                site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, UserID, InsertTime, DateAndTime) select 22190001, '本人录入生', 1, '总校', UserID, '2026-01-01', '2026-01-01' from Users where UserName = 'lb22190001'");
                // This student is entered by user 1, so the clerk must not see it.
                site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, UserID, InsertTime, DateAndTime) values (22190002, '他人录入生', 1, '总校', 1, '2026-01-01', '2026-01-01')");
                SiteClient c = new SiteClient(site);
                c.Login("lb22190001", "pw1");
                c.Get("Register/StudentList.aspx");
                Assert.Contains("本人录入生", c.Body);
                Assert.DoesNotContain("他人录入生", c.Body);
            });
        }
    }

    /// <summary>
    /// 顾问占有公共资源中的潜在学员。公共资源模式（PotentialMode 3）在站点的 Web.config 中，故本测试改好 Web.config
    /// 再启动自己的站点，测试后复原；与别的写 Web.config 的测试不并行。
    /// </summary>
    [Collection("swq")]
    public class PublicPotentialsTests
    {
        [Fact]
        public void Consultant_takes_a_public_prospect_into_own_list()
        {
            // Turns on public-resource mode for prospects before the site starts.
            ServiceTests.WithConfig(old => old.Replace("</appSettings>", "<add key=\"PotentialMode\" value=\"3\" /></appSettings>"), site =>
            {
                // A public prospect with no owner (UserID 0).
                site.Sql("insert into Potential (PotentialName, CourseID, CourseName, DateAndTime, Phone, StatusID, StatusName, UserID, TrueName, SchoolID, SchoolName, IsPublic, LastPostTime, InsertTime) values ('公共甲', 1, '英语', '2026-12-01', '13911113333', 1, '一般', 0, '', 1, '总校', 1, '2026-12-01', '2026-12-01')");
                SiteClient c = new SiteClient(site);
                c.Login("admin", "admin");
                c.Get("Consultant/PublicPotentials.aspx");
                Assert.Contains("公共甲", c.Body);
                // Finds the generated name of the take button from its __doPostBack call, with the
                // quotes encoded as &#39;.
                Match take = Regex.Match(c.Body, "__doPostBack\\(&#39;([^&]*btnPrivate)&#39;");
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", take.Groups[1].Value }, { "__EVENTARGUMENT", "" } });
                // The prospect becomes private and owned by the admin (user 1).
                Assert.Equal("0|1", site.Sql("select IsPublic || '|' || UserID from Potential where PotentialName = '公共甲'"));
                // After the postback, the public list no longer shows it.
                Assert.DoesNotContain("公共甲", c.Body);
                // 手机首页客服的提醒数同今日回访（Mobile/Consultant/ReplyDate）：放入公共资源的不算
                site.Sql("insert into Potential (PotentialID, PotentialName, CourseID, CourseName, DateAndTime, Phone, StatusID, StatusName, UserID, TrueName, SchoolID, SchoolName, IsPublic, NextReplyDate, InsertTime) values (22610001, '公共乙', 1, '英语', '2026-12-01', '13911113334', 1, '一般', 1, '', 1, '总校', 1, '2020-01-01', '2026-12-01')");
                c.Get("Mobile/Consultant/ReplyDate.aspx");
                Assert.DoesNotContain("公共乙", c.Body);
                c.Get("Mobile/frame/index.aspx");
                // The page script's reminder count must be exactly 0.
                Assert.Equal("var remindCount = 0;", Regex.Match(c.Body, "var remindCount = \\d+;").Value);
            });
        }

        [Fact]
        public void Releasing_or_taking_a_prospect_shows_the_new_count_of_own_prospects()
        {
            // Public-resource mode with a limit of 5 own prospects, which the quota bar shows as
            // count/5.
            ServiceTests.WithConfig(old => old.Replace("</appSettings>", "<add key=\"PotentialMode\" value=\"3\" /><add key=\"ResMaxCount\" value=\"5\" /></appSettings>"), site =>
            {
                // One prospect owned by the admin and one public.
                site.Sql("insert into Potential (PotentialID, PotentialName, CourseID, CourseName, DateAndTime, Phone, StatusID, StatusName, UserID, TrueName, SchoolID, SchoolName, IsPublic, LastPostTime, InsertTime) values (23160001, '私有甲', 1, '英语', '2026-12-01', '13911116001', 1, '一般', 1, '', 1, '总校', 0, '2026-12-01', '2026-12-01'), (23160002, '公共乙', 1, '英语', '2026-12-01', '13911116002', 1, '一般', 0, '', 1, '总校', 1, '2026-12-01', '2026-12-01')");
                SiteClient c = new SiteClient(site);
                c.Login("admin", "admin");
                // 释放、占有后额度条（Progress1）显示本人的潜在学员数；浏览器只把 UpdatePanel（up，在表单最后）之内的控件异步回发，只取回 up
                foreach (string[] p in new[] { new[] { "Consultant/PotentialList.aspx", "btnPublic", "0/5" }, new[] { "Consultant/PublicPotentials.aspx", "btnPrivate", "1/5" }, new[] { "Mobile/Consultant/PublicPotentials.aspx", "lbnPrivate", "2/5" } })
                {
                    c.Get(p[0]);
                    string target = Regex.Match(c.Body, "__doPostBack\\(&#39;([^&]*" + p[1] + ")&#39;").Groups[1].Value;
                    Dictionary<string, string> f = new Dictionary<string, string> { { "__EVENTTARGET", target }, { "__EVENTARGUMENT", "" } };
                    // If the target appears after the opening tag of the up panel, it is inside
                    // the panel. The post then adds the ScriptManager1 and __ASYNCPOST fields a
                    // browser sends for a partial postback.
                    if (c.Body.IndexOf("<div id=\"up\">") < c.Body.IndexOf(target)) { f["ScriptManager1"] = "up|" + target; f["__ASYNCPOST"] = "true"; }
                    c.Post(f);
                    // The bar's span title shows the new count against the limit.
                    Assert.Contains("<span title='" + p[2] + "'>", c.Body);
                }
            });
        }
    }
}
