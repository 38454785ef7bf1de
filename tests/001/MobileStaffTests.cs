/*
 * Runs the mobile staff pages of a live site over HTTP and verifies each outcome in the returned
 * HTML and with SQL on the site's database. MobileStaffTests shares one SiteFixture across its
 * tests. Its constructor seeds a period time, a query user and a tier-priced course once per
 * database, and Admin and Link supply a signed-in client and decoded links to follow.
 * MobileSmsTests, OneToOneSignInTests and SignInModeBTests instead pass an edited Web.config to
 * ServiceTests.WithConfig and work on the site that the callback receives. The swq collection
 * keeps xUnit from running those classes in parallel with one another. Page actions are ASP.NET
 * form posts that name controls by their unique IDs, with __EVENTTARGET standing in for LinkButton
 * clicks and auto-postback lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 手机版员工页，经 HTTP 访问启动的站点：报名开单、退班退费、点名、排课、登记潜在学员、查询、收款明细、退货单、二维码
    /// </summary>
    public class MobileStaffTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// One fixture, and with it one site and one database, serves every test in this class, so
        /// counts and lists below can include rows left by other tests.
        /// </summary>
        private readonly SiteFixture site;

        /// <summary>
        /// xUnit constructs this class anew before every test. The PeriodTime count therefore makes
        /// the seed below run only while that table is still empty. After the first run the count
        /// is non-zero and none of the four rows is inserted again, which keeps fixed IDs such as
        /// course 21800001 from being inserted twice.
        /// </summary>
        public MobileStaffTests(SiteFixture site)
        {
            this.site = site;
            // 时间段与员工由站点缓存（swq.Cache），在第一个页面读它们之前写入
            if (Convert.ToInt64(site.Sql("select count(*) from PeriodTime")) == 0)
            {
                // The period 10:00~11:30 is the one the lesson plan tests expect in the period
                // list and later pick by this name.
                site.Sql("insert into PeriodTime (PeriodTimeName, StartTime, EndTime, Orders) values ('10:00~11:30', '10:00', '11:30', 1)");
                // The user cx1, with display name 查询员, is the one the short-code test expects to
                // be selected and the saved-query test chooses as its parameter.
                site.Sql("insert into Users (UserName, TrueName, Password, UserFace, SchoolID, SchoolName, LockState) values ('cx1', '查询员', 'x', '1.gif', 1, '总校', 1)");
                // 课程与其阶梯价（金额列）同样缓存
                site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (21800001, '阶梯价课', 1, 100, 1, '课时', 1, 1)");
                // A single tier row for course 21800001 with StartAmount 1 and unit price 80. The
                // finance bill test expects 80.00 in the price box for this course instead of its
                // list price of 100.
                site.Sql("insert into CoursePrice (CourseID, SchoolID, CoursePriceName, StartAmount, EndAmount, UnitPrice) values (21800001, 0, '', 1, 0, 80)");
            }
        }

        /// <summary>
        /// Each call creates a new client and logs in as admin, so no two tests share a client or
        /// its session.
        /// </summary>
        private SiteClient Admin()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            return c;
        }

        /// <summary>
        /// 页面中第一个匹配的链接地址（已解码）
        /// </summary>
        private static string Link(string body, string pattern)
        {
            // pattern is spliced into the regex unescaped, so a caller escapes . and ? where they
            // must match literally. The capture runs on to the closing quote and so keeps the
            // whole query string. Either quote style around the href is accepted.
            Match m = Regex.Match(body, "href=[\"'](" + pattern + "[^\"']*)[\"']");
            // A missing link fails the test with a message that names the pattern, instead of
            // returning an empty string that would request the wrong page.
            Assert.True(m.Success, "没有链接 " + pattern);
            // HtmlDecode turns entities such as &amp; in the attribute back into the characters,
            // so the link can be requested as it stands.
            return HttpUtility.HtmlDecode(m.Groups[1].Value);
        }

        [Fact]
        public void Phone_affairs_counts_the_classes_the_arranging_page_lists()
        {
            SiteClient c = Admin();
            // Each call reloads the analysis page and parses the digits inside the element with id
            // hlkNum0. int.Parse throws on an empty capture, so a missing element fails the test.
            Func<int> count = () => { c.Get("Mobile/Affairs/Analysis.aspx"); return int.Parse(Regex.Match(c.Body, "id=\"hlkNum0\"[^>]*>(\\d+)<").Groups[1].Value); };
            // Counts are compared with this starting value rather than with a fixed number,
            // because other tests in the class add classes to the same database.
            int before = count();
            // A date 30 days after today keeps the case in the future on whatever day the test
            // runs.
            string ahead = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd");
            // 排到一个月后、课时未排完的班不在排课页（Class/ArrangeCourse）待排之列；已结课而课时未排完的在
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, ArrangeLessons, PlanCount, StartDate, EndDate, LastArrangeDate) values (22580002, '排到月后班', 1, '', 1, '总校', 20, 10, 10, '2026-03-01', '" + ahead + "', '" + ahead + "')");
            // The class has 10 of 20 lessons arranged, with its end and last-arranged dates a
            // month ahead, and the count is unchanged.
            Assert.Equal(before, count());
            // The same lesson figures with end and last-arranged dates in the past.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, ArrangeLessons, PlanCount, StartDate, EndDate, LastArrangeDate) values (22580003, '结课未排完班', 1, '', 1, '总校', 20, 10, 10, '2026-03-01', '2026-03-20', '2026-03-20')");
            // The past class is counted, so the total is exactly one more than the starting value.
            Assert.Equal(before + 1, count());
        }

        [Fact]
        public void Phone_affairs_counts_only_per_lesson_enrolments_as_running_out_of_lessons()
        {
            SiteClient c = Admin();
            // Same reading as above, but from the element with id hlkNum1.
            Func<int> count = () => { c.Get("Mobile/Affairs/Analysis.aspx"); return int.Parse(Regex.Match(c.Body, "id=\"hlkNum1\"[^>]*>(\\d+)<").Groups[1].Value); };
            int before = count();
            // 按期的选班（QType 2，Lessons 为 1 期）没有课时可尽；按课时的只剩 1 课时的才是课时将尽
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, CourseProgress, ScStateID, SchoolID, SchoolName) values (2282001, 2282001, '按期生', 2282001, '学期班', '2026-03-01', 2, 1, 0, 1, 1, '总校')");
            // The term enrolment has Lessons 1 and CourseProgress 0, which would look like one
            // lesson left if it were counted per lesson. The unchanged count shows it is left out.
            Assert.Equal(before, count());
            // A per-lesson enrolment with 10 lessons bought and 9 taken leaves 10 − 9 = 1 lesson.
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, CourseProgress, ScStateID, SchoolID, SchoolName) values (2282002, 2282002, '课时生', 2282002, '课时班', '2026-03-01', 1, 10, 9, 1, 1, '总校')");
            // The one-lesson enrolment is counted, so the figure rises by exactly one.
            Assert.Equal(before + 1, count());
        }

        [Fact]
        public void Desk_enrols_a_student_from_the_phone_with_a_sell_bill()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, LessonMinute, Orders, LockState) values (2201, '手机报名课', 1, 100, 1, '课时', 45, 1, 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, StartDate) values (2201, '手机报名一班', 2201, '手机报名课', 1, '总校', 20, 10, '2026-03-01')");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (220100001, '手机报名生', 1, '总校', 1, 1, '2026-03-01')");
            SiteClient c = Admin();
            // AddStudent is opened with both the student and the class in the query string, so 下一步
            // moves straight on to a bill for that class.
            c.Get("Mobile/Register/AddStudent.aspx?StudentID=220100001&ClassID=2201");
            c.Post(new Dictionary<string, string> { { "btnPost", "下一步" } });
            // The bill form follows, with the class from the query string already on it.
            Assert.Contains("/Mobile/Register/PostSellBill.aspx", c.Url);
            Assert.Contains("手机报名一班", c.Body);
            // The cash paid, 2000, is the class's 20 lessons at the course price of 100, with no
            // change given.
            c.Post(new Dictionary<string, string> { { "ddlPayMethod", "1" }, { "tbxThenPaid", "2000" }, { "tbxGiveChange", "0" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            // Payables of 2000 = 20 lessons × 100 shows that the item was priced from the class's
            // lesson count and the course's unit price.
            Assert.Equal(2000m, Convert.ToDecimal(site.Sql("select Payables from Bill where StudentID = 220100001")));
            // The new enrolment gets all 20 lessons of the class.
            Assert.Equal(20m, Convert.ToDecimal(site.Sql("select Lessons from StuClass where StudentID = 220100001 and ClassID = 2201")));
            // The single bill item of the student's bill records class 2201 as its KeyID. The
            // inner select needs exactly one bill for the student.
            Assert.Equal(2201L, Convert.ToInt64(site.Sql("select KeyID from BillItem where BillID = (select BillID from Bill where StudentID = 220100001)")));
            // A positive StuCourseID shows a lesson package was created and tied to the enrolment.
            Assert.True(Convert.ToInt64(site.Sql("select StuCourseID from StuClass where StudentID = 220100001")) > 0);
        }

        [Fact]
        public void Phone_bill_lets_the_quantity_of_a_lesson_course_be_typed_and_keeps_a_term_class_at_one()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (21990001, '手机期课', 1, 1200, 2, '期', 1, 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, SchoolID, SchoolName, StartDate, Lessons, PlanCount) values (21990001, '手机期班', 21990001, '手机期课', 0, 1, '系统管理员', 1, '总校', '2026-12-01', 12, 20)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21990001, '手机期生', 1, '总校', 1, 1, '2026-03-01')");
            SiteClient c = Admin();
            // The bill opens with the term class already as its first item.
            c.Get("Mobile/Register/PostSellBill.aspx?StudentID=21990001&ClassID=21990001");
            // 按期的明细改为 2 份，确定后仍为 1 期（不设 SemesterMultiAmount 时按期只卖一份）
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repBlock$ctl00$lbnEdit" } });
            // The first item row is opened for editing, then updated with an amount of 2.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repBlock$ctl00$lbnUpdate" }, { "repBlock$ctl00$tbxAmount", "2" } });
            // The item summary still reads 1200.00 × 1, so the typed 2 was replaced by one term.
            Assert.Contains("1200.00 × 1 期", c.Body);
            // 按课时的课（阶梯价课）可填课时数
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProductType" }, { "ddlProductType", "1$0" } });
            // When the product is chosen, the type list is posted again as well, because the
            // product postback is handled with the type still selected; 21800001 is the
            // tier-priced course seeded by the constructor.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProduct" }, { "ddlProductType", "1$0" }, { "ddlProduct", "21800001" } });
            // The pattern fails if the tbxAmount input carries a disabled attribute, so the lesson
            // count of a per-lesson course can be typed.
            Assert.DoesNotMatch("name=\"tbxAmount\"[^>]*disabled", c.Body);
        }

        [Fact]
        public void Desk_picks_all_courses_as_the_item_type_of_a_phone_bill()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (221200001, '类别生', 1, '总校', 1, 1, '2026-03-01')");
            SiteClient c = Admin();
            // The bill is opened for a student only, so no item is on it yet.
            c.Get("Mobile/Register/PostSellBill.aspx?StudentID=221200001");
            // 课程类别插在“课程”之后；回发后前两项须仍带着值，选“课程”（1$0）不出错并留在所选项上
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProductType" }, { "ddlProductType", "1$0" } });
            // The 1$0 option comes back selected and with its caption, showing that the values of
            // the list survived the postback.
            Assert.Contains("<option selected=\"selected\" value=\"1$0\">课程</option>", c.Body);
        }

        [Fact]
        public void Phone_bill_leaves_the_other_pages_their_pay_methods()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (22380001, '付款方式生', 1, '总校', 1, 1, '2026-03-01')");
            SiteClient c = Admin();
            // 手机开单页从收款方式中去掉微信、支付宝、暂不支付后，前台充值页仍有支付宝（4）
            c.Get("Mobile/Register/PostSellBill.aspx?StudentID=22380001");
            // The phone bill page is loaded first, so whatever it does to the pay methods has
            // already happened when the desk wallet page is loaded here.
            c.Get("Register/StuPayment.aspx?StudentID=22380001");
            // Option 4 must still be listed on the desk page.
            Assert.Contains("<option value=\"4\">支付宝</option>", c.Body);
        }

        [Fact]
        public void Phone_bill_for_a_class_marks_its_item_as_a_new_enrolment()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (21180021, '手机新报课', 1, 100, 1, '课时', 1, 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, SchoolID, SchoolName, StartDate, Lessons, PlanCount) values (21180021, '手机新报班', 21180021, '手机新报课', 0, 1, '系统管理员', 1, '总校', '2026-12-01', 10, 20)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21180021, '手机新报生', 1, '总校', 1, 1, '2026-03-01')");
            SiteClient c = Admin();
            // The bill is opened for the student with the class as its item.
            c.Get("Mobile/Register/PostSellBill.aspx?StudentID=21180021&ClassID=21180021");
            // The bill is saved with 1000 paid, which is 10 lessons × 100 for the class.
            c.Post(new Dictionary<string, string> { { "tbxDateAndTime", "2026-03-02 10:00:00" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "ddlPayMethod", "1" }, { "tbxThenPaid", "1000" }, { "btnPost", "保 存" } });
            // 学员进了班，班级明细如桌面版开单选班记为新增（1），全局续费统计据此计数
            Assert.Equal(1L, site.Sql("select count(*) from StuClass where StudentID = 21180021 and ClassID = 21180021"));
            // ContinueReg 1 is stored on the class's bill item, whose KeyID is the class ID.
            Assert.Equal(1, Convert.ToInt32(site.Sql("select ContinueReg from BillItem where KeyID = 21180021")));
        }

        [Fact]
        public void Phone_renewal_bill_adds_a_lesson_package_to_the_students_class()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (21180099, '手机续报课', 1, 100, 1, '课时', 1, 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, SchoolID, SchoolName, StartDate, Lessons, PlanCount) values (21180099, '手机续报班', 21180099, '手机续报课', 0, 1, '系统管理员', 1, '总校', '2026-12-01', 6, 20)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21180099, '手机续报生', 1, '总校', 1, 1, '2026-03-01')");
            // The student already has an enrolment of 6 lessons at 100 in the class.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, UnitPrice, ScStateID, SchoolID, SchoolName, UserID, TrueName) values (21180099, '手机续报生', 21180099, '手机续报班', '2026-12-01', 1, 6, 100, 1, 1, '总校', 1, '系统管理员')");
            // StuClassID is assigned by the database, so it is read back and passed to the bill
            // page as the enrolment being renewed.
            string stuClassID = site.Sql("select StuClassID from StuClass where StudentID = 21180099").ToString();
            SiteClient c = Admin();
            // 学员选班的“续费”：开出班级余下 6 课时的单据，付清后如桌面版生成绑定原选班的课时包、明细记为续报（不再报“班级已经存在”）
            c.Get("Mobile/Register/PostSellBill.aspx?StudentID=21180099&StuClassID=" + stuClassID);
            // 600 paid = 6 lessons × 100, the class's remaining lessons at the course price.
            c.Post(new Dictionary<string, string> { { "tbxDateAndTime", "2026-03-02 10:00:00" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "ddlPayMethod", "1" }, { "tbxThenPaid", "600" }, { "btnPost", "保 存" } });
            // The new lesson package is bound to the original enrolment through StuClassID and
            // holds the 6 lessons.
            Assert.Equal(6m, Convert.ToDecimal(site.Sql("select Lessons from StuCourse where StuClassID = " + stuClassID)));
            // ContinueReg 2 marks the item as a renewal, compared with 1 for a new enrolment in
            // the test above.
            Assert.Equal(2, Convert.ToInt32(site.Sql("select ContinueReg from BillItem where KeyID = 21180099")));
        }

        [Fact]
        public void Desk_lists_the_classes_of_the_school_chosen_for_a_bill_item_on_the_phone()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (21800002, '两校课', 1, 100, 1, '课时', 1, 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, StartDate) values (21800002, '总校两校班', 21800002, '两校课', 1, '总校', 10, 10, '2027-03-01')");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, StartDate) values (21800003, '分校两校班', 21800002, '两校课', 2, '分校', 10, 10, '2027-03-01')");
            // Both classes share course 21800002 but belong to schools 1 and 2.
            SiteClient c = Admin();
            c.Get("Mobile/Register/SelectClass.aspx?StudentID=21800002&ProductID=21800002&BillItemID=1");
            // Before any search, the class from the other school is listed as well.
            Assert.Contains("分校两校班", c.Body);
            // 查询所选的校区随地址带回，列表只有该校区的班级（同 FoundClass）
            c.Post(new Dictionary<string, string> { { "ddlSchool", "1" }, { "ddlDateFilter", "0" }, { "ddlTeacher", "0" }, { "btnSelect", "查 询" } });
            // After searching with school 1, with teacher and date filter both 0, only the class
            // of school 1 is listed.
            Assert.Contains("总校两校班", c.Body);
            Assert.DoesNotContain("分校两校班", c.Body);
        }

        [Fact]
        public void Affairs_refunds_a_dropped_class_from_the_phone()
        {
            // 学员付现金 1000，以一笔 10 课时 ×100 的消费报了一对一班
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (2202, '手机退费课', 1, 100, 1, '课时', 1, 1)");
            // ConsumedMoney 1000 records the amount already spent by this student.
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime, ConsumedMoney) values (220200001, '手机退费生', 1, '总校', 1, 1, '2026-01-01', 1000)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, SchoolID, SchoolName, StartDate, Lessons) values (2202, '手机退费班', 2202, '手机退费课', 1, 1, '系统管理员', 1, '总校', '2026-12-01', 10)");
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, UnitPrice, ScStateID, SchoolID, SchoolName, UserID, TrueName) values (220200001, '手机退费生', 2202, '手机退费班', '2026-12-01', 1, 10, 100, 1, 1, '总校', 1, '系统管理员')");
            // The direct cast needs the database-assigned StuClassID as an Int64. It links the
            // bill item and the later checks to this enrolment.
            long stuClassID = (long)site.Sql("select StuClassID from StuClass where StudentID = 220200001");
            // A bill of 1000 that is fully paid: Pay, Payables and Payed are all 1000.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, UserID, TrueName, InsertTime) values (220212010001, 220200001, '手机退费生', '2026-12-01', 1000, 1000, 1000, 1, '系统管理员', '2026-12-01')");
            // ServiceID ties the bill item to the enrolment. The item is 10 lessons × 100 = 1000.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName, ServiceID, ServiceState) values (220212010001, 2202, '手机退费课', 1, 1, 100, 10, 1, '课时', " + stuClassID + ", 1)");
            // LastBillItemID is set after the insert, since the bill item's ID exists only once
            // its row is written.
            site.Sql("update StuClass set LastBillItemID = (select BillItemID from BillItem where BillID = 220212010001) where StuClassID = " + stuClassID);
            // The cash top-up of +1000 and the wallet consumption of −1000, tied to the bill, add
            // up to zero.
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMoney, DateAndTime, UserID, TrueName, InsertTime) values (220200001, '手机退费生', 1, '现金', 1, 1000, '2026-12-01', 1, '系统管理员', '2026-12-01')");
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMoney, DateAndTime, BillID, UserID, TrueName, InsertTime) values (220200001, '手机退费生', 11, '钱包消费', 0, -1000, '2026-12-01', 220212010001, 1, '系统管理员', '2026-12-01')");

            SiteClient c = Admin();
            // 退费额由 Kernel 的 ChangeManager 算出：未上的 10 课时按购买课价退
            c.Get("Mobile/Affairs/PostChange.aspx?StuClassID=" + stuClassID);
            // 10 untaken lessons × the bought price of 100 = 1000, shown with a thousands
            // separator.
            Assert.Contains("系统推荐退费：￥1,000.00", c.Body);
            // All 10 lessons are refunded, with a remark and the handling user.
            c.Post(new Dictionary<string, string> { { "QuantifiedCol1$colLessons", "10" }, { "tbxRemark", "手机办理退班" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" } });
            // One Change row of type '5' with 10 lessons, 1000 into the account and the posted
            // remark.
            Assert.Equal(1L, site.Sql("select count(*) from Change where StuClassID = " + stuClassID + " and ChangeType = '5' and Lessons = 10 and IntoAccount = 1000 and Remark = '手机办理退班'"));
            // The enrolment's Lessons drops from 10 to 0.
            Assert.Equal(0m, Convert.ToDecimal(site.Sql("select Lessons from StuClass where StuClassID = " + stuClassID)));
            // A PaymentTypeID 6 row of 1000 records the refund paid back to the student.
            Assert.Equal(1000m, Convert.ToDecimal(site.Sql("select PayMoney from Payment where StudentID = 220200001 and PaymentTypeID = 6")));
        }

        [Fact]
        public void Affairs_refund_from_the_phone_saves_the_amount_the_page_fills_in()
        {
            // 付 250 元买 3 课时 ×100 优惠 50（每课时 83.33…），已上 1 课时：退 2 课时，页面填入的退费额保存得下
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (21640002, '手机零头课', 1, 100, 1, '课时', 1, 1)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21640002, '手机零头生', 1, '总校', 1, 1, '2026-01-01')");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, SchoolID, SchoolName, StartDate, Lessons) values (21640002, '手机零头班', 21640002, '手机零头课', 1, 1, '系统管理员', 1, '总校', '2026-12-01', 3)");
            // Discount −50 on 3 lessons × 100 gives 300 − 50 = 250 for the item.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, Discount, UnitID, UnitName, ServiceID, ServiceState) values (21640002, 21640002, '手机零头课', 1, 1, 100, 3, -50, 1, '课时', 21640002, 1)");
            // LastBillItemID picks up the bill item just inserted through max(BillItemID).
            // CourseProgress 1 means one of the 3 lessons has been taken.
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, CourseProgress, UnitPrice, ScStateID, SchoolID, SchoolName, UserID, TrueName, LastBillItemID) values (21640002, 21640002, '手机零头生', 21640002, '手机零头班', '2026-12-01', 1, 3, 1, 100, 1, 1, '总校', 1, '系统管理员', (select max(BillItemID) from BillItem))");
            // Two payment rows in one statement: +250 cash and −250 wallet consumption.
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMoney, DateAndTime, UserID, TrueName, InsertTime) values (21640002, '手机零头生', 1, '现金', 1, 250, '2026-12-01', 1, '系统管理员', '2026-12-01'), (21640002, '手机零头生', 11, '钱包消费', 0, -250, '2026-12-01', 1, '系统管理员', '2026-12-01')");
            SiteClient c = Admin();
            c.Get("Mobile/Affairs/PostChange.aspx?StuClassID=21640002");
            // Only the lesson count is posted, not tbxIntoAccount, so the refund amount is the one
            // the page fills in itself.
            c.Post(new Dictionary<string, string> { { "QuantifiedCol1$colLessons", "2" }, { "tbxRemark", "手机零头退班" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" } });
            // 250 / 3 = 83.33… per lesson, and × 2 lessons = 166.67. The stored refund is asserted
            // as 167.
            Assert.Equal(167m, Convert.ToDecimal(site.Sql("select IntoAccount from Change where StuClassID = 21640002")));
        }

        [Fact]
        public void Affairs_refunds_the_half_lessons_left_from_the_phone()
        {
            // 付 1250 元买 12.5 课时 ×100，已上 5 课时：余下的 7.5 课时全退
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (21970003, '手机半课时课', 1, 100, 1, '课时', 1, 1)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21970003, '手机半课时生', 1, '总校', 1, 1, '2026-01-01')");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, SchoolID, SchoolName, StartDate, Lessons) values (21970003, '手机半课时班', 21970003, '手机半课时课', 0, 1, '系统管理员', 1, '总校', '2026-12-01', 20)");
            // Lessons 12.5 with CourseProgress 5 leaves 7.5 lessons untaken.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, CourseProgress, UnitPrice, ScStateID, SchoolID, SchoolName, UserID, TrueName) values (21970003, '手机半课时生', 21970003, '手机半课时班', '2026-12-01', 1, 12.5, 5, 100, 1, 1, '总校', 1, '系统管理员')");
            string stuClassID = site.Sql("select StuClassID from StuClass where StudentID = 21970003").ToString();
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName, ServiceID, ServiceState) values (21970003, 21970003, '手机半课时课', 1, 1, 100, 12.5, 1, '课时', " + stuClassID + ", 1)");
            site.Sql("update StuClass set LastBillItemID = (select max(BillItemID) from BillItem) where StuClassID = " + stuClassID);
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMoney, DateAndTime, UserID, TrueName, InsertTime) values (21970003, '手机半课时生', 1, '现金', 1, 1250, '2026-12-01', 1, '系统管理员', '2026-12-01'), (21970003, '手机半课时生', 11, '钱包消费', 0, -1250, '2026-12-01', 1, '系统管理员', '2026-12-01')");
            SiteClient c = Admin();
            // The change page is opened for the enrolment read back above.
            c.Get("Mobile/Affairs/PostChange.aspx?StuClassID=" + stuClassID);
            // 7.5 is posted as text, matching 12.5 − 5.
            c.Post(new Dictionary<string, string> { { "QuantifiedCol1$colLessons", "7.5" }, { "tbxRemark", "手机退半课时" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" } });
            // 7.5 × 100 = 750. Joining both columns checks that the fraction is kept in Lessons
            // and that the amount follows from it.
            Assert.Equal("7.5|750", site.Sql("select Lessons || '|' || IntoAccount from Change where StuClassID = " + stuClassID));
        }

        [Fact]
        public void Affairs_puts_a_paid_item_into_a_class_from_the_phone_class_choice()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (21790001, '教务选班课', 1, 100, 1, '课时', 1, 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, SchoolID, SchoolName, StartDate, Lessons, PlanCount) values (21790001, '教务选班班', 21790001, '教务选班课', 0, 1, '系统管理员', 1, '总校', '2026-12-01', 10, 20)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21790001, '教务选班生', 1, '总校', 1, 1, '2026-03-01')");
            // A fully paid bill of 1000 for the student, with no enrolment in the class yet.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, UserID, TrueName, InsertTime) values (21790001, 21790001, '教务选班生', '2026-12-01', 1000, 1000, 1000, 1, '系统管理员', '2026-12-01')");
            // The bill item has a fixed BillItemID, so the page URL and the final check can name
            // it.
            site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName) values (21790001, 21790001, 21790001, '教务选班课', 1, 1, 100, 10, 1, '课时')");
            SiteClient c = Admin();
            // 选班列表的“选择”打开选班页（消费明细的数量为 money），保存后回到选班列表（站内地址 /Mobile/...）
            c.Get("Mobile/Affairs/FoundClass.aspx?StudentID=21790001&ProductID=21790001&BillItemID=21790001");
            // The PostStuClass link on the class choice list is relative to Mobile/Affairs/, and
            // its query string is kept whole.
            c.Get("Mobile/Affairs/" + Link(c.Body, "PostStuClass.aspx"));
            // The 10 bought lessons are posted with a date, school and user, and btnSave saves.
            c.Post(new Dictionary<string, string> { { "QuantifiedCol1$colLessons", "10" }, { "tbxDateAndTime", "2026-12-01 10:00:00" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" } });
            // After saving, the page returns to the class choice list.
            Assert.Contains("/Mobile/Affairs/FoundClass.aspx", c.Url);
            // The enrolment holds 10 lessons and points back to the bill item through
            // LastBillItemID.
            Assert.Equal(10m, Convert.ToDecimal(site.Sql("select Lessons from StuClass where StudentID = 21790001 and ClassID = 21790001 and LastBillItemID = 21790001")));
        }

        [Fact]
        public void Affairs_puts_a_term_item_into_a_class_from_the_phone_with_the_lessons_the_class_has_left()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (22030001, '教务期课', 1, 1200, 2, '期', 1, 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, SchoolID, SchoolName, StartDate, Lessons, PlanCount) values (22030001, '教务期班', 22030001, '教务期课', 0, 1, '系统管理员', 1, '总校', '2026-12-01', 12, 20)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (22030001, '教务期生', 1, '总校', 1, 1, '2026-03-01')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, UserID, TrueName, InsertTime) values (22030001, 22030001, '教务期生', '2026-12-01', 1200, 1200, 1200, 1, '系统管理员', '2026-12-01')");
            // A term item: QType 2, amount 1, unit 2, priced at 1200.
            site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName) values (22030001, 22030001, 22030001, '教务期课', 1, 2, 1200, 1, 2, '期')");
            SiteClient c = Admin();
            // 按期（单位 2）的明细如手机前台的选班页：选班记为 QType 2，课时为班级余下的 12 课时（不是购买的 1 期）
            c.Get("Mobile/Affairs/FoundClass.aspx?StudentID=22030001&ProductID=22030001&BillItemID=22030001");
            // The PostStuClass link is followed in the same way as in the per-lesson test above.
            c.Get("Mobile/Affairs/" + Link(c.Body, "PostStuClass.aspx"));
            // For the term item an expiry date is posted instead of a lesson count.
            c.Post(new Dictionary<string, string> { { "QuantifiedCol1$colExpiryDate", "2027-06-30" }, { "tbxDateAndTime", "2026-12-01 10:00:00" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" } });
            // The enrolment is saved as QType 2 with the class's 12 lessons, not the 1 term
            // bought.
            Assert.Equal("2|12", site.Sql("select QType || '|' || Lessons from StuClass where StudentID = 22030001"));
        }

        [Fact]
        public void Affairs_types_the_refund_of_a_term_class_on_the_phone()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (22030002, '手机期退课', 1, 1200, 2, '期', 1, 1)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (22030002, '手机期退生', 1, '总校', 1, 1, '2026-01-01')");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, SchoolID, SchoolName, StartDate, Lessons) values (22030002, '手机期退班', 22030002, '手机期退课', 0, 1, '系统管理员', 1, '总校', '2026-12-01', 12)");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName, ServiceID, ServiceState) values (22030002, 22030002, '手机期退课', 1, 2, 1200, 1, 2, '期', 22030002, 1)");
            // A term enrolment with 12 lessons, none taken, an expiry date and the bill item as
            // LastBillItemID.
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, CourseProgress, UnitPrice, ScStateID, SchoolID, SchoolName, UserID, TrueName, ExpiryDate, LastBillItemID) values (22030002, 22030002, '手机期退生', 22030002, '手机期退班', '2026-12-01', 2, 12, 0, 1200, 1, 1, '总校', 1, '系统管理员', '2027-06-30 23:59:59', (select max(BillItemID) from BillItem))");
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMoney, DateAndTime, UserID, TrueName, InsertTime) values (22030002, '手机期退生', 1, '现金', 1, 1200, '2026-12-01', 1, '系统管理员', '2026-12-01'), (22030002, '手机期退生', 11, '钱包消费', 0, -1200, '2026-12-01', 1, '系统管理员', '2026-12-01')");
            SiteClient c = Admin();
            // 按期（单位 2）的退费如电脑版异动页由教务填写（按课时的由所退课时算出，不可改）
            c.Get("Mobile/Affairs/PostChange.aspx?StuClassID=22030002");
            // The pattern fails if the tbxIntoAccount input is rendered disabled, so the amount
            // can be typed for a term enrolment.
            Assert.DoesNotMatch("name=\"tbxIntoAccount\"[^>]*disabled", c.Body);
            // 1000 of the 1200 paid is typed as the refund.
            c.Post(new Dictionary<string, string> { { "tbxIntoAccount", "1000" }, { "tbxRemark", "手机期退班" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" } });
            // The typed 1000 is stored as the Change row's amount into the account.
            Assert.Equal(1000m, Convert.ToDecimal(site.Sql("select IntoAccount from Change where StuClassID = 22030002")));
        }

        [Fact]
        public void Affairs_phone_class_choice_lists_the_classes_of_the_school_searched()
        {
            // Two classes of the same course in one statement: one in school 1 and one in school
            // 21790012.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, TeacherID, TeacherName, SchoolID, SchoolName, StartDate, Lessons, PlanCount) values (21790011, '本校选班班', 21790011, '校区选班课', 0, 1, '系统管理员', 1, '总校', '2026-12-01', 10, 20), (21790012, '别校选班班', 21790011, '校区选班课', 0, 1, '系统管理员', 21790012, '别校', '2026-12-01', 10, 20)");
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (21790011, '校区选班课', 1, 100, 1, '课时', 1, 1)");
            SiteClient c = Admin();
            // “查 询”带着所选校区重开本页，列表只列该校区的班级，校区框仍选着它
            c.Get("Mobile/Affairs/FoundClass.aspx?StudentID=21790011&ProductID=21790011&BillItemID=21790011");
            // School 1, teacher 0 and date filter 4 are posted together with the search button.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "1" }, { "ddlTeacher", "0" }, { "ddlDateFilter", "4" }, { "btnSelect", "查 询" } });
            // Only the class from school 1 is listed after the search.
            Assert.Contains("本校选班班", c.Body);
            Assert.DoesNotContain("别校选班班", c.Body);
        }

        [Fact]
        public void Teacher_takes_the_roll_of_a_lesson_from_the_class_lessons()
        {
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, LessonMinute, StartDate) values (2203, '手机点名班', 2203, '手机点名课', 1, '总校', 20, 10, 45, '2026-03-01')");
            // A lesson package of 10 lessons at 100 for the class's course.
            site.Sql("insert into StuCourse (StudentID, Title, CourseType, CourseID, CourseName, TotalFee, Lessons, UnitPrice, UnitID, UnitName, UseState, LockState, ClassName, PostSchoolID, UserID) values (220300001, '手机点名课课包', 1, 2203, '手机点名课', 1000, 10, 100, 1, '课时', 1, 1, '手机点名班', 1, 1)");
            // The enrolment points to the package just inserted through max(StuCourseID).
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, UnitPrice, ScStateID, SchoolID, SchoolName, UserID, TrueName, StuCourseID) values (220300001, '点名生', 2203, '手机点名班', '2026-03-01', 1, 10, 100, 1, 1, '总校', 1, '系统管理员', (select max(StuCourseID) from StuCourse))");
            // The package is then pointed back at the enrolment, so the two rows reference each
            // other. The order of the three statements is what lets each ID exist before it is
            // used.
            site.Sql("update StuCourse set StuClassID = (select StuClassID from StuClass where StudentID = 220300001) where StudentID = 220300001");
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            site.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID) values (2203, '点名教室', 1)");
            // The lesson falls on today between 08:00 and 09:30 and counts 2 lessons, so it
            // appears in the class's lesson list with a roll-call link.
            site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, TeacherID, TeacherName, ClassroomID, LessonType, LeStateID) values (2203, '第一课', '" + today + " 08:00:00', '" + today + " 09:30:00', 2, 1, '系统管理员', 2203, 1, 0)");
            string stuClassID = site.Sql("select StuClassID from StuClass where StudentID = 220300001").ToString();
            SiteClient c = Admin();
            // 班级控制面板的“考勤”列出排课，每节课有“点名”
            c.Get("Mobile/Class/LessonTime.aspx?ClassID=2203");
            // The first Attend.aspx link is followed, relative to Mobile/Class/.
            c.Get("Mobile/Class/" + Link(c.Body, "Attend.aspx"));
            Assert.Contains("点名生", c.Body);
            // cblStudents$0 is the first student checkbox, whose value is the StuClassID. Two
            // lessons are taken with state 1 and a remark.
            c.Post(new Dictionary<string, string> { { "cblStudents$0", stuClassID }, { "rblAtStateID", "1" }, { "tbxLessons", "2" }, { "tbxRemark", "认真" }, { "btnExe", "点 名" } });
            // One Attend row for the enrolment with state 1, 2 lessons and the remark.
            Assert.Equal(1L, site.Sql("select count(*) from Attend where StuClassID = " + stuClassID + " and AtStateID = 1 and Lessons = 2 and Remark = '认真'"));
            // The 2 lessons are counted against the lesson package as ConsumeLessons.
            Assert.Equal(2m, Convert.ToDecimal(site.Sql("select ConsumeLessons from StuCourse where StudentID = 220300001")));
            Assert.Contains("认真", c.Body);
        }

        [Fact]
        public void Card_swiped_on_the_phone_for_two_crossing_lessons_asks_to_choose_one()
        {
            // Seed's result is used here as the student ID, the StuClassID and the LessonTimeID,
            // at indexes 0, 1 and 2.
            long[] a = ServiceTests.Seed(site, "交叉生", "80022101", "13800022101");
            long[] b = ServiceTests.Seed(site, "交叉生乙", "80022102", "13800022102");
            // 同一学员也在第二个班：两班此刻的课时间交叉；手机刷卡只找登录老师的课
            site.Sql("update StuClass set StudentID = " + a[0] + " where StuClassID = " + b[1]);
            // Both lessons get TeacherID 1.
            site.Sql("update LessonTime set TeacherID = 1 where LessonTimeID in (" + a[2] + ", " + b[2] + ")");
            SiteClient c = Admin();
            c.Get("Mobile/Teacher/IDSignIn.aspx");
            // The swipe posts a's card number with btnPost as the event target.
            c.Post(new Dictionary<string, string> { { "tbxSignInID", "80022101" }, { "__EVENTTARGET", "btnPost" } });
            Assert.Contains("发现交叉课程，请选择！", c.Body);
            // 列出交叉的课：选第一节签到，考勤记在该节课上
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "gvStu2$ctl02$lbnSelect" } });
            // The attendance is written on a's original enrolment and lesson, the first of the two
            // listed. gvStu2$ctl02 is the grid's first data row, since grid row names start at
            // ctl02 after the header.
            Assert.Equal(1L, site.Sql("select count(*) from Attend where StuClassID = " + a[1] + " and LessonTimeID = " + a[2]));
        }

        [Fact]
        public void Attendance_edited_after_a_card_swipe_on_the_phone_keeps_its_remark()
        {
            long[] s = ServiceTests.Seed(site, "改考勤生", "2293010", "13822930010");
            // The seeded lesson is given TeacherID 1.
            site.Sql("update LessonTime set TeacherID = 1 where LessonTimeID = " + s[2]);
            SiteClient c = Admin();
            c.Get("Mobile/Teacher/IDSignIn.aspx");
            // The swipe records the attendance.
            c.Post(new Dictionary<string, string> { { "tbxSignInID", "2293010" }, { "__EVENTTARGET", "btnPost" } });
            // 考勤 → 改为正常 → 确定：备注框带出原备注（自助），保存后仍在
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repStu$ctl00$lbnEdit" } });
            // The remark box is read from the value attribute, which the pattern expects before
            // the name attribute. The row ctl00 edit postback opened that box.
            string remark = Regex.Match(c.Body, "value=\"([^\"]*)\" name=\"repStu\\$ctl00\\$tbxRemark\"").Groups[1].Value;
            // The read remark is posted back unchanged together with state 1.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repStu$ctl00$lbnUpdate" }, { "repStu$ctl00$ddlAtStateID", "1" }, { "repStu$ctl00$tbxRemark", remark } });
            // The attendance now has state 1 and still the remark '自助'.
            Assert.Equal(1L, site.Sql("select count(*) from Attend where StuClassID = " + s[1] + " and AtStateID = 1 and Remark = '自助'"));
        }

        [Fact]
        public void Card_swipe_page_on_the_phone_holds_the_sound_and_the_functions_its_scripts_call()
        {
            // 照片 onload 调 autoImage(this)；签到后自动打印调 AutoPrint(考勤号)
            SiteClient c = Admin();
            // The swipe page is loaded before any swipe, so both functions must be defined up
            // front.
            c.Get("Mobile/Teacher/IDSignIn.aspx");
            Assert.Contains("function autoImage(img)", c.Body);
            Assert.Contains("function AutoPrint(id)", c.Body);
            // 刷卡后的脚本给 html5_bgsound（IE 为 bgsound）设声音并播放
            c.Post(new Dictionary<string, string> { { "tbxSignInID", "21060001" }, { "__EVENTTARGET", "btnPost" } });
            // No student is seeded for card number 21060001 here, and the sound script is still
            // expected in the response.
            Assert.Contains("document.getElementById('html5_bgsound')", c.Body);
            // The audio element with the id the script looks up must be on the page.
            Assert.Contains("<audio id=\"html5_bgsound\">", c.Body);
        }

        [Fact]
        public void Teacher_grades_a_student_on_the_desk_and_the_phone_page_keeps_the_grade()
        {
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, ScStateID, SchoolID, SchoolName) values (220700001, '评语生', 2207, '评语班', '2026-03-01', 1, 10, 1, 1, '总校')");
            string stuClassID = site.Sql("select StuClassID from StuClass where StudentID = 220700001").ToString();
            SiteClient c = Admin();
            // The desk opinion page saves grade 良.
            c.Get("Teacher/PostOpinion.aspx?StuClassID=" + stuClassID);
            c.Post(new Dictionary<string, string> { { "ddlGrade", "良" }, { "tbxOpinion", "节奏稳" }, { "btnSubmit", "保 存" } });
            c.Get("Mobile/Teacher/PostOpinion.aspx?StuClassID=" + stuClassID);
            // The phone page opens with that grade selected.
            Assert.Contains("<option selected=\"selected\" value=\"良\">良</option>", c.Body);
            // The phone page changes the grade to 优.
            c.Post(new Dictionary<string, string> { { "ddlGrade", "优" }, { "tbxOpinion", "节奏稳" }, { "btnSubmit", "保 存" } });
            // The change lands on the same StuClass row, read back by its ID.
            Assert.Equal("优", site.Sql("select Grade from StuClass where StuClassID = " + stuClassID));
        }

        [Fact]
        public void Affairs_comment_page_on_the_phone_shows_the_lessons_taken_as_the_decimals_they_are()
        {
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, CourseProgress, ScStateID, SchoolID, SchoolName) values (21970001, '半课时生', 21970001, '半课时班', '2026-03-01', 1, 10.5, 2.5, 1, 1, '总校')");
            SiteClient c = Admin();
            // 上课进度 2.5/10.5，如桌面评语页，不取整为 2/10
            c.Get("Mobile/Affairs/PostOpinion.aspx?StuClassID=" + site.Sql("select StuClassID from StuClass where StudentID = 21970001"));
            // The closing span between the numbers is part of the match, so 2.5 and 10.5 must both
            // appear exactly as stored.
            Assert.Contains("2.5</span>/10.5", c.Body);
        }

        [Fact]
        public void Score_item_renamed_on_the_phone_is_offered_by_the_item_list_at_once()
        {
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, ScStateID, SchoolID, SchoolName) values (21220002, '手机评分生', 21220002, '评分班', '2026-03-01', 1, 10, 1, 1, '总校')");
            SiteClient c = Admin();
            c.Get("Mobile/Teacher/PostOpinion.aspx?StuClassID=" + site.Sql("select StuClassID from StuClass where StudentID = 21220002"));
            // The score item 力度 with 80 points is added to the student's record.
            c.Post(new Dictionary<string, string> { { "tbxScoreName", "力度" }, { "tbxSubScore", "80" }, { "btnAddItem", "增 加" } });
            // The async postback to the dictionary panel with argument tbxScoreName$9 asks for the
            // score item list. The same dictionary is posted again after the rename.
            Dictionary<string, string> list = new Dictionary<string, string> { { "__EVENTTARGET", "Dictionary1$UpdatePanel2" }, { "__EVENTARGUMENT", "tbxScoreName$9" } };
            // Post returns the response body, which must offer 力度.
            Assert.Contains("Select('力度')", c.Post(list));
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repBlock$ctl00$lbnEdit" } });
            // Row ctl00 is saved with the new name 速度, score 80 and a date.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repBlock$ctl00$lbnUpdate" }, { "repBlock$ctl00$tbxScoreName", "速度" }, { "repBlock$ctl00$tbxScore", "80" }, { "repBlock$ctl00$tbxDateAndTime", "2026-03-02" } });
            // 改名与“增加”一样清除词典缓存：评分项目的词典（类别 9）随即有新名
            Assert.Contains("Select('速度')", c.Post(list));
        }

        [Fact]
        public void Phone_class_student_list_shows_the_sex_as_a_word()
        {
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, LessonMinute, StartDate, TeacherID, TeacherName) values (20990001, '手机学员班', 0, '钢琴', 1, '总校', 20, 10, 45, '2026-03-01', 1, '系统管理员')");
            site.Sql("insert into Student (StudentID, StudentName, Sex, Phone, SchoolID, SchoolName) values (20990001, '性别生', 0, '13800990001', 1, '总校')");
            // A student with Sex 0 is enrolled in the class.
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, ScStateID, SchoolID, SchoolName) values (20990001, '性别生', 20990001, '手机学员班', '2026-03-01', 1, 10, 1, 1, '总校')");
            // 性别存为 0：老师的手机学员列表写“女”，不写数字
            Assert.Contains("女 13800990001", Admin().Get("Mobile/Teacher/ClassStudents.aspx?ClassID=20990001"));
        }

        [Fact]
        public void Phone_class_student_list_of_another_teachers_class_shows_no_students()
        {
            // 老师（只有老师工作台的查看班级）在手机上打开别的老师（系统管理员）的班级名单：与手机班级页一样不列
            site.Member("js20990002", 2, 0, 45);
            // The class's teacher is TeacherID 1, not the teacher account created above.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, LessonMinute, StartDate, TeacherID, TeacherName) values (20990002, '别人的手机班', 0, '钢琴', 1, '总校', 20, 10, 45, '2026-03-01', 1, '系统管理员')");
            site.Sql("insert into Student (StudentID, StudentName, Sex, Phone, SchoolID, SchoolName) values (20990002, '别班手机生', 1, '13800990002', 1, '总校')");
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, ScStateID, SchoolID, SchoolName) values (20990002, '别班手机生', 20990002, '别人的手机班', '2026-03-01', 1, 10, 1, 1, '总校')");
            SiteClient c = new SiteClient(site);
            // The new teacher account logs in with password pw1.
            c.Login("js20990002", "pw1");
            // Get returns the page body, which must not list the other teacher's student.
            Assert.DoesNotContain("别班手机生", c.Get("Mobile/Teacher/ClassStudents.aspx?ClassID=20990002"));
        }

        [Fact]
        public void Affairs_adds_a_classroom_and_a_lesson_time_to_a_class()
        {
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, LessonMinute, StartDate, TeacherID, TeacherName) values (2204, '手机排课班', 2204, '手机排课课', 1, '总校', 20, 10, 45, '2026-03-01', 1, '系统管理员')");
            SiteClient c = Admin();
            c.Get("Mobile/Class/Classroom.aspx");
            // The classroom is added through the page, and its ID is read back by name below.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "1" }, { "tbxClassroomName", "手机教室" }, { "tbxSeating", "12" }, { "btnAdd", "添 加" } });
            string classroomID = site.Sql("select ClassroomID from Classroom where ClassroomName = '手机教室'").ToString();
            Assert.Contains("手机教室", c.Body);

            c.Get("Mobile/Class/LessonTime.aspx?ClassID=2204");
            // The add-lesson link on the class's lesson page is followed, relative to
            // Mobile/Class/.
            c.Get("Mobile/Class/" + Link(c.Body, "PostLessonTime.aspx"));
            // 2 课时 × 45 分钟：下课时间由课时数算出
            c.Post(new Dictionary<string, string> { { "tbxSubject", "手机加课" }, { "tbxStartDate", "2026-12-20" }, { "tbxStartTime", "10:00" }, { "tbxEndTime", "" }, { "tbxLessons", "2" }, { "rblLessonType", "1" }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", classroomID }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            // 10:00 + 2 lessons × 45 minutes = 90 minutes, so the lesson ends at 11:30 on the same
            // day.
            Assert.Equal(new DateTime(2026, 12, 20, 11, 30, 0), Convert.ToDateTime(site.Sql("select EndDate from LessonTime where ClassID = 2204 and Subject = '手机加课'")));
            // The classroom chosen in the form is stored on the lesson.
            Assert.Equal(classroomID, site.Sql("select ClassroomID from LessonTime where ClassID = 2204").ToString());
        }

        [Fact]
        public void Affairs_edits_a_lesson_plan_row_on_the_phone_and_the_lessons_keep_its_assistant()
        {
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, LessonMinute, StartDate, TeacherID, TeacherName) values (21810001, '手机助教班', 21810001, '手机助教课', 1, '总校', 20, 10, 45, '2026-03-01', 1, '系统管理员')");
            SiteClient c = Admin();
            // 时间段分组与时间段在桌面页设置，教室在手机页
            c.Get("Class/PeriodTimeGroup.aspx");
            // The period group is added on the desk page, and its ID is read back by name.
            c.Post(new Dictionary<string, string> { { "tbxPeriodTimeGroupName", "助教时段" }, { "btnAdd", "添 加" } });
            string group = site.Sql("select PeriodTimeGroupID from PeriodTimeGroup where PeriodTimeGroupName = '助教时段'").ToString();
            c.Get("Class/PeriodTime.aspx");
            // The period 14:00~15:30 is added inside that group.
            c.Post(new Dictionary<string, string> { { "ddlGroupType", group }, { "tbxPeriodTimeName", "14:00~15:30" }, { "btnAdd", "添 加" } });
            c.Get("Mobile/Class/Classroom.aspx");
            // The classroom for the lesson plan is added on the phone page.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "1" }, { "tbxClassroomName", "助教教室" }, { "tbxSeating", "12" }, { "btnAdd", "添 加" } });
            c.Get("Mobile/Class/LessonTime.aspx?ClassID=21810001");
            // Choosing the group is an auto-postback that refills the period list before a
            // parameter is added.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlGroupType" }, { "ddlGroupType", group } });
            // max(PeriodTimeID) is the period just added. Assistant 1 is chosen together with
            // teacher 1 and the new classroom.
            c.Post(new Dictionary<string, string> { { "ddlWeek", "1" }, { "ddlTimes", site.Sql("select max(PeriodTimeID) from PeriodTime").ToString() }, { "ddlTeacher", "1" }, { "ddlAssistant", "1" }, { "ddlClassroom", site.Sql("select ClassroomID from Classroom where ClassroomName = '助教教室'").ToString() }, { "tbxSubject", "助教课" }, { "btnAddTime", "添加参数" } });
            // 编辑排课参数的课时后保存：助教仍是所选的那位
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repSmallBlock$ctl00$lbnEdit" } });
            // The first parameter row is opened and saved with 2 lessons. No assistant field is
            // posted with the update.
            c.Post(new Dictionary<string, string> { { "repSmallBlock$ctl00$tbxLessons", "2" }, { "__EVENTTARGET", "repSmallBlock$ctl00$lbnUpdate" } });
            // Lessons are arranged automatically from the start date, with no end date.
            c.Post(new Dictionary<string, string> { { "ddlLessons", "2" }, { "tbxStartDate", "2026-12-20" }, { "tbxEndDate", "" }, { "btnAutoAddLessonTime", "自动排课" } });
            // Exactly one lesson of the class carries AssistantID 1.
            Assert.Equal(1L, site.Sql("select count(*) from LessonTime where ClassID = 21810001 and AssistantID = 1"));
        }

        [Fact]
        public void Phone_lesson_plan_page_lists_the_period_times_when_opened()
        {
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, LessonMinute, StartDate, TeacherID, TeacherName) values (22250003, '手机时段班', 0, '钢琴', 1, '总校', 2, 10, 45, '2034-03-01', 1, '系统管理员')");
            SiteClient c = Admin();
            c.Get("Mobile/Class/Classroom.aspx");
            // A classroom is added for the parameter below.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "1" }, { "tbxClassroomName", "时段教室" }, { "tbxSeating", "12" }, { "btnAdd", "添 加" } });
            // 打开手机排课页时时间段即列出全部（未选时段组），不必先换分组
            c.Get("Mobile/Class/LessonTime.aspx?ClassID=22250003");
            // The seeded period 10:00~11:30 is in the list on first load.
            Assert.Contains(">10:00~11:30</option>", c.Body);
            // A parameter is added for that period, with group 0, no assistant and an empty
            // subject.
            c.Post(new Dictionary<string, string> { { "ddlWeek", "3" }, { "ddlGroupType", "0" }, { "ddlTimes", site.Sql("select PeriodTimeID from PeriodTime where PeriodTimeName = '10:00~11:30'").ToString() }, { "ddlTeacher", "1" }, { "ddlAssistant", "0" }, { "ddlClassroom", site.Sql("select ClassroomID from Classroom where ClassroomName = '时段教室'").ToString() }, { "tbxSubject", "" }, { "btnAddTime", "添加参数" } });
            // Lessons are arranged automatically from the start date.
            c.Post(new Dictionary<string, string> { { "ddlLessons", "2" }, { "tbxStartDate", "2034-03-01" }, { "tbxEndDate", "" }, { "btnAutoAddLessonTime", "自动排课" } });
            // The first lesson starts on the start date at 10:00, the start of the period.
            Assert.Equal(new DateTime(2034, 3, 1, 10, 0, 0), Convert.ToDateTime(site.Sql("select StartDate from LessonTime where ClassID = 22250003")));
        }

        [Fact]
        public void Phone_class_form_lists_the_lesson_times_typed_before_in_its_time_box()
        {
            // 上课时间框获得焦点时调用字典控件的 OpenDictionarys：页面要带上代码声明的 Dictionary1
            site.Sql("insert into Dictionary (DictionaryName, DictionaryType, Orders, LockState) values ('每周六上午', 1, 1, 1)");
            // The class form is opened empty, as for a new class.
            SiteClient c = Admin();
            c.Get("Mobile/Class/PostClass.aspx");
            Assert.Contains("function OpenDictionarys", c.Body);
            // This is an ASP.NET AJAX partial postback. ScriptManager1 names the panel and its
            // trigger, __ASYNCPOST marks the request as asynchronous, and the argument
            // tbxTimeRule$1 names the box and dictionary type 1.
            c.Post(new Dictionary<string, string> { { "ScriptManager1", "Dictionary1$UpdatePanel2|Dictionary1$UpdatePanel2" }, { "__EVENTTARGET", "Dictionary1$UpdatePanel2" }, { "__EVENTARGUMENT", "tbxTimeRule$1" }, { "__ASYNCPOST", "true" } });
            // The partial response carries the script that writes the links into divSelect.
            Assert.Contains("divSelect.innerHTML = links", c.Body);
        }

        [Fact]
        public void Teacher_edits_a_lesson_on_the_phone_with_its_period_chosen()
        {
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, LessonMinute, StartDate, TeacherID, TeacherName) values (2208, '手机改课班', 2208, '手机改课课', 1, '总校', 20, 10, 45, '2026-03-01', 1, '系统管理员')");
            site.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID) values (2208, '改课教室', 1)");
            // The lesson runs from 10:00 to 11:30, which matches the seeded period's name.
            site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, TeacherID, TeacherName, ClassroomID, LessonType, LeStateID) values (2208, '改课', '2026-12-22 10:00:00', '2026-12-22 11:30:00', 2, 1, '系统管理员', 2208, 1, 0)");
            SiteClient c = Admin();
            // The lesson edit page opens with the lesson's ID read by class.
            c.Get("Mobile/Teacher/PostLessonTime.aspx?ClassID=2208&LessonTimeID=" + site.Sql("select LessonTimeID from LessonTime where ClassID = 2208"));
            // 课次的时间即设置的时间段“10:00~11:30”：选中它，不另加一项
            Assert.Contains("<option selected=\"selected\" value=\"10:00~11:30\">", c.Body);
        }

        [Fact]
        public void Make_up_lesson_edited_on_the_phone_is_linked_to_the_lesson_chosen_in_another_class()
        {
            site.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID) values (21530004, '补课教室', 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, LessonMinute, StartDate, TeacherID, TeacherName, ClassroomID) values (21530004, '补课甲班', 21530004, '补课课', 1, '总校', 20, 10, 45, '2026-03-01', 1, '系统管理员', 21530004)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, LessonMinute, StartDate, TeacherID, TeacherName, ClassroomID) values (21530005, '补课乙班', 21530004, '补课课', 1, '总校', 20, 10, 45, '2026-03-01', 1, '系统管理员', 21530004)");
            // Three lessons in one statement: two in the first class with Place 0 and one in the
            // second class.
            site.Sql("insert into LessonTime (LessonTimeID, ClassID, Subject, StartDate, EndDate, Lessons, TeacherID, TeacherName, ClassroomID, LessonType, Place, UserID) values (21530001, 21530004, '补一', '2032-03-01 10:00:00', '2032-03-01 11:30:00', 2, 1, '系统管理员', 21530004, 0, 0, 1), (21530002, 21530004, '补二', '2032-03-02 10:00:00', '2032-03-02 11:30:00', 2, 1, '系统管理员', 21530004, 0, 0, 1), (21530003, 21530005, '乙班课', '2032-03-05 10:00:00', '2032-03-05 11:30:00', 2, 1, '系统管理员', 21530004, 1, null, 1)");
            SiteClient c = Admin();
            // 教务与老师的手机排课页：补课改到他班，选乙班的课次后保存
            foreach (string page in new[] { "Mobile/Class/PostLessonTime.aspx?ClassID=21530004&LessonTimeID=21530001", "Mobile/Teacher/PostLessonTime.aspx?ClassID=21530004&LessonTimeID=21530002" })
            {
                // Each of the two pages edits a different lesson of the first class. The steps
                // are: pick the second place option (an auto-postback), pick the other class
                // (another auto-postback), then save. No lesson box is posted, and the other class
                // has only lesson 21530003.
                c.Get(page);
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ExtraLessons1$rblPlace$1" }, { "ExtraLessons1$rblPlace", "1" } });
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ExtraLessons1$ddlClass" }, { "ExtraLessons1$ddlClass", "21530005" } });
                c.Post(new Dictionary<string, string> { { "btnPost", "保 存" } });
            }
            // Both edited lessons, one per page, now have Place '1' and point to 21530003.
            Assert.Equal(2L, site.Sql("select count(*) from LessonTime where Place = '1' and ToLessonTimeID = 21530003"));
        }

        [Fact]
        public void Make_up_lesson_set_from_the_teachers_week_on_the_phone_is_linked_to_the_lesson_chosen_in_another_class()
        {
            site.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID) values (21550001, '约课教室', 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, SchoolID, SchoolName, Lessons, PlanCount, LessonMinute, StartDate, TeacherID, TeacherName, ClassroomID) values (21550001, '约课一对一', 21550001, '约课课', 1, 1, '总校', 20, 1, 45, '2026-03-01', 1, '系统管理员', 21550001), (21550002, '约课他班', 21550001, '约课课', 0, 1, '总校', 20, 10, 45, '2026-03-01', 1, '系统管理员', 21550001)");
            site.Sql("insert into LessonTime (LessonTimeID, ClassID, Subject, StartDate, EndDate, Lessons, TeacherID, TeacherName, ClassroomID, LessonType, Place, UserID) values (21550001, 21550001, '约补', '2032-04-05 10:00:00', '2032-04-05 11:30:00', 2, 1, '系统管理员', 21550001, 0, 0, 1), (21550002, 21550002, '他班课', '2032-04-09 10:00:00', '2032-04-09 11:30:00', 2, 1, '系统管理员', 21550001, 1, null, 1)");
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, UnitPrice, ScStateID, SchoolID, SchoolName, UserID, TrueName) values (21550001, '约课生', 21550001, '约课一对一', '2026-03-01', 1, 20, 100, 1, 1, '总校', 1, '系统管理员')");
            SiteClient c = Admin();
            // 老师手机周课表（约课）中一对一的补课：改到他班，选他班的课次后保存
            c.Get("Mobile/Teacher/" + Link(c.Get("Mobile/Teacher/StuTime.aspx?DateAndTime=2032-04-05"), "SetStuTime\\.aspx\\?ClassID=21550001[^\"]*"));
            // The SetStuTime page was reached through the inner call, which loads the teacher's
            // week for the lesson's date and follows the first SetStuTime link of the one-to-one
            // class with its whole query string. Here the second place option is picked.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ExtraLessons1$rblPlace$1" }, { "ExtraLessons1$rblPlace", "1" } });
            // The other class is picked, and its single lesson is the one expected.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ExtraLessons1$ddlClass" }, { "ExtraLessons1$ddlClass", "21550002" } });
            c.Post(new Dictionary<string, string> { { "btnPost", "保 存" } });
            // The make-up lesson now has Place '1' and points to the other class's lesson.
            Assert.Equal(1L, site.Sql("select count(*) from LessonTime where LessonTimeID = 21550001 and Place = '1' and ToLessonTimeID = 21550002"));
        }

        [Fact]
        public void Booked_lesson_approved_on_the_phone_with_a_brace_in_the_note_tells_the_student()
        {
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, SchoolID, SchoolName, Lessons, PlanCount, LessonMinute, StartDate, TeacherID, TeacherName, ClassroomID) values (2333001, '留言一对一', 2333001, '留言课', 1, 1, '总校', 20, 1, 45, '2026-03-01', 1, '系统管理员', 2333001)");
            site.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID) values (2333001, '留言教室', 1)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Phone) values (2333001, '留言生', 1, '总校', '13823330001')");
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, ScStateID, SchoolID, SchoolName) values (2333001, '留言生', 2333001, '留言一对一', '2026-03-01', 1, 20, 1, 1, '总校')");
            // A lesson with CreateType 2 for the one-to-one class, matching the CreateType in the
            // page URL below.
            site.Sql("insert into LessonTime (LessonTimeID, ClassID, Subject, StartDate, EndDate, Lessons, TeacherID, TeacherName, ClassroomID, LessonType, UserID, CreateType) values (2333001, 2333001, '约课', '2032-05-03 10:00:00', '2032-05-03 11:30:00', 2, 1, '系统管理员', 2333001, 1, 1, 2)");
            SiteClient c = Admin();
            // 同意学员约课，留言带花括号：保存后学员收到通知
            c.Get("Mobile/Teacher/SetStuTime.aspx?ClassID=2333001&StudentID=2333001&LessonTimeID=2333001&CreateType=2&GetUrl=%2fMobile%2fTeacher%2fStuTime.aspx");
            // The note contains braces, and btnYes confirms.
            c.Post(new Dictionary<string, string> { { "tbxContent", "请带{琴谱}" }, { "btnYes", "确 定" } });
            // Counting both the queue and the log gives 1 whether or not the message has already
            // left the queue.
            Assert.Equal(1L, site.Sql("select (select count(*) from Sending where TargetNo = '13823330001') + (select count(*) from SendLog where TargetNo = '13823330001')"));
        }

        [Fact]
        public void Lesson_table_of_the_teachers_on_the_phone_starts_the_week_on_the_day_chosen()
        {
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, LessonMinute, StartDate, TeacherID, TeacherName) values (2209, '手机课表班', 2209, '手机课表课', 1, '总校', 20, 10, 45, '2026-03-01', 1, '系统管理员')");
            site.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID) values (2209, '课表教室', 1)");
            site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, TeacherID, TeacherName, ClassroomID, LessonType, LeStateID) values (2209, '周一课', '2026-12-21 10:00:00', '2026-12-21 11:30:00', 2, 1, '系统管理员', 2209, 1, 0)");
            SiteClient c = Admin();
            // Viewing a Wednesday, the table header starts with the Monday of that week.
            c.Get("Mobile/Tools/LessonTeacherTable.aspx?DateAndTime=2026-12-23&TeacherID=1");
            Assert.Matches("老师</th><th[^>]*>周一\\(12-21\\)", c.Body);
            // 周一开始的一周里，周日是最后一天：选 12-27 看的是 12-21 起的那一周（约课表同）
            Assert.Matches("老师</th><th[^>]*>周一\\(12-21\\)", c.Get("Mobile/Tools/LessonTeacherTable.aspx?DateAndTime=2026-12-27&TeacherID=1"));
            // The booking week page, opened on the Sunday, starts from the same Monday.
            Assert.Matches("周一<span[^>]*>12-21</span>", c.Get("Mobile/Teacher/StuTime.aspx?DateAndTime=2026-12-27"));
            c.Get("Mobile/Tools/LessonTeacherTable.aspx?DateAndTime=2026-12-23&TeacherID=1");
            // The value of the Sunday option is read from the page rather than assumed. The other
            // filter fields are posted as they were, and ddlWeekStart is the event target.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "0" }, { "tbxDateAndTime", "2026-12-23" }, { "ddlTeacher", "1" }, { "ddlWeekStart", Regex.Match(c.Body, "value=\"(\\d)\">周日</option>").Groups[1].Value }, { "__EVENTTARGET", "ddlWeekStart" } });
            // With Sunday as the start of the week, the header begins on the Sunday before the
            // Wednesday viewed.
            Assert.Matches("老师</th><th[^>]*>周日\\(12-20\\)", c.Body);
        }

        [Fact]
        public void Teachers_month_on_the_phone_shows_a_first_that_falls_on_a_sunday()
        {
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, LessonMinute, StartDate, TeacherID, TeacherName) values (2210, '手机月历班', 2210, '手机月历课', 1, '总校', 20, 10, 45, '2026-10-01', 1, '系统管理员')");
            site.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID) values (2210, '月历教室', 1)");
            site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, TeacherID, TeacherName, ClassroomID, LessonType, LeStateID) values (2210, '周日课', '2026-11-01 10:00:00', '2026-11-01 11:30:00', 2, 1, '系统管理员', 2210, 1, 0)");
            SiteClient c = Admin();
            // 2026 年 11 月 1 日是周日：月历从 10 月 26 日（周一）排起，1 日那格可点开当天的课
            c.Get("Mobile/Teacher/LessonTable.aspx?DateAndTime=2026-11-15");
            // The teacher's month page links the first of the month to its day view.
            Assert.Contains("LessonDay.aspx?today=2026-11-01", c.Body);
            c.Get("Mobile/Class/LessonTable.aspx?DateAndTime=2026-11-15");
            // The class month page must show the same link.
            Assert.Contains("LessonDay.aspx?today=2026-11-01", c.Body);
        }

        [Fact]
        public void Teachers_month_on_the_phone_goes_back_to_this_month_with_the_button_so_named()
        {
            SiteClient c = Admin();
            c.Get("Mobile/Teacher/LessonTable.aspx?DateAndTime=2026-11-15");
            // 日期框旁的按钮回到本月（不读日期框），按钮上写的就是“本月”
            Assert.Contains("value=\"本月\" id=\"btnShow\"", c.Body);
            // A date in another month is posted together with the button.
            c.Post(new Dictionary<string, string> { { "tbxDateAndTime", "2026-11-15" }, { "btnShow", "本月" } });
            // The heading must name the current month in the yyyy年M月 form, showing that the button
            // ignored the date box.
            Assert.Contains(DateTime.Now.ToString("yyyy年M月"), c.Body);
        }

        [Fact]
        public void Staff_short_code_on_a_phone_page_chooses_the_staff_member()
        {
            SiteClient c = Admin();
            c.Get("Mobile/Tools/LessonTeacherTable.aspx");
            // Typing 查询 into the code box, which is the event target, with ddlTeacher at 0.
            c.Post(new Dictionary<string, string> { { "ddlSchool", "0" }, { "tbxDateAndTime", "2026-12-23" }, { "ddlTeacher", "0" }, { "SimpleCode1$tbxCode", "查询" }, { "ddlWeekStart", "2" }, { "__EVENTTARGET", "SimpleCode1$tbxCode" } });
            // A user option whose text is 查询员 comes back selected. That user is seeded by the
            // constructor.
            Assert.Matches("<option selected=\"selected\" value=\"\\d+\">查询员</option>", c.Body);
        }

        [Fact]
        public void Consultant_registers_a_potential_student_with_a_new_course_and_media()
        {
            SiteClient c = Admin();
            c.Get("Mobile/Consultant/Course.aspx");
            // A course is added on the consultant's course page.
            c.Post(new Dictionary<string, string> { { "tbxCourseName", "手机咨询课" }, { "btnAdd", "添 加" } });
            c.Get("Mobile/Consultant/Media.aspx");
            // A media entry is added the same way.
            c.Post(new Dictionary<string, string> { { "tbxMediaName", "手机广告" }, { "btnAdd", "添 加" } });
            Assert.Contains("手机广告", c.Body);
            // The IDs generated for the course and the media are read back by name for the form
            // below.
            string course = site.Sql("select CourseID from PotCourse where CourseName = '手机咨询课'").ToString();
            string media = site.Sql("select MediaID from Media where MediaName = '手机广告'").ToString();

            c.Get("Mobile/Consultant/PostPotential.aspx");
            // The potential form posts those IDs with the other fields.
            c.Post(new Dictionary<string, string> { { "tbxPotentialName", "手机咨询生" }, { "rblSex", "1" }, { "tbxPhone", "13700002205" }, { "ddlSchool", "1" }, { "ddlCourse", course }, { "ddlMedia", media }, { "ddlStatus", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            // The potential stores the course name, not only its ID.
            Assert.Equal("手机咨询课", site.Sql("select CourseName from Potential where PotentialName = '手机咨询生'"));
            // It stores the media name in the same way.
            Assert.Equal("手机广告", site.Sql("select MediaName from Potential where PotentialName = '手机咨询生'"));
        }

        [Fact]
        public void Consult_that_became_a_student_is_edited_on_the_phone()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Phone) values (21370002, '转正生', 1, '总校', '13700013702')");
            // A potential already linked to the student by StudentID, with StatusID 3.
            site.Sql("insert into Potential (PotentialName, Phone, StudentID, SchoolID, SchoolName, CourseID, CourseName, MediaID, MediaName, StatusID, StatusName, UserID, TrueName, DateAndTime, InsertTime) values ('转正生', '13700013702', 21370002, 1, '总校', 1, '英语', 1, '网络', 3, '已报名', 1, '系统管理员', '2026-12-01', '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')");
            long id = (long)site.Sql("select PotentialID from Potential where StudentID = 21370002");
            SiteClient c = Admin();
            // The edit page is opened for the potential's ID.
            c.Get("Mobile/Consultant/PostPotential.aspx?PotentialID=" + id);
            // 已报名的咨询带着学员的学号：查重不把这名学员算作重复
            c.Post(new Dictionary<string, string> { { "tbxPotentialName", "转正生" }, { "rblSex", "1" }, { "tbxPhone", "13700013702" }, { "tbxStudentID", "21370002" }, { "tbxDateAndTime", "2026-12-01 08:00:00" },
                { "ddlSchool", "1" }, { "ddlCourse", "1" }, { "ddlMedia", "1" }, { "ddlStatus", "3" }, { "ddlUser", "1" }, { "tbxRemark", "手机改" }, { "btnPost", "保 存" } });
            // The new remark is saved, showing that the duplicate check let the save through.
            Assert.Equal("手机改", site.Sql("select Remark from Potential where PotentialID = " + id));
        }

        [Fact]
        public void Consultant_deletes_a_prospect_due_for_a_call_back_on_the_phone_and_the_delete_is_logged()
        {
            site.Member("gwdel", 1, 1, 7, 10);
            // The consultant's UserID ties the potential and the log entry to this login.
            long user = (long)site.Sql("select UserID from Users where UserName = 'gwdel'");
            site.Sql("insert into Potential (PotentialName, Phone, SchoolID, SchoolName, CourseID, CourseName, MediaID, MediaName, StatusID, StatusName, UserID, TrueName, NextReplyDate, DateAndTime, InsertTime) values ('待回访删', '13718200001', 1, '总校', 1, '英语', 1, '网络', 1, '一般', " + user + ", 'gwdel', '2026-12-01', '2026-12-01', '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')");
            SiteClient c = new SiteClient(site);
            c.Login("gwdel", "pw1");
            // The due call-back list shows the potential.
            Assert.Contains("待回访删", c.Get("Mobile/Consultant/ReplyDate.aspx"));
            // The delete LinkButton's name is taken from the HTML-encoded __doPostBack call, where
            // &#39; stands for the quote, so its row number need not be known.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", Regex.Match(c.Body, "__doPostBack\\(&#39;(repBlock\\$ctl\\d+\\$lbnDelete)&#39;").Groups[1].Value } });
            // The potential is gone.
            Assert.Equal(0L, site.Sql("select count(*) from Potential where PotentialName = '待回访删'"));
            // 删除成功即转回本页：日志在转页之前写下
            Assert.Equal(1L, site.Sql("select count(*) from SysLog where SysLogType = 3 and UserID = " + user + " and SourceURL like '%/Mobile/Consultant/ReplyDate.aspx%'"));
        }

        [Fact]
        public void Consultants_phone_home_shows_the_consultant_entries()
        {
            // 只有咨询报名权限组（1）的员工：首页身份为咨询报名，显示 pg1 的客服入口
            site.Member("gwhome", 1, 1, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10);
            SiteClient c = new SiteClient(site);
            c.Login("gwhome", "pw1");
            c.Get("Mobile/frame/index.aspx");
            // The pattern requires the pg1 block to be displayed and to start with the public
            // potentials link.
            Assert.Matches("<div id=\"pg1\" class=\"block\" style=\"display:inline-block;\">\\s*<a href=\"../Consultant/PublicPotentials.aspx\"", c.Body);
        }

        [Fact]
        public void Storeroom_keepers_phone_home_opens_without_entry_blocks()
        {
            // 只有仓库管理权限组（5）的员工：手机首页没有可选的身份，仍打开首页（服务器错误时 Get 抛出）
            site.Member("ckhome", 5, 9, 102);
            SiteClient c = new SiteClient(site);
            c.Login("ckhome", "pw1");
            c.Get("Mobile/frame/index.aspx");
            // No entry block is displayed.
            Assert.DoesNotContain("display:inline-block;", c.Body);
            // There are no reminder links either.
            Assert.DoesNotContain("Remind.aspx?remindtype=", c.Body);
        }

        [Fact]
        public void Media_user_without_sms_management_is_refused_the_received_messages_on_the_phone()
        {
            // A received message that must stay hidden from this user.
            site.Sql("insert into SmsReceive (Mobile, Msg, RepTime, ClientID, ClientName, UserID, App, DateAndTime) values ('13600003312', '手机上的来信', '2026-12-14 09:00:00', 1, '家长', 1, 0, '2026-12-14 09:00:00')");
            // 媒体用户（媒体部门，只有“查看发送失败的短信” 143）：全部接收的短信要“手机短信管理”（136）
            site.Member("sjmtyh", 8, 13, 143);
            SiteClient c = new SiteClient(site);
            c.Login("sjmtyh", "pw1");
            c.Get("Mobile/SMS/sys_SmsReceive.aspx");
            // The refusal text is searched for in the decoded URL and the body together, so the
            // check passes whether the message arrives in a redirect's query string or on the
            // page.
            Assert.Contains("手机短信管理", HttpUtility.UrlDecode(c.Url) + c.Body);
            // The received message is not shown.
            Assert.DoesNotContain("手机上的来信", c.Body);
        }

        [Fact]
        public void Consultant_changes_the_order_of_the_public_resources_outside_their_mode()
        {
            SiteClient c = Admin();
            c.Get("Mobile/Consultant/PublicPotentials.aspx");
            // 站点默认不是公共资源模式（PotentialMode 3）：查询条件的列表为空，改排序只记下排序，不再以空的顾问列表查询
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlOrderMode" }, { "ddlOrderMode", "1" } });
            // The page comes back with the order changed and still shows its own mode's label.
            Assert.Contains("我的资源", c.Body);
        }

        [Fact]
        public void Search_from_the_mobile_search_list_lists_the_class_students()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime, Phone) values (220600001, '查询生', 1, '总校', 1, 1, '2026-03-01', '13600002206')");
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, ScStateID, SchoolID, SchoolName, UserID, TrueName) values (220600001, '查询生', 2206, '手机查询班', '2026-03-01', 1, 10, 1, 1, '总校', 1, '系统管理员')");
            // The saved query lists the class's students by ID, name and phone, with SetGroup 1 to
            // 7.
            site.Sql("insert into Search (SearchName, SearchType, Content, SetGroup, LockState) values ('手机班级学员', 0, 'select Student.StudentID as 学号, Student.StudentName as 姓名, Student.Phone as 手机 from Student, StuClass where Student.StudentID = StuClass.StudentID and StuClass.ClassID = 2206', '1,2,3,4,5,6,7', 1)");
            SiteClient c = Admin();
            c.Get("Mobile/frame/index.aspx");
            // The home page's link is relative to frame/, such as ../Search/searchList.aspx.
            // Substring(3) drops the ../ and Mobile/ is put in front.
            c.Get("Mobile/" + Link(c.Body, "../Search/searchList.aspx").Substring(3));
            // The first Search.aspx link on the list is followed, and the next assertion checks
            // that the page shows this query's name.
            c.Get("Mobile/Search/" + Link(c.Body, "Search.aspx"));
            Assert.Contains("手机班级学员", c.Body);
            // The column checkboxes are posted with the aliases of the query's columns.
            c.Post(new Dictionary<string, string> { { "cblColumn$0", "学号" }, { "cblColumn$1", "姓名" }, { "cblColumn$2", "手机" }, { "btnPost", "查 询" } });
            Assert.Contains("13600002206", c.Body);
            Assert.Contains("查询生", c.Body);
        }

        [Fact]
        public void Saved_query_on_the_phone_runs_for_the_staff_member_chosen()
        {
            // 不设给部门：不列进查询列表（另一测试取列表里的第一个查询）
            site.Sql("insert into Search (SearchName, SearchType, Content, SetGroup, LockState) values ('手机按员工', 0, 'select UserName as 登录名 from Users where UserID = {@UserID:员工}', '', 1)");
            // The query is opened directly by its SearchID, since it is not on the list.
            SiteClient c = Admin();
            c.Get("Mobile/Search/Search.aspx?SearchID=" + site.Sql("select SearchID from Search where SearchName = '手机按员工'"));
            // ddlUser gets cx1's UserID, and the code box is posted empty.
            c.Post(new Dictionary<string, string> { { "ddlUser", site.Sql("select UserID from Users where UserName = 'cx1'").ToString() }, { "SimpleCode1$tbxCode", "" }, { "cblColumn$0", "登录名" }, { "btnPost", "查 询" } });
            // The result cell shows the login name that the query selected for that user.
            Assert.Contains("<td>cx1</td>", c.Body);
        }

        [Fact]
        public void Finance_opens_a_cashiers_payments_by_method_from_the_day()
        {
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            // A payment of 321 made today at 09:00 by user 1.
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMethodName, PayMoney, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName, LockState) values (220700001, '明细生', 1, '充值', 1, '现金', 321, '" + today + " 09:00:00', 1, '总校', 1, '系统管理员', 1)");
            SiteClient c = Admin();
            // The day summary for today.
            c.Get("Mobile/Finance/FeeDay.aspx?today=" + today);
            // The BillDetails link is followed, relative to Mobile/Finance/.
            c.Get("Mobile/Finance/" + Link(c.Body, "BillDetails.aspx"));
            Assert.Contains("系统管理员", c.Body);
            // The cashier's total shows the 321 payment.
            Assert.Contains("321.00", c.Body);
            // Selecting the first row lists its payments.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repAll$ctl00$lbnSelect" }, { "__EVENTARGUMENT", "" } });
            // The payment's student is listed.
            Assert.Contains("明细生", c.Body);
        }

        [Fact]
        public void Finance_student_panel_on_the_phone_opens_the_wallet_under_finance_rights()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (22390001, '面板生', 1, '总校', 1, 1, '2026-03-01')");
            // A finance account that logs in with pw1.
            site.Member("cw22390001", 4, 0, 93, 94);
            SiteClient c = new SiteClient(site);
            c.Login("cw22390001", "pw1");
            // The finance bill page for the student.
            c.Get("Mobile/Finance/PostSellBill.aspx?StudentID=22390001");
            // 财务模块的面板（__ControlPanel_Module=3）给消费与钱包带上 module=2，钱包以财务权限打开
            Assert.Contains("__ControlPanel_Module=3;", c.Body);
            // The panel script adds module=2 when the module is 3.
            Assert.Contains("(__ControlPanel_Module == 3 ? '&module=2' : '')", c.Body);
            // The wallet is opened as that script would link to it.
            c.Get("Mobile/Register/StuPayment.aspx?StudentID=22390001&module=2");
            // The wallet shows the finance caption.
            Assert.Contains("学员钱包-财务", c.Body);
        }

        [Fact]
        public void Finance_bill_on_the_phone_prices_a_course_with_its_tier_price()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21800001, '阶梯价生', 1, '总校', 1, 1, '2026-03-01')");
            SiteClient c = Admin();
            c.Get("Mobile/Finance/PostSellBill.aspx?StudentID=21800001");
            // Choosing product type 1$0 is an auto-postback.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProductType" }, { "ddlProductType", "1$0" } });
            // 阶梯价的起止数量是金额列（如 BillManager.GetMorePrice 所读）：1 课时起每课时 80
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlProduct" }, { "ddlProductType", "1$0" }, { "ddlProduct", "21800001" } });
            // The pattern requires 80.00 in the value of the tbxUnitPrice input, the tier price
            // rather than the course's 100.
            Assert.Matches("value=\"80.00\"[^>]*name=\"tbxUnitPrice\"", c.Body);
        }

        [Fact]
        public void Finance_returns_a_bought_item_with_an_out_bill()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (2208, '手机退货课', 1, 100, 1, '课时', 1, 1)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (220800001, '退货生', 1, '总校', 1, 1, '2026-03-01')");
            // A sale bill, BillTypeID 1, of 300 for 3 lessons × 100.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, PostSchoolID, PostSchoolName, UserID, TrueName, BillTypeID) values (220803010001, 220800001, '退货生', '2026-03-01', 300, 300, 1, '总校', 1, '系统管理员', 1)");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitID, UnitName) values (220803010001, 2208, '手机退货课', 1, 100, 3, 1, '课时')");
            // 所退的消费已从钱包扣付（退货单按应付退回钱包）
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMethodName, PayMoney, DateAndTime, BillID) values (220800001, '退货生', 1, '交费', 1, '现金', 300, '2026-03-01', 220803010001), (220800001, '退货生', 5, '业务扣费', 2, '钱包', -300, '2026-03-01', 220803010001)");
            // The sale item's ID is kept to open the return and to compare with SellID.
            string billItemID = site.Sql("select BillItemID from BillItem where BillID = 220803010001").ToString();
            SiteClient c = Admin();
            // The return page is opened for the student and the sale item.
            c.Get("Mobile/Finance/PostOutBill.aspx?StudentID=220800001&BillItemID=" + billItemID);
            Assert.Contains("手机退货课", c.Body);
            // Only the school and user are posted, and the rest comes from the loaded item.
            c.Post(new Dictionary<string, string> { { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            // 退货单（BillTypeID 0）的明细以 SellID 指向所退的销售明细
            Assert.Equal(300m, Convert.ToDecimal(site.Sql("select Pay from Bill where StudentID = 220800001 and BillTypeID = 0")));
            // The return bill's item points back to the sale item through SellID. The inner select
            // expects a single return bill for the student.
            Assert.Equal(billItemID, site.Sql("select SellID from BillItem where BillID = (select BillID from Bill where StudentID = 220800001 and BillTypeID = 0)").ToString());
        }

        [Fact]
        public void Finance_out_bill_puts_the_returned_amount_back_in_the_wallet()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (21410002, '退回钱包课', 1, 100, 1, '课时', 1, 1)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21410003, '退回钱包生', 1, '总校', 1, 1, '2026-03-01')");
            // A sale of 2 × 100 = 200 with a −20 discount, so 180 is owed.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Discount, Payables, PostSchoolID, PostSchoolName, UserID, TrueName, BillTypeID) values (21410004, 21410003, '退回钱包生', '2026-03-01', 200, -20, 180, 1, '总校', 1, '系统管理员', 1)");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, Discount, UnitID, UnitName) values (21410004, 21410002, '退回钱包课', 1, 100, 2, -20, 1, '课时')");
            // 180 paid in cash and 180 taken from the wallet, both tied to the bill.
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMethodName, PayMoney, DateAndTime, BillID) values (21410003, '退回钱包生', 1, '交费', 1, '现金', 180, '2026-03-01', 21410004), (21410003, '退回钱包生', 5, '业务扣费', 2, '钱包', -180, '2026-03-01', 21410004)");
            SiteClient c = Admin();
            c.Get("Mobile/Finance/PostOutBill.aspx?StudentID=21410003&BillItemID=" + site.Sql("select BillItemID from BillItem where BillID = 21410004"));
            // Saving the return with only the school and user. The wallet is expected to hold 180
            // afterwards, the amount owed rather than the 200 before discount.
            c.Post(new Dictionary<string, string> { { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            // 退货单（未立即付款）按应付退回钱包，如前台退货
            Assert.Equal(180m, Convert.ToDecimal(site.Sql("select AvailableMoney from Student where StudentID = 21410003")));
        }

        [Fact]
        public void Finance_out_bill_refunding_less_than_the_item_keeps_that_refund_as_owed_when_edited()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (22470001, '少退课', 1, 100, 1, '课时', 1, 1)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (22470001, '少退生', 1, '总校', 1, 1, '2026-03-01')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, PostSchoolID, PostSchoolName, UserID, TrueName, BillTypeID) values (22470001, 22470001, '少退生', '2026-03-01', 300, 300, 1, '总校', 1, '系统管理员', 1)");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitID, UnitName) values (22470001, 22470001, '少退课', 1, 100, 3, 1, '课时')");
            // 300 paid in cash and taken from the wallet for the bill.
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMethodName, PayMoney, DateAndTime, BillID) values (22470001, '少退生', 1, '交费', 1, '现金', 300, '2026-03-01', 22470001), (22470001, '少退生', 5, '业务扣费', 2, '钱包', -300, '2026-03-01', 22470001)");
            SiteClient c = Admin();
            // 300 的项目只退 250；再从消费单的“编辑”打开退货单，原样更新
            c.Get("Mobile/Finance/PostOutBill.aspx?StudentID=22470001&BillItemID=" + site.Sql("select BillItemID from BillItem where BillID = 22470001"));
            // tbxPayed 250.00 refunds less than the 300 item.
            c.Post(new Dictionary<string, string> { { "tbxPayed", "250.00" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            string bill = site.Sql("select BillID from Bill where StudentID = 22470001 and BillTypeID = 0").ToString();
            // Reopening the saved return by its BillID and posting 更新 with no changed fields.
            c.Get("Mobile/Finance/PostOutBill.aspx?StudentID=22470001&BillID=" + bill);
            // After this update, Payables and Payed are expected to both be 250, checked together
            // in one joined value.
            c.Post(new Dictionary<string, string> { { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "更新" } });
            // 退货单的应付为实退，与已退回钱包的相同（前台退货单亦然），不留下 50 的欠费
            Assert.Equal("250|250", site.Sql("select Payables || '|' || Payed from Bill where BillID = " + bill));
        }

        [Fact]
        public void Finance_edits_an_out_bill_keeping_its_discount_off_what_is_owed()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (2209, '折扣退货课', 1, 100, 1, '课时', 1, 1)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (220900001, '改退货生', 1, '总校', 1, 1, '2026-03-01')");
            // A sale of 10 × 100 = 1000 with a −100 discount, so 900 is owed.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Discount, Payables, PostSchoolID, PostSchoolName, UserID, TrueName, BillTypeID) values (220903010001, 220900001, '改退货生', '2026-03-01', 1000, -100, 900, 1, '总校', 1, '系统管理员', 1)");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, Discount, UnitID, UnitName) values (220903010001, 2209, '折扣退货课', 1, 100, 10, -100, 1, '课时')");
            // 所退的消费已从钱包扣付（退货单按应付退回钱包）
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMethodName, PayMoney, DateAndTime, BillID) values (220900001, '改退货生', 1, '交费', 1, '现金', 900, '2026-03-01', 220903010001), (220900001, '改退货生', 5, '业务扣费', 2, '钱包', -900, '2026-03-01', 220903010001)");
            // The return page is opened for the discounted item.
            SiteClient c = Admin();
            c.Get("Mobile/Finance/PostOutBill.aspx?StudentID=220900001&BillItemID=" + site.Sql("select BillItemID from BillItem where BillID = 220903010001"));
            c.Post(new Dictionary<string, string> { { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            string bill = site.Sql("select BillID from Bill where StudentID = 220900001 and BillTypeID = 0").ToString();
            c.Get("Mobile/Finance/PostOutBill.aspx?StudentID=220900001&BillID=" + bill);
            // The edit posts the discount −100.00 and the paid 900.00 explicitly, with the bill's
            // ID and a new time.
            c.Post(new Dictionary<string, string> { { "tbxBillID", bill }, { "tbxDateAndTime", "2026-03-02 10:00:00" }, { "tbxFavourable", "-100.00" }, { "tbxPayed", "900.00" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "更新" } });
            // 应付 = 1000 + 优惠（-100）
            Assert.Equal(900m, Convert.ToDecimal(site.Sql("select Payables from Bill where BillID = " + bill)));
        }

        [Fact]
        public void Affairs_opens_a_students_record_on_the_phone_with_the_saved_phones()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime, DateAndTime, Phone, FatherPhone) values (221100001, '档案生', 1, '总校', 1, 1, '2026-03-01', '2026-03-01', '13600002211', '13600002212')");
            SiteClient c = Admin();
            // The record page is opened for the student.
            c.Get("Mobile/Affairs/PostStudent.aspx?StudentID=221100001");
            // 保存时手机、父亲手机写入 Phone、FatherPhone，打开时须从同名列读回
            Assert.Contains("value=\"13600002211\" name=\"tbxMobileTel\"", c.Body);
            // The FatherPhone column is read into the tbxFatherMobileTel box.
            Assert.Contains("value=\"13600002212\" name=\"tbxFatherMobileTel\"", c.Body);
        }

        [Fact]
        public void Qr_code_handler_draws_the_given_text()
        {
            byte[] png;
            // A plain WebClient fetches the handler's bytes directly, using the port the fixture
            // reports.
            using (WebClient w = new WebClient())
            {
                // The text is URL-encoded for its Chinese characters and the dash.
                png = w.DownloadData("http://127.0.0.1:" + site.Port + "/Mobile/qrcode.ashx?width=200&height=200&content=" + HttpUtility.UrlEncode("手机二维码-2209"));
            }
            // Bitmap reads the PNG from memory. ZXing's BarcodeReader.Decode returns null when it
            // finds no code, so a blank or unreadable image fails with an exception on .Text.
            using (Bitmap b = new Bitmap(new MemoryStream(png)))
            {
                Assert.Equal("手机二维码-2209", new ZXing.BarcodeReader().Decode(b).Text);
            }
        }
    }

    /// <summary>
    /// 手机版发短信给查询出的班级学员：短信开关与网关帐号在站点的 Web.config 中，故同 SmsServiceTests 改好 Web.config 再启动自己的站点，
    /// 测试后复原。短信时钟经 stubs/SmsService 发不出，三次失败后记入发送失败的列表。
    /// </summary>
    [Collection("swq")]
    public class MobileSmsTests
    {
        /// <summary>
        /// 打开短信（网关帐号 a/p）后启动自己的站点，测试后复原 Web.config
        /// </summary>
        private static void WithSms(Action<SiteFixture> run)
        {
            // Three exact-text replacements on Web.config switch SMS on, add a send mode and set
            // the gateway account and password. A Replace whose text is not found leaves the file
            // as it was, so the site would start with the old setting.
            ServiceTests.WithConfig(old => old.Replace("<add key=\"SMSState\" value=\"false\" />", "<add key=\"SMSState\" value=\"1\" /><add key=\"smsSendMode\" value=\"1\" />")
                .Replace("<add key=\"smsAccount\" value=\"\" />", "<add key=\"smsAccount\" value=\"a\" />").Replace("<add key=\"smsPassword\" value=\"\" />", "<add key=\"smsPassword\" value=\"p\" />"), run);
        }

        [Fact]
        public void Reply_to_a_received_message_is_queued_to_the_full_number_not_the_masked_one()
        {
            // The callback receives the site started with the edited Web.config.
            WithSms(site =>
            {
                // A received message from the number the reply must go to.
                site.Sql("insert into SmsReceive (Mobile, Msg, RepTime, ClientID, ClientName, UserID, App, DateAndTime) values ('13600002211', '明天请假', '2026-12-14 09:00:00', 1, '回复生', 1, 0, '2026-12-14 09:00:00')");
                SiteClient c = new SiteClient(site);
                c.Login("admin", "admin");
                c.Get("Mobile/SMS/sys_SmsReceive.aspx");
                // The reply link on the received list uses single quotes around the href.
                c.Get("Mobile/SMS/" + Regex.Match(c.Body, "href='(SendToReply.aspx\\?SMSID=\\d+)'").Groups[1].Value);
                // The reply page shows the number masked, 13*****2211.
                Assert.Contains("13*****2211", c.Body);
                // The reply is sent with btnGoto.
                c.Post(new Dictionary<string, string> { { "tbxContent", "收到，已登记。" }, { "ddlUserLevel", "1" }, { "btnGoto", "发 送" } });

                // 短信时钟可能已把它从待发移到发送记录
                Assert.Equal(1L, site.Sql("select (select count(*) from Sending where TargetNo = '13600002211') + (select count(*) from SendLog where TargetNo = '13600002211')"));
            });
        }

        [Fact]
        public void Reply_page_of_a_message_no_longer_received_sends_nothing()
        {
            WithSms(site =>
            {
                SiteClient c = new SiteClient(site);
                c.Login("admin", "admin");
                // 没有这条接收的短信：页面没有收信人，发送时不出服务器错误（Post 抛出），也不排入待发
                c.Get("Mobile/SMS/SendToReply.aspx?SMSID=22110099");
                // Sending from the reply page with no recipient.
                c.Post(new Dictionary<string, string> { { "tbxContent", "无人可回。" }, { "ddlUserLevel", "1" }, { "btnGoto", "发 送" } });
                // Neither the queue nor the log holds the content.
                Assert.Equal(0L, site.Sql("select (select count(*) from Sending where Content = '无人可回。') + (select count(*) from SendLog where Content = '无人可回。')"));
            });
        }

        [Fact]
        public void Sms_to_searched_prospects_without_a_phone_queues_nothing()
        {
            WithSms(site =>
            {
                // A prospect whose Phone is an empty string.
                site.Sql("insert into Potential (PotentialID, PotentialName, Phone, DateAndTime, UserID, SchoolID) values (21500011, '无号咨询', '', '2026-12-01', 1, 1)");
                site.Sql("insert into Search (SearchName, SearchType, Content, SetGroup, LockState) values ('无号咨询', 0, 'select PotentialID as 编号, PotentialName as 姓名, Phone as 手机 from Potential where PotentialID = 21500011', '1,2,3,4,5,6,7', 1)");
                SiteClient c = new SiteClient(site);
                c.Login("admin", "admin");
                c.Get("Mobile/Search/Search.aspx?SearchID=" + site.Sql("select SearchID from Search where SearchName = '无号咨询'"));
                // The query runs with the ID, name and phone columns.
                c.Post(new Dictionary<string, string> { { "cblColumn$0", "编号" }, { "cblColumn$1", "姓名" }, { "cblColumn$2", "手机" }, { "btnPost", "查 询" } });
                // An ImageButton click is posted as its name with .x and .y coordinates.
                c.Post(new Dictionary<string, string> { { "ibnHighSMS.x", "1" }, { "ibnHighSMS.y", "1" } });
                // 不带变量的内容按号码成组排队：没有号码时与带变量的内容一样不排队
                c.Post(new Dictionary<string, string> { { "ddlClientMobileTelField", "手机" }, { "tbxContent", "周末试听。" }, { "ddlUserLevel", "1" }, { "btnPost", "发 送" } });
                // The result message is carried in the URL and is unescaped before the check.
                Assert.Contains("成功提交0条短信进入待发队列。", Uri.UnescapeDataString(c.Url));
                // Every row of both tables is counted, not only the rows for this prospect.
                Assert.Equal(0L, site.Sql("select (select count(*) from Sending) + (select count(*) from SendLog)"));
            });
        }

        [Fact]
        public void Sms_to_searched_class_students_fails_into_the_failed_list()
        {
            WithSms(site =>
            {
                site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime, Phone) values (221000001, '短信查询生', 1, '总校', 1, 1, '2026-03-01', '13600002210')");
                // The enrolment time has a 09:30 time part, which the template variable takes.
                site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, DateAndTime, QType, Lessons, ScStateID, SchoolID, SchoolName, UserID, TrueName) values (221000001, '短信查询生', 2210, '短信班', '2026-03-01 09:30:00', 1, 10, 1, 1, '总校', 1, '系统管理员')");
                site.Sql("insert into Search (SearchName, SearchType, Content, SetGroup, LockState) values ('短信班学员', 0, 'select Student.StudentID as 学号, Student.StudentName as 姓名, Student.Phone as 手机, StuClass.DateAndTime as 报班时间 from Student, StuClass where Student.StudentID = StuClass.StudentID and StuClass.ClassID = 2210', '1,2,3,4,5,6,7', 1)");
                SiteClient c = new SiteClient(site);
                c.Login("admin", "admin");
                c.Get("Mobile/frame/index.aspx");
                c.Get("Mobile/Search/searchList.aspx");
                // The first Search.aspx?SearchID link on the list is followed.
                c.Get("Mobile/Search/" + Regex.Match(c.Body, "href='(Search.aspx\\?SearchID=\\d+)'").Groups[1].Value);
                c.Post(new Dictionary<string, string> { { "cblColumn$0", "学号" }, { "cblColumn$1", "姓名" }, { "cblColumn$2", "手机" }, { "cblColumn$3", "报班时间" }, { "btnPost", "查 询" } });
                c.Post(new Dictionary<string, string> { { "ibnHighSMS.x", "1" }, { "ibnHighSMS.y", "1" } });
                // The button leads to the page for sending to students.
                Assert.Contains("/Mobile/SMS/SendHighToStudent.aspx", c.Url);
                Assert.Contains("短信查询生", c.Body);
                // {姓名} and {报班时间} are filled per row from the query's columns of the same names.
                c.Post(new Dictionary<string, string> { { "tbxContent", "{姓名}同学，{报班时间}报班，明天上课。" }, { "ddlUserLevel", "1" }, { "btnPost", "发 送" } });
                // 日期时间列的变量带着时间（0 点的只写日期）
                Assert.Equal("短信查询生同学，2026-03-01 09:30:00报班，明天上课。", site.Sql("select Content from Sending where TargetNo = '13600002210'"));

                // 短信时钟每 5 秒发一批：替身网关不收，失败三次后转入失败列表
                DateTime end = DateTime.Now.AddSeconds(120);
                // The loop polls every 2 seconds for up to 120 seconds, until a SendLog row for
                // the number has Result 0. On timeout it simply ends and the assertions below
                // decide.
                while ((long)site.Sql("select count(*) from SendLog where TargetNo = '13600002210' and Result = 0") == 0 && DateTime.Now < end)
                {
                    System.Threading.Thread.Sleep(2000);
                }
                // The failed list shows the message text.
                Assert.Contains("短信查询生同学，2026-03-01 09:30:00报班，明天上课。", c.Get("Mobile/SMS/sys_Failure.aspx"));
                // The queue no longer holds the message for the number.
                Assert.Equal(0L, site.Sql("select count(*) from Sending where TargetNo = '13600002210'"));
            });
        }
    }
    /// <summary>
    /// 手机刷卡时一对一班的自动排课考勤。开关 AutoPPAttend 在站点的 Web.config 中（见 SmsServiceTests），故改好再启动自己的站点，测试后复原。
    /// </summary>
    [Collection("swq")]
    public class OneToOneSignInTests
    {
        [Fact]
        public void Card_swiped_on_the_phone_for_two_one_to_one_classes_signs_in_the_class_chosen()
        {
            // The AutoPPAttend key is inserted right after the opening <appSettings> tag, as its
            // first setting.
            ServiceTests.WithConfig(old => old.Replace("<appSettings>", "<appSettings><add key=\"AutoPPAttend\" value=\"1\" />"), site =>
            {
                site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, SignInID) values (21590031, '一对一生', 1, '总校', '21590031')");
                // k = 1 and 2 build the IDs by concatenation: classes 21590031 and 21590032,
                // enrolments 21590041 and 21590042. Both are one-to-one classes with AutoLT −1 for
                // the same student and card number.
                foreach (int k in new[] { 1, 2 })
                {
                    site.Sql("insert into Class (ClassID, ClassName, CourseID, ClassroomID, Lessons, ClassType, AutoLT, StartDate, LessonMinute, TeacherID, SchoolID, SchoolName) values (2159003" + k + ", '一对一" + k + "', 0, 0, 10, 1, -1, '2026-01-01', 60, 1, 1, '总校')");
                    site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, QType, Lessons, DateAndTime, SchoolID, SchoolName) values (2159004" + k + ", 21590031, '一对一生', 2159003" + k + ", '一对一" + k + "', 1, 1, 10, '2026-01-01', 1, '总校')");
                }
                SiteClient c = new SiteClient(site);
                c.Login("admin", "admin");
                c.Get("Mobile/Teacher/IDSignIn.aspx");
                // The student's card number is swiped with btnPost as the event target.
                c.Post(new Dictionary<string, string> { { "tbxSignInID", "21590031" }, { "__EVENTTARGET", "btnPost" } });
                Assert.Contains("发现多门课程，请选择！", c.Body);
                // 选第二个班签到：考勤记在该班的选班上
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "gvStu2$ctl03$lbnSelect" } });
                // 21590042 is the enrolment in the second class, 21590032.
                Assert.Equal(1L, site.Sql("select count(*) from Attend where StuClassID = 21590042"));
            });
        }
    }
    /// <summary>
    /// 签到方式 B（Web.config 的 StuSignMode 为 1，基础参数所写）：改好再启动自己的站点，测试后复原（见 SmsServiceTests）。
    /// </summary>
    [Collection("swq")]
    public class SignInModeBTests
    {
        [Fact]
        public void Card_swiped_after_an_unsigned_lesson_signs_it_in_and_out()
        {
            // The StuSignMode key is inserted right after the opening <appSettings> tag.
            ServiceTests.WithConfig(old => old.Replace("<appSettings>", "<appSettings><add key=\"StuSignMode\" value=\"1\" />"), site =>
            {
                // 今天的两节课：前一节已签到，后一节 10 分钟前下课、未签；零点后两小时内两节课排不进今天，不测
                if (DateTime.Now.TimeOfDay < TimeSpan.FromMinutes(125)) return;
                // The earlier lesson starts 120 minutes before now, so the guard above needs at
                // least 125 minutes past midnight to keep it on today, with 5 minutes to spare. At
                // 02:04, for example, the test returns and passes without checking anything. at(m)
                // formats the current time plus m minutes.
                Func<int, string> at = m => DateTime.Now.AddMinutes(m).ToString("yyyy-MM-dd HH:mm:ss");
                site.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID) values (21590091, '补签教室', 1)");
                site.Sql("insert into Class (ClassID, ClassName, CourseID, ClassroomID, Lessons, SchoolID, SchoolName) values (21590091, '补签班', 0, 21590091, 10, 1, '总校')");
                site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, SignInID) values (21590091, '补签生', 1, '总校', '21590091')");
                site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, QType, Lessons, CourseProgress, DateAndTime, SchoolID, SchoolName) values (21590091, 21590091, '补签生', 21590091, '补签班', 1, 1, 10, 1, '2026-01-01', 1, '总校')");
                // Lesson 1 runs from 120 to 90 minutes ago.
                site.Sql("insert into LessonTime (LessonTimeID, ClassID, StartDate, EndDate, Lessons, TeacherID, LessonType, ClassroomID) values (21590091, 21590091, '" + at(-120) + "', '" + at(-90) + "', 1, 1, 1, 21590091)");
                // Lesson 2 runs from 60 to 10 minutes ago.
                site.Sql("insert into LessonTime (LessonTimeID, ClassID, StartDate, EndDate, Lessons, TeacherID, LessonType, ClassroomID) values (21590092, 21590091, '" + at(-60) + "', '" + at(-10) + "', 1, 1, 1, 21590091)");
                // Only lesson 1 has an attendance row.
                site.Sql("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons, MakeUp) values (21590091, 21590091, 1, 1, 0)");
                SiteClient c = new SiteClient(site);
                c.Login("admin", "admin");
                c.Get("Mobile/Teacher/IDSignIn.aspx");
                // The swipe happens after lesson 2 has ended.
                c.Post(new Dictionary<string, string> { { "tbxSignInID", "21590091" }, { "__EVENTTARGET", "btnPost" } });
                Assert.Contains("签退成功！", c.Body);
                // Lesson 2 now has an attendance row with SignOut set.
                Assert.Equal(1L, site.Sql("select count(*) from Attend where LessonTimeID = 21590092 and SignOut is not null"));
            });
        }

        [Fact]
        public void Card_swiped_after_an_unsigned_lesson_that_cannot_be_paid_does_not_say_signed_out()
        {
            ServiceTests.WithConfig(old => old.Replace("<appSettings>", "<appSettings><add key=\"StuSignMode\" value=\"1\" />"), site =>
            {
                // 如上两节课，但学员没有课时包，钱包余额 0 付不起 100 元一节：不签，不报签退成功，报无法扣费
                if (DateTime.Now.TimeOfDay < TimeSpan.FromMinutes(125)) return;
                // at(m) is the same current-time-plus-minutes helper as in the test above.
                Func<int, string> at = m => DateTime.Now.AddMinutes(m).ToString("yyyy-MM-dd HH:mm:ss");
                site.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID) values (21590093, '欠费教室', 1)");
                site.Sql("insert into Class (ClassID, ClassName, CourseID, ClassroomID, Lessons, SchoolID, SchoolName) values (21590093, '欠费班', 0, 21590093, 10, 1, '总校')");
                site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, SignInID) values (21590093, '欠费生', 1, '总校', '21590093')");
                // UnitPrice 100 per lesson, and no lesson package is seeded for this student.
                site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, QType, Lessons, CourseProgress, UnitPrice, DateAndTime, SchoolID, SchoolName) values (21590093, 21590093, '欠费生', 21590093, '欠费班', 1, 1, 10, 1, 100, '2026-01-01', 1, '总校')");
                // Lesson 1 runs from 120 to 90 minutes ago and lesson 2 from 60 to 10 minutes ago,
                // as in the test above.
                site.Sql("insert into LessonTime (LessonTimeID, ClassID, StartDate, EndDate, Lessons, TeacherID, LessonType, ClassroomID) values (21590093, 21590093, '" + at(-120) + "', '" + at(-90) + "', 1, 1, 1, 21590093)");
                site.Sql("insert into LessonTime (LessonTimeID, ClassID, StartDate, EndDate, Lessons, TeacherID, LessonType, ClassroomID) values (21590094, 21590093, '" + at(-60) + "', '" + at(-10) + "', 1, 1, 1, 21590093)");
                // Only lesson 1 has an attendance row.
                site.Sql("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons, MakeUp) values (21590093, 21590093, 1, 1, 0)");
                SiteClient c = new SiteClient(site);
                c.Login("admin", "admin");
                c.Get("Mobile/Teacher/IDSignIn.aspx");
                c.Post(new Dictionary<string, string> { { "tbxSignInID", "21590093" }, { "__EVENTTARGET", "btnPost" } });
                // The page must not report a sign-out.
                Assert.DoesNotContain("签退成功！", c.Body);
                // It reports that the fee cannot be charged.
                Assert.Contains("签到失败，无法扣费。", c.Body);
                // Lesson 2 has no attendance row at all.
                Assert.Equal(0L, site.Sql("select count(*) from Attend where LessonTimeID = 21590094"));
            });
        }
    }
}
