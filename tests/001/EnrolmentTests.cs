/*
 * Drives the enrolment, roll call, change and renewal pages of the running site over HTTP, then
 * checks the outcome directly in its SQLite database through the shared SiteFixture. Each test
 * seeds rows with raw SQL or through pages and acts as the admin or as a student through a
 * SiteClient session. It posts page forms field by field, including the __EVENTTARGET postbacks
 * that re-render a page before the real submit. It then asserts on response HTML or on columns
 * joined with || into one string. The constructor seeds two courses, a classroom and two classes
 * once, and most tests reuse piano class 20260201 and art class 20260202. Three helpers create a
 * funded student, log a student in on the mobile side, and post a cash bill at the desk.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 001 的报班、点名与异动：课时包学员的点名、学员自助购课（课时与期两种单位）、
    /// 从钱包扣款的一对一开班、学员自助下单后前台收款入班、这种选班的退班，经 HTTP 访问启动的站点。
    /// </summary>
    public class EnrolmentTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// The fixture instance, and so the database, is shared by every test in the class. Rows
        /// one test writes stay visible to the next, which is why asserts filter by the student,
        /// enrolment or bill that the test itself created.
        /// </summary>
        private readonly SiteFixture site;

        /// <summary>
        /// xUnit builds a new instance of the test class for every test, so this constructor runs
        /// before each one. The Course count check lets only the first run do the seeding.
        /// </summary>
        public EnrolmentTests(SiteFixture site)
        {
            this.site = site;
            // 课程由系统的课程页新增：钢琴按课时（100/课时）、美术按学期（1200/学期）；各测试共用，只建一次
            if ((long)site.Sql("select count(*) from Course") == 0)
            {
                // The courses go through the admin course page rather than straight SQL, so the
                // stored unit, name and price are whatever that page writes; the first test checks
                // the result.
                SiteClient c = new SiteClient(site);
                c.Login("admin", "admin");
                // Each array holds the name, the unit dropdown value and the unit price. Piano
                // posts unit 2 and art posts unit 1, yet the test below expects piano stored as
                // UnitID 1 (lessons) and art as 2 (terms). The dropdown value therefore is not the
                // stored UnitID.
                foreach (string[] course in new[] { new[] { "钢琴", "2", "100" }, new[] { "美术", "1", "1200" } })
                {
                    c.Get("Mobile/Admin/Course.aspx");
                    // Piano is added first and gets CourseID 1, and art gets 2. The hand-written
                    // Class rows below and the desk bill's product 1 rely on that order.
                    c.Post(new Dictionary<string, string> { { "ddlCourseType", "1" }, { "tbxCourseName", course[0] }, { "ddlUnit", course[1] }, { "tbxUnitPrice", course[2] }, { "tbxLessonMinute", "45" }, { "btnAdd", "新 增" } });
                }
                // Classroom 1 is the room the one-to-one class test selects with ddlClassroom.
                site.Sql("insert into Classroom (ClassroomName, SchoolID, Seating, Orders, LockState) values ('101', 1, 10, 1, 1)");
                // 钢琴班、美术班各 12 课时、10 个座位（试用版最多 5 个班，各测试共用）
                site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, PlanCount, Lessons, StartDate, SchoolID, SchoolName) values (20260201, '钢琴班', 1, '钢琴', 10, 12, '2026-03-01', 1, '总校')");
                // Both classes have fixed IDs so tests can address them directly. The 12 lessons
                // are what a desk bill for the piano class charges, giving 12 + 10 = 22 in the
                // phone renewal test.
                site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, PlanCount, Lessons, StartDate, SchoolID, SchoolName) values (20260202, '美术班', 2, '美术', 10, 12, '2026-03-01', 1, '总校')");
            }
        }

        #region 辅助
        /// <summary>
        /// 一个学员，钱包里先充了 money；返回学号
        /// </summary>
        private long NewStudent(string name, decimal money)
        {
            // The name and amount are pasted straight into the SQL text, so a name must not
            // contain a single quote. Password pw1 is what StudentLogin posts.
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName, Password, AvailableMoney) values ('" + name + "', 1, '总校', 'pw1', " + money + ")");
            // The new student's number is read back as the largest StudentID, which is the row
            // just inserted.
            long id = (long)site.Sql("select max(StudentID) from Student");
            // A matching payment row of the same amount is written only when money is positive, so
            // a funded wallet has a payment behind it. A student created with 0 gets no payment
            // row at all.
            if (money > 0) site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMoney, DateAndTime, UserID, TrueName, InsertTime) values (" + id + ", '" + name + "', 1, '交费', 1, " + money + ", '2026-03-01', 1, '系统管理员', '2026-03-01')");
            return id;
        }

        /// <summary>
        /// 学员在手机学员端登录
        /// </summary>
        private SiteClient StudentLogin(long studentID)
        {
            // Each call makes its own SiteClient, so a student session never mixes with the admin
            // session a test keeps in another variable.
            SiteClient c = new SiteClient(site);
            c.UserAgent = "Mozilla/5.0";
            c.Get("Mobile/Login.aspx");
            // hfdLoginType 2 selects the student login, with the student number as user name and
            // pw1 as password. The validation code field takes the value c.Code() returns.
            c.Post(new Dictionary<string, string> { { "hfdLoginType", "2" }, { "tbxUserName", studentID.ToString() }, { "tbxPassword", "pw1" }, { "ValidateCode1$tbxValidateNum", c.Code() }, { "btnPost", "登 录" } });
            return c;
        }

        /// <summary>
        /// Convert.ToDecimal accepts whatever numeric type the query yields, so stored money
        /// columns compare with decimal literals such as 800m.
        /// </summary>
        private decimal Money(string sql)
        {
            return Convert.ToDecimal(site.Sql(sql));
        }

        /// <summary>
        /// 前台开单（Register/PostSellBill）现金收款：classID 为 null 时买钢琴 10 课时、不选班（生成课时包），否则报这个班（开单选班）；返回消费明细编号
        /// </summary>
        private string DeskBill(SiteClient c, long sid, string classID)
        {
            // The page is opened with the student preselected, plus the class when one is given,
            // which makes the desk bill an enrolment into that class.
            c.Get("Register/PostSellBill.aspx?StudentID=" + sid + (classID == null ? "" : "&ClassID=" + classID));
            // These are the fields common to every post on this page: school 1, the two discount
            // dropdowns, pay method 1 and user 1. The bill number is scraped from the value the
            // page put into tbxBillID, and __EVENTTARGET starts empty so the final post is a plain
            // submit.
            var f = new Dictionary<string, string> { { "ddlPostSchool", "1" }, { "ddlDiscount", "10" }, { "ddlDiscountDecimal", "0" }, { "ddlPayMethod", "1" }, { "ddlUser", "1" },
                { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxBillID", Regex.Match(c.Body, "value=\"(\\d+)\" name=\"tbxBillID\"").Groups[1].Value }, { "__EVENTTARGET", "" } };
            // With no class, three posts build one bill line. The first post re-renders the
            // product list for product type 1$0. The second selects product 1 (piano) so its price
            // fills in. The third adds 10 lessons at 100.00, for a line total of 10 × 100 = 1000.
            if (classID == null)
            {
                f["ddlProductType"] = "1$0";
                f["tbxAmount"] = "1";
                // new Dictionary(f) copies the fields and overrides __EVENTTARGET only for this
                // post, so f itself keeps the empty target for the later posts.
                c.Post(new Dictionary<string, string>(f) { ["__EVENTTARGET"] = "ddlProductType" });
                f["ddlProduct"] = "1";
                c.Post(new Dictionary<string, string>(f) { ["__EVENTTARGET"] = "ddlProduct" });
                f["tbxAmount"] = "10";
                f["tbxUnitPrice"] = "100.00";
                // btnAddItem is added to a copy only, so the later pay post does not also press
                // the add button.
                c.Post(new Dictionary<string, string>(f) { { "btnAddItem", "增 加" } });
            }
            // The amount paid is copied from the page's own tbxThenPaid value, so the cash paid
            // equals the total the page computed: 1000 for the package, or the class's price when
            // a class was given.
            f["tbxThenPaid"] = Regex.Match(c.Body, "value=\"([^\"]*)\"[^>]*name=\"tbxThenPaid\"").Groups[1].Value;
            // Paying in cash with the full amount settles the bill in this one post; the package
            // and renewal tests rely on the wallet being left unchanged.
            c.Post(new Dictionary<string, string>(f) { { "btnPost", "确定支付" } });
            // Returns the newest BillItemID, taken as the line this bill just wrote. The package
            // tests use it to find the package and to open the class mode pages for it.
            return site.Sql("select max(BillItemID) from BillItem").ToString();
        }
        #endregion

        [Fact]
        public void Course_page_stores_lessons_as_unit_1_and_terms_as_unit_2()
        {
            // The SQLite || operator joins the unit ID to its name, so "1课时" means UnitID 1 with
            // the lesson unit name.
            Assert.Equal("1课时", site.Sql("select UnitID || UnitName from Course where CourseName = '钢琴'"));
            Assert.Equal("2学期", site.Sql("select UnitID || UnitName from Course where CourseName = '美术'"));
        }

        [Fact]
        public void Student_buys_a_lesson_course_and_a_term_course_from_the_wallet()
        {
            // 3000 covers both purchases: 10 lessons × 100 = 1000 plus one term at 1200 leaves
            // 3000 − 1000 − 1200 = 800, which the last assert checks.
            long sid = NewStudent("自助生", 3000);
            SiteClient c = StudentLogin(sid);

            // 按课时：列出可买的课时数与价格，买 10 课时
            c.Get("Mobile/Student/BuyClass.aspx?ClassID=20260201");
            // The option value is the lesson count, and the text is count × unit price; &#215; is
            // the HTML-encoded multiplication sign.
            Assert.Contains("<option value=\"10\">10&#215;￥100.00</option>", c.Body);
            c.Post(new Dictionary<string, string> { { "ddlAmount", "10" }, { "btnBuy", "购 买" } });
            // 按期：数量为 1，价格为一期
            c.Get("Mobile/Student/BuyClass.aspx?ClassID=20260202");
            // A term class offers no lesson counts, only one term's price, formatted with a
            // thousands separator.
            Assert.Contains("￥1,200.00", c.Body);
            c.Post(new Dictionary<string, string> { { "ddlAmount", "1" }, { "btnBuy", "购 买" } });

            // Lessons, UnitPrice and QType of each enrolment are joined: the lesson class stores
            // 10 at 100 with QType 1. The term class stores 1 (one term) at 1200 with QType 2.
            Assert.Equal("10|100|1", site.Sql("select Lessons || '|' || UnitPrice || '|' || QType from StuClass where StudentID = " + sid + " and ClassID = 20260201"));
            Assert.Equal("1|1200|2", site.Sql("select Lessons || '|' || UnitPrice || '|' || QType from StuClass where StudentID = " + sid + " and ClassID = 20260202"));
            // 每门课一张已付清的账单，课程明细记下生成的课时包（ServiceID 在开单时为空）
            Assert.Equal(2L, site.Sql("select count(*) from Bill where StudentID = " + sid + " and PaymentState = 1"));
            // The join proves each bill line was bound to a lesson package of this student:
            // BillItem.ServiceID holds the StuCourseID, and ServiceState is 1.
            Assert.Equal(2L, site.Sql("select count(*) from BillItem join StuCourse on StuCourse.StuCourseID = BillItem.ServiceID where BillItem.ServiceState = 1 and StuCourse.StudentID = " + sid));
            Assert.Equal(800m, Money("select AvailableMoney from Student where StudentID = " + sid));
        }

        [Fact]
        public void Student_renews_a_term_class_by_one_term_from_the_wallet()
        {
            // 2400 covers exactly two terms, so the wallet ends at 2400 − 1200 − 1200 = 0 and the
            // enrolment at 1 + 1 = 2 terms.
            long sid = NewStudent("续期生", 2400);
            SiteClient c = StudentLogin(sid);
            c.Get("Mobile/Student/BuyClass.aspx?ClassID=20260202");
            c.Post(new Dictionary<string, string> { { "ddlAmount", "1" }, { "btnBuy", "购 买" } });
            // The enrolment is looked up by student alone, since this new student has only the one
            // just bought.
            long stuClassID = (long)site.Sql("select StuClassID from StuClass where StudentID = " + sid);

            // 按期续费：数量为 1，价格为一期
            c.Get("Mobile/Student/BuyStuClass.aspx?StuClassID=" + stuClassID);
            Assert.Contains("￥1,200.00", c.Body);
            c.Post(new Dictionary<string, string> { { "ddlAmount", "1" }, { "btnBuy", "购 买" } });
            Assert.Equal(2m, Money("select Lessons from StuClass where StuClassID = " + stuClassID));
            Assert.Equal(0m, Money("select AvailableMoney from Student where StudentID = " + sid));
        }

        [Fact]
        public void Roll_call_on_a_bought_package_writes_the_attendance_and_uses_up_its_lessons()
        {
            // The wallet is empty, so the attendance charge has to come from the package.
            long sid = NewStudent("点名生", 0);
            // A 10-lesson package at 100 a lesson (TotalFee 1000). The enrolment below points to
            // it through StuCourseID, and the update after it points the package back at the
            // enrolment, so each row references the other.
            site.Sql("insert into StuCourse (StudentID, Title, CourseID, CourseName, TotalFee, Lessons, UnitPrice, UnitID, UseScope, LockState) values (" + sid + ", '钢琴10课时', 1, '钢琴', 1000, 10, 100, 1, 0, 1)");
            long stuCourseID = (long)site.Sql("select max(StuCourseID) from StuCourse");
            site.Sql("insert into StuClass (StuCourseID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (" + stuCourseID + ", " + sid + ", '点名生', 20260201, '钢琴班', 1, 100, 10, 1, '2026-03-01', 1, '总校')");
            long stuClassID = (long)site.Sql("select max(StuClassID) from StuClass");
            site.Sql("update StuCourse set StuClassID = " + stuClassID + " where StuCourseID = " + stuCourseID);
            // One lesson time on the piano class worth 2 lessons, taught by user 1. The roll call
            // page is opened for it by ID.
            site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, ClassroomID) values (20260201, '第一课', '2026-03-02 08:00:00', '2026-03-02 09:30:00', 2, 1, 1, '系统管理员', 0)");
            long lessonTimeID = (long)site.Sql("select max(LessonTimeID) from LessonTime");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Class/Attend.aspx?ClassID=20260201&LessonTimeID=" + lessonTimeID);
            // lbxStudents carries the StuClassID of the student being marked, ddlAtStateID 1 is
            // the attendance state, and tbxLessons 2 is the number of lessons deducted.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "" }, { "lbxStudents", stuClassID.ToString() }, { "ddlAtStateID", "1" }, { "tbxLessons", "2" }, { "tbxRemark", "" }, { "tbxSubject", "第一课" }, { "tbxVideoUrl", "" }, { "tbxCourseRemark", "" }, { "btnExe", "点 名" } });

            // 考勤从课时包扣：2 课时按包的单价 100
            Assert.Equal("2|200", site.Sql("select Lessons || '|' || Price from Attend where StuClassID = " + stuClassID + " and StuCourseID = " + stuCourseID + " and LessonTimeID = " + lessonTimeID));
            // 课时包剩 8 课时，消耗 200
            Assert.Equal("8|200", site.Sql("select (Lessons - ConsumeLessons + BackLessons) || '|' || ConsumeFee from StuCourse where StuCourseID = " + stuCourseID));
        }

        [Fact]
        public void Student_buys_the_last_seat_of_a_class_from_the_wallet()
        {
            // 只剩一个座位的班：学员打开购课页时为自己占下这个座位，买下时不算作别人占的
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, PlanCount, Lessons, StartDate, SchoolID, SchoolName) values (21510001, '末座班', 1, '钢琴', 1, 12, '2026-03-01', 1, '总校')");
            // 先来的学员打开购课页后久未付款，他的占座过期
            long late = NewStudent("迟到生", 3000);
            // Opening the buy page is what takes the hold: it writes a GrabClass row for this
            // student on the one-seat class.
            SiteClient l = StudentLogin(late);
            l.Get("Mobile/Student/BuyClass.aspx?ClassID=21510001");
            // Back-dating the hold's DateAndTime makes it count as expired, so the class's only
            // seat is free for the next student.
            site.Sql("update GrabClass set DateAndTime = '2000-01-01 00:00:00' where StudentID = " + late);
            long sid = NewStudent("末座生", 3000);
            SiteClient c = StudentLogin(sid);
            // The second student's page view takes the seat for itself, and the later purchase
            // must not count that hold as someone else's.
            c.Get("Mobile/Student/BuyClass.aspx?ClassID=21510001");
            // The order matters: the second student buys first, and only then does the late
            // student press buy on the page opened earlier.
            c.Post(new Dictionary<string, string> { { "ddlAmount", "10" }, { "btnBuy", "购 买" } });
            l.Post(new Dictionary<string, string> { { "ddlAmount", "10" }, { "btnBuy", "购 买" } });

            Assert.Equal("10|1", site.Sql("select Lessons || '|' || ScStateID from StuClass where StudentID = " + sid + " and ClassID = 21510001"));
            // StuCount 1 with ProspectStuCount 0 shows the buyer is counted in the class and the
            // hold was released, not counted twice.
            Assert.Equal("1|0", site.Sql("select StuCount || '|' || ProspectStuCount from Class where ClassID = 21510001"));
            // 迟到的学员被告知班已招满：不留账单，钱包不扣
            Assert.Contains("班级已招满。", l.Body);
            // The refused purchase leaves no bill behind and the late student's 3000 stays
            // untouched.
            Assert.Equal(0L, site.Sql("select count(*) from Bill where StudentID = " + late));
            Assert.Equal(3000m, Money("select AvailableMoney from Student where StudentID = " + late));
        }

        [Fact]
        public void One_to_one_class_paid_from_the_wallet_charges_the_course_price_per_lesson()
        {
            long sid = NewStudent("钱包生", 0);
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/PostOneClass.aspx?StudentID=" + sid);
            // The class number is generated by the page and scraped from the tbxClassID input,
            // then used in the asserts.
            string classID = Regex.Match(c.Body, "value=\"(\\d+)\" name=\"tbxClassID\"").Groups[1].Value;
            Dictionary<string, string> f = new Dictionary<string, string>
            {
                { "ddlStuType", "0" }, { "ddlStuCourse", "0" }, { "ddlCourseType", "1" }, { "tbxClassID", classID },
                { "ddlAutoAbsent", "-1" }, { "ddlAbsentDepleteLesson", "-1" }, { "ddlLeaveDepleteLesson", "-1" },
                { "ddlAutoAttendLD", "-1" }, { "ddlContinueReg", "1" }, { "ddlSourceClass", "0" }, { "__EVENTTARGET", "ddlCourseType" }
            };
            // The first post is a postback on ddlCourseType that re-renders the page with the
            // course list for type 1. Only after that can ddlCourse be chosen.
            c.Post(f);
            // Clearing the event target turns the second post into a real submit through btnSubmit
            // with the filled fields.
            f["__EVENTTARGET"] = "";
            f["ddlCourse"] = "1";
            f["tbxClassName"] = "钢琴一对一";
            f["tbxLessons"] = "10";
            f["tbxLessonMinute"] = "45";
            f["tbxStartDate"] = DateTime.Today.ToString("yyyy-MM-dd");
            f["ddlTeacher"] = "1";
            f["ddlSchool"] = "1";
            f["ddlClassroom"] = "1";
            f["ddlPostSchool"] = "1";
            f["ddlUser"] = "1";
            f["tbxDateAndTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            f["btnSubmit"] = "创建班级";
            c.Post(f);

            // 不用课时包：选班的单价为课程的课时单价，考勤时从钱包扣
            Assert.Equal("0|100|10", site.Sql("select StuCourseID || '|' || UnitPrice || '|' || Lessons from StuClass where StudentID = " + sid + " and ClassID = " + classID));
            // No bill is written at enrolment, because the wallet is charged lesson by lesson at
            // attendance.
            Assert.Equal(0L, site.Sql("select count(*) from Bill where StudentID = " + sid));
        }

        [Fact]
        public void Bill_the_student_ordered_and_paid_at_the_desk_puts_the_student_in_the_class()
        {
            long sid = NewStudent("欠费生", 0);
            SiteClient s = StudentLogin(sid);
            s.Get("Mobile/Student/BuyClass.aspx?ClassID=20260201");
            // 钱包不够：开出待付的账单，转去在线支付
            s.Post(new Dictionary<string, string> { { "ddlAmount", "10" }, { "btnBuy", "购 买" } });
            Assert.Contains("wxpayment.aspx?studentid=" + sid + "&price=1000", s.Body);
            long billID = (long)site.Sql("select BillID from Bill where StudentID = " + sid);
            // Until the bill is paid, the student is not placed in the class.
            Assert.Equal(0L, site.Sql("select count(*) from StuClass where StudentID = " + sid));

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // GoPayment with the BillID pays that existing order at the desk instead of opening a
            // new bill.
            c.Get("Register/GoPayment.aspx?StudentID=" + sid + "&BillID=" + billID);
            c.Post(new Dictionary<string, string> { { "ddlPayMethod", "1" }, { "tbxPayMoney", "1000" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "确 定" } });

            // PaymentState 1 with Payed 1000 marks the order fully paid. The enrolment and the
            // bound bill line asserted next come from that payment.
            Assert.Equal("1|1000", site.Sql("select PaymentState || '|' || Payed from Bill where BillID = " + billID));
            Assert.Equal("10|100", site.Sql("select Lessons || '|' || UnitPrice from StuClass where StudentID = " + sid + " and ClassID = 20260201"));
            Assert.Equal(1L, site.Sql("select count(*) from BillItem where ServiceState = 1 and BillID = " + billID));
            // 现金即充即扣，钱包不变；座位的锁定已放开
            Assert.Equal(0m, Money("select AvailableMoney from Student where StudentID = " + sid));
            // The seat hold taken when the student opened the buy page is gone once the enrolment
            // exists.
            Assert.Equal(0L, site.Sql("select count(*) from GrabClass where StudentID = " + sid));
        }

        [Fact]
        public void Bill_the_student_ordered_and_paid_through_weixin_puts_the_student_in_the_class()
        {
            long sid = NewStudent("微信付生", 0);
            SiteClient s = StudentLogin(sid);
            s.Get("Mobile/Student/BuyClass.aspx?ClassID=20260201");
            s.Post(new Dictionary<string, string> { { "ddlAmount", "10" }, { "btnBuy", "购 买" } });
            long billID = (long)site.Sql("select BillID from Bill where StudentID = " + sid);
            // A pending payment log (PayState 0) for the bill. Its PaymentLogID is the
            // out_trade_no the notification below refers to.
            site.Sql("insert into PaymentLog (PaymentLogID, StudentID, StudentName, Money, PayType, BillID, PayState, DateAndTime) values ('22640001', " + sid + ", '微信付生', 1000, 1, " + billID + ", 0, '2026-12-14')");

            // 微信支付的成功通知（商户密钥 wx_apikey 为空时的签名）：无人操作，如自助开单记在系统管理员名下
            string fields = "out_trade_no=22640001&result_code=SUCCESS&return_code=SUCCESS&total_fee=100000&transaction_id=WX22640001";
            // The signature is the upper-case hex MD5 of the fields in order with the key suffix
            // appended. The regex then rewrites each name=value pair, sign included, into an
            // element of the posted XML.
            string xml = "<xml>" + Regex.Replace(fields + "&sign=" + BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(fields + "&key="))).Replace("-", ""), @"(\w+)=(\w+)&?", "<$1>$2</$1>") + "</xml>";
            // A WebException is swallowed so that an error status from the notify page does not
            // end the test. The database asserts below decide the outcome.
            try { new System.Net.WebClient().UploadString("http://127.0.0.1:" + site.Port + "/weixin/notify.aspx", xml); } catch (System.Net.WebException) { }

            // Bill paid in full and the payment log moved to PayState 1, read together in one row
            // through a subquery.
            Assert.Equal("1|1000|1", site.Sql("select PaymentState || '|' || Payed || '|' || (select PayState from PaymentLog where PaymentLogID = '22640001') from Bill where BillID = " + billID));
            // UserID 1 on the enrolment shows a payment with no operator behind it is recorded
            // under the system administrator.
            Assert.Equal("10|1", site.Sql("select Lessons || '|' || UserID from StuClass where StudentID = " + sid + " and ClassID = 20260201"));
        }

        [Fact]
        public void Queued_removal_of_an_unpaid_bill_keeps_it_once_paid_at_the_desk()
        {
            long sid = NewStudent("待删生", 0);
            SiteClient s = StudentLogin(sid);
            s.Get("Mobile/Student/BuyClass.aspx?ClassID=20260201");
            s.Post(new Dictionary<string, string> { { "ddlAmount", "10" }, { "btnBuy", "购 买" } });
            long billID = (long)site.Sql("select BillID from Bill where StudentID = " + sid);
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/GoPayment.aspx?StudentID=" + sid + "&BillID=" + billID);
            c.Post(new Dictionary<string, string> { { "ddlPayMethod", "1" }, { "tbxPayMoney", "1000" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "确 定" } });

            // 半小时后的删除提前到期；学员再下一单（又入队）让异步时钟（5 秒一次）去处理队列
            site.Sql("update AsynUpdate set DateAndTime = '2020-01-01 00:00:00' where DataType = 5");
            s.Get("Mobile/Student/BuyClass.aspx?ClassID=20260202");
            // A second order puts another entry into the queue, which makes the asynchronous clock
            // pick the queue up.
            s.Post(new Dictionary<string, string> { { "ddlAmount", "1" }, { "btnBuy", "购 买" } });
            // The queue entry's KeyID is the bill number modulo 10^10. The loop polls up to 30
            // times, one second apart, until the entry is gone, which covers several 5-second
            // ticks.
            for (int i = 0; i < 30 && (long)site.Sql("select count(*) from AsynUpdate where KeyID = " + billID % 10000000000) > 0; i++) System.Threading.Thread.Sleep(1000);
            Assert.Equal(0L, site.Sql("select count(*) from AsynUpdate where KeyID = " + billID % 10000000000));
            // After the removal ran, the bill paid at the desk must still exist with PaymentState
            // 1 and Payed 1000.
            Assert.Equal("1|1000", site.Sql("select PaymentState || '|' || Payed from Bill where BillID = " + billID));
        }

        [Fact]
        public void Suspension_is_recorded_then_edited_from_the_change_list()
        {
            long sid = NewStudent("休学生", 0);
            // An enrolment with StuCourseID 0 and no bill line, so the suspension involves no
            // package or refund.
            site.Sql("insert into StuClass (StuCourseID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (0, " + sid + ", '休学生', 20260201, '钢琴班', 1, 100, 10, 1, '2026-03-01', 1, '总校')");
            long stuClassID = (long)site.Sql("select max(StuClassID) from StuClass");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Affairs/PostChange.aspx?StuClassID=" + stuClassID);
            // The postback on ddlChangeType selects type 4 (suspension) so the page renders that
            // type's fields before the save.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlChangeType" }, { "ddlChangeType", "4" } });
            c.Post(new Dictionary<string, string>
            {
                { "ddlChangeType", "4" }, { "QuantifiedCol1$colLessons", "10" }, { "tbxGetDateTime", "2026-12-31" },
                { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "休学" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" }
            });
            // The one change row just saved for this enrolment, whose ID the edit link takes.
            long changeID = (long)site.Sql("select ChangeID from Change where StuClassID = " + stuClassID);

            // 列表的“修改”打开时选中记下的类型，改复课日期后保存
            c.Get("Affairs/PostChange.aspx?ChangeID=" + changeID + "&StuClassID=" + stuClassID);
            // The saved type must come back as the checked radio button.
            Assert.Contains("type=\"radio\" name=\"ddlChangeType\" value=\"4\" checked=\"checked\"", c.Body);
            c.Post(new Dictionary<string, string>
            {
                { "ddlChangeType", "4" }, { "QuantifiedCol1$colLessons", "10" }, { "tbxGetDateTime", "2027-01-15" }, { "ddlNewStuClass", "0" },
                { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "休学改" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" }
            });
            // GetDateTime is cut to its date part with substr, so the assert does not depend on
            // the time part the page stores.
            Assert.Equal("4|2027-01-15|休学改", site.Sql("select ChangeType || '|' || substr(GetDateTime, 1, 10) || '|' || Remark from Change where ChangeID = " + changeID));
        }

        [Fact]
        public void Suspension_edited_to_keep_lessons_counts_the_student_in_the_class_again()
        {
            // 全部课时休学后班级人数为 0；修改为只退 4 课时，选班回到正常态，班级人数随之回到 1
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, ClassType, SchoolID, SchoolName, StartDate, Lessons, StuCount) values (21360003, '复课班', 1, '钢琴', 0, 1, '总校', '2026-03-01', 10, 1)");
            // The enrolment reuses the class's number as its StuClassID, and the class starts with
            // StuCount 1 for it.
            site.Sql("insert into StuClass (StuClassID, StuCourseID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (21360003, 0, " + NewStudent("复课生", 0) + ", '复课生', 21360003, '复课班', 1, 100, 10, 1, '2026-03-01', 1, '总校')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // ChangeType=4 comes in the address, so the first post saves straight away without the
            // type postback other tests make.
            c.Get("Affairs/PostChange.aspx?ChangeType=4&StuClassID=21360003");
            var f = new Dictionary<string, string> { { "ddlChangeType", "4" }, { "QuantifiedCol1$colLessons", "10" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "休学" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" } };
            c.Post(f);
            // Suspending all 10 lessons takes the student out of the count, so StuCount drops to
            // 0.
            Assert.Equal(0L, Convert.ToInt64(site.Sql("select StuCount from Class where ClassID = 21360003")));
            c.Get("Affairs/PostChange.aspx?ChangeID=" + site.Sql("select ChangeID from Change where StuClassID = 21360003") + "&StuClassID=21360003");
            // The edit keeps the same fields but suspends only 4 lessons, and ddlNewStuClass 0
            // picks no new class.
            f["QuantifiedCol1$colLessons"] = "4";
            f["ddlNewStuClass"] = "0";
            c.Post(f);
            // 10 − 4 = 6 lessons stay on the enrolment, which is back in state 1, and the class
            // counts the student again.
            Assert.Equal("1|6", site.Sql("select ScStateID || '|' || cast(Lessons as integer) from StuClass where StuClassID = 21360003"));
            Assert.Equal(1L, Convert.ToInt64(site.Sql("select StuCount from Class where ClassID = 21360003")));
        }

        [Fact]
        public void Suspending_a_package_class_does_not_price_its_lessons_by_a_package_of_the_same_number()
        {
            // 另一名学员的课时包恰与本选班同号（22200010）：它的消费明细记 ServiceID = 课时包号，不是本选班的课价段
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, Discount, BackAmount, UnitName, ServiceID, ServiceState) values (1, 1, '钢琴', 1, 50, 10, 0, 0, '课时', 22200010, 1)");
            site.Sql("insert into StuCourse (StuCourseID, BillItemID, StudentID, Title, CourseID, CourseName, TotalFee, Lessons, UnitPrice, UnitID, LockState) values (22200010, (select max(BillItemID) from BillItem), " + NewStudent("同号包生", 0) + ", '钢琴10课时', 1, '钢琴', 500, 10, 50, 1, 1)");
            long sid = NewStudent("同号休学生", 0);
            // This student's own package: 10 lessons at 100 with 2 already consumed for 200, tied
            // to enrolment 22200010.
            site.Sql("insert into StuCourse (StudentID, Title, CourseID, CourseName, TotalFee, Lessons, UnitPrice, UnitID, ConsumeLessons, ConsumeFee, LockState, StuClassID) values (" + sid + ", '钢琴10课时', 1, '钢琴', 1000, 10, 100, 1, 2, 200, 1, 22200010)");
            site.Sql("insert into StuClass (StuClassID, StuCourseID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, CourseProgress, QType, DateAndTime, SchoolID, SchoolName) values (22200010, (select StuCourseID from StuCourse where StudentID = " + sid + "), " + sid + ", '同号休学生', 20260201, '钢琴班', 1, 100, 10, 2, 1, '2026-03-01', 1, '总校')");
            site.Sql("insert into LessonTime (ClassID, StartDate, EndDate, Lessons) values (20260201, '2026-03-03 08:00:00', '2026-03-03 09:30:00', 2)");
            // The 2 lessons already taken, charged 2 × 100 = 200 from this student's package.
            site.Sql("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons, Price, StuCourseID) values ((select max(LessonTimeID) from LessonTime), 22200010, 1, 2, 200, (select StuCourseID from StuCourse where StudentID = " + sid + "))");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Affairs/PostChange.aspx?StuClassID=22200010");
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlChangeType" }, { "ddlChangeType", "4" } });
            c.Post(new Dictionary<string, string>
            {
                { "ddlChangeType", "4" }, { "QuantifiedCol1$colLessons", "8" }, { "tbxGetDateTime", "2026-12-31" },
                { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "休学" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" }
            });
            Assert.Equal(1L, site.Sql("select count(*) from Change where StuClassID = 22200010"));
            // 已上的 2 课时仍按本学员课时包的 100 计，不按那个课时包的 50
            Assert.Equal(200m, Money("select Price from Attend where StuClassID = 22200010"));
        }

        [Fact]
        public void Suspending_a_class_entered_with_a_lesson_package_keeps_the_fee_of_the_lesson_taken()
        {
            long sid = NewStudent("休学课费生", 0);
            // A package with 2 of 10 lessons consumed for 200. The enrolment below has no
            // LastBillItemID, so only the package backs it.
            site.Sql("insert into StuCourse (StudentID, Title, CourseID, CourseName, TotalFee, Lessons, UnitPrice, UnitID, ConsumeLessons, ConsumeFee, LockState) values (" + sid + ", '钢琴10课时', 1, '钢琴', 1000, 10, 100, 1, 2, 200, 1)");
            long stuCourseID = (long)site.Sql("select max(StuCourseID) from StuCourse");
            site.Sql("insert into StuClass (StuClassID, StuCourseID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, CourseProgress, QType, DateAndTime, SchoolID, SchoolName) values (21150020, " + stuCourseID + ", " + sid + ", '休学课费生', 20260201, '钢琴班', 1, 100, 10, 2, 1, '2026-03-01', 1, '总校')");
            site.Sql("insert into LessonTime (ClassID, StartDate, EndDate, Lessons) values (20260201, '2026-03-02 08:00:00', '2026-03-02 09:30:00', 2)");
            site.Sql("insert into Attend (LessonTimeID, StuClassID, AtStateID, Lessons, Price, StuCourseID) values ((select max(LessonTimeID) from LessonTime), 21150020, 1, 2, 200, " + stuCourseID + ")");

            // 选班的课时来自课时包（没有记在选班上的消费明细，即没有课价段）：休学不把已上课的课时费改为 0
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Affairs/PostChange.aspx?StuClassID=21150020");
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlChangeType" }, { "ddlChangeType", "4" } });
            c.Post(new Dictionary<string, string>
            {
                { "ddlChangeType", "4" }, { "QuantifiedCol1$colLessons", "8" }, { "tbxGetDateTime", "2026-12-31" },
                { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "休学" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" }
            });
            Assert.Equal(1L, site.Sql("select count(*) from Change where StuClassID = 21150020"));
            // The attendance keeps its 200 = 2 × 100 after the suspension is saved.
            Assert.Equal(200m, Money("select Price from Attend where StuClassID = 21150020"));
        }

        [Fact]
        public void Change_page_offers_only_the_change_types_the_change_record_takes()
        {
            // 异动记录只收 3 转班、4 休学、5 退班、6 弃学；页面不能给出别的选项
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Affairs/PostChange.aspx");
            // Captures the value of every ddlChangeType radio button on the page.
            MatchCollection types = Regex.Matches(c.Body, "name=\"ddlChangeType\" value=\"(\\d+)\"");
            // NotEmpty keeps the loop below from passing when the page renders no change types at
            // all.
            Assert.NotEmpty(types);
            foreach (Match m in types)
            {
                // Every offered value must be one of the four types listed above.
                Assert.Contains(m.Groups[1].Value, new[] { "3", "4", "5", "6" });
            }
        }

        [Fact]
        public void Change_saved_before_a_class_is_chosen_asks_for_the_class()
        {
            // 不带学员、选班打开的异动页：选班列表为空，保存时提示选班，不出错
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Affairs/PostChange.aspx");
            // Opened with no student or enrolment, the page has nothing in its class list, so
            // saving must answer with the choose-a-class prompt instead of an error.
            c.Post(new Dictionary<string, string> { { "ddlChangeType", "5" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "退班" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" } });
            Assert.Contains("请选择班级！", c.Body);
        }

        [Fact]
        public void Queued_removal_of_a_cancelled_order_keeps_the_desk_bill_given_its_number()
        {
            // 学员取消的手机订单号（当天最大号）又给了前台“暂不支付”的账单：到期的删除排队不删它
            long billID = long.Parse(DateTime.Now.Year + "0002276001"), sid = NewStudent("前台生", 0);
            // PayMethodID 5 with Payed 0 is the desk's pay-later bill.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, PayMethodID, PayMethodName, PostSchoolID, PostSchoolName, UserID, TrueName) values (" + billID + ", " + sid + ", '前台生', datetime('now'), 100, 100, 0, 5, '暂不支付', 1, '总校', 1, '系统管理员')");
            // The removal entry is already due, since it is back-dated.
            site.Sql("insert into AsynUpdate (DataType, KeyID, DateAndTime) values (5, 2276001, '2020-01-01 00:00:00')");
            // 清除缓存，异步时钟（5 秒一次）重读“队列中有任务”
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Admin/SystemCache.aspx");
            // The postback on lbnCear clears the system cache, and with it the clock's cached view
            // of whether the queue holds work.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "lbnCear" } });
            // Polls for up to 30 seconds until the queue entry has been processed and removed.
            for (int i = 0; i < 30 && (long)site.Sql("select count(*) from AsynUpdate where KeyID = 2276001") > 0; i++) System.Threading.Thread.Sleep(1000);
            Assert.Equal(0L, site.Sql("select count(*) from AsynUpdate where KeyID = 2276001"));
            // The entry was processed, yet the desk bill with the matching number still exists.
            Assert.Equal(1L, site.Sql("select count(*) from Bill where BillID = " + billID));
        }

        [Fact]
        public void Leaving_a_class_entered_with_a_lesson_package_keeps_the_money_in_the_package()
        {
            long sid = NewStudent("退班生", 0);
            // A 10-lesson package at 100 with UseScope 0, entered into the piano class without any
            // bill line.
            site.Sql("insert into StuCourse (StudentID, Title, CourseID, CourseName, TotalFee, Lessons, UnitPrice, UnitID, UseScope, LockState) values (" + sid + ", '钢琴10课时', 1, '钢琴', 1000, 10, 100, 1, 0, 1)");
            long stuCourseID = (long)site.Sql("select max(StuCourseID) from StuCourse");
            site.Sql("insert into StuClass (StuCourseID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (" + stuCourseID + ", " + sid + ", '退班生', 20260201, '钢琴班', 1, 100, 10, 1, '2026-03-01', 1, '总校')");
            long stuClassID = (long)site.Sql("select max(StuClassID) from StuClass");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 选班没有消费明细（LastBillItemID 为 0）：不按单据退费
            c.Get("Affairs/PostChange.aspx?StuClassID=" + stuClassID);
            // Type 5 is leaving the class, for all 10 lessons, with the expiry left empty.
            c.Post(new Dictionary<string, string>
            {
                { "ddlChangeType", "5" }, { "QuantifiedCol1$colLessons", "10" }, { "QuantifiedCol1$colExpiryDate", "" },
                { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "退班" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" }
            });

            // IntoAccount 0 means nothing is refunded to the wallet by the change itself.
            Assert.Equal("5|10|0", site.Sql("select ChangeType || '|' || Lessons || '|' || IntoAccount from Change where StuClassID = " + stuClassID));
            // The enrolment keeps no lessons and moves to state 5.
            Assert.Equal("0|5", site.Sql("select Lessons || '|' || ScStateID from StuClass where StuClassID = " + stuClassID));
            // 课时包的 10 课时仍可用（另报班或退课时包）
            Assert.Equal(10m, Money("select Lessons - ConsumeLessons + BackLessons from StuCourse where StuCourseID = " + stuCourseID));
            Assert.Equal(0m, Money("select AvailableMoney from Student where StudentID = " + sid));
        }

        [Fact]
        public void Course_bought_without_a_class_and_placed_in_one_on_the_phone_is_paid_for_once()
        {
            // 前台开单买钢琴 10 课时（不选班，生成课时包）→ 手机选班 → 点名 1 课时 → 退班；第二名学员的选班与课时包同号
            // 别的测试直接写入钢琴班的学员也占座位（试用版最多 5 个班，不另开班）
            site.Sql("update Class set PlanCount = 100 where ClassID = 20260201");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // Runs the same flow twice: first with the package and enrolment numbered differently,
            // then with both given the same number.
            foreach (bool same in new[] { false, true })
            {
                long sid = NewStudent(same ? "同号选班生" : "手机选班生", 500);
                // 下一个课时包与下一个选班的编号：第一名学员的不同，第二名的相同
                long seq = Convert.ToInt64(site.Sql("select ifnull(max(seq), 0) from sqlite_sequence where name in ('StuClass', 'StuCourse')"));
                site.Sql("delete from sqlite_sequence where name in ('StuClass', 'StuCourse')");
                // The next ID of each table is its seq + 1. With seq 40, the package gets 41 and
                // the enrolment gets 41 when same is true, or 42 when it is false.
                site.Sql("insert into sqlite_sequence (name, seq) values ('StuCourse', " + seq + "), ('StuClass', " + (same ? seq : seq + 1) + ")");
                // A cash desk bill for 10 piano lessons without a class, which creates the package
                // for this student.
                DeskBill(c, sid, null);
                long pkg = (long)site.Sql("select StuCourseID from StuCourse where StudentID = " + sid);
                // The bill line that created the package; the class mode page is opened for it.
                string item = site.Sql("select BillItemID from StuCourse where StuCourseID = " + pkg).ToString();

                c.Get("Mobile/Register/SelectClassMode.aspx?StudentID=" + sid + "&ProductID=1&BillItemID=" + item);
                // The postback on lbn01 chooses the class mode that lists classes to place the
                // package in.
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "lbn01" }, { "__EVENTARGUMENT", "" } });
                // Follows the listed link to PostStuClass for the piano class. HtmlDecode turns
                // the &amp; separators in the href back into plain ampersands.
                c.Get("Mobile/Register/" + System.Web.HttpUtility.HtmlDecode(Regex.Match(c.Body, "href=\"(PostStuClass.aspx[^\"]*ClassID=20260201[^\"]*)\"").Groups[1].Value));
                c.Post(new Dictionary<string, string> { { "ddlScState", "1" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "ddlContinueReg", "1" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" } });
                long stuClassID = (long)site.Sql("select StuClassID from StuClass where StudentID = " + sid);
                // The numbering set up above must hold: the IDs are equal only in the second pass.
                Assert.Equal(same, stuClassID == pkg);
                // 选班以课时包上课，课时包归此选班、只供本班，明细仍记课时包：别的班不再列出它
                Assert.Equal(pkg + "|0|" + stuClassID + "|1|0|" + pkg, site.Sql("select StuClass.StuCourseID || '|' || LastBillItemID || '|' || StuCourse.StuClassID || '|' || UseState || '|' || UseScope || '|' || ServiceID from StuClass, StuCourse, BillItem where StuClass.StuClassID = " + stuClassID + " and StuCourse.StuCourseID = " + pkg + " and BillItem.BillItemID = " + item));
                // Once bound to the enrolment, the package no longer shows remaining lessons on
                // the desk enrolment page.
                Assert.DoesNotContain("余课", c.Get("Register/PostStuClass.aspx?StudentID=" + sid + "&ProductID=1&BillItemID=" + item));

                // 点名 1 课时从课时包扣，不再从钱包扣
                site.Sql("insert into LessonTime (ClassID, Subject, StartDate, EndDate, Lessons, LessonType, TeacherID, TeacherName, ClassroomID) values (20260201, '钢琴', '" + DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss") + "', '" + DateTime.Now.AddHours(2).ToString("yyyy-MM-dd HH:mm:ss") + "', 1, 1, 1, '系统管理员', 0)");
                c.Get("Class/Attend.aspx?ClassID=20260201&LessonTimeID=" + site.Sql("select max(LessonTimeID) from LessonTime"));
                c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "" }, { "__EVENTARGUMENT", "" }, { "lbxStudents", stuClassID.ToString() }, { "ddlAtStateID", "1" }, { "tbxLessons", "1" }, { "tbxRemark", "" }, { "tbxSubject", "钢琴" }, { "tbxVideoUrl", "" }, { "tbxCourseRemark", "" }, { "btnExe", "点 名" } });
                // 10 − 1 = 9 lessons remain, and the wallet stays at 500 because the cash bill was
                // paid on the spot and the lesson came out of the package.
                Assert.Equal("9|500", site.Sql("select (Lessons - ConsumeLessons + BackLessons) || '|' || (select AvailableMoney from Student where StudentID = " + sid + ") from StuCourse where StuCourseID = " + pkg));

                // 退班不按单据退费，余下 9 课时由课时包退回钱包一次，之后再无可退
                c.Get("Affairs/PostChange.aspx?StuClassID=" + stuClassID);
                c.Post(new Dictionary<string, string> { { "ddlChangeType", "5" }, { "QuantifiedCol1$colLessons", "9" }, { "QuantifiedCol1$colExpiryDate", "" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "退班" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" } });
                // Leaving refunds nothing through the change.
                Assert.Equal(0m, Money("select IntoAccount from Change where StuClassID = " + stuClassID));
                c.Get("Register/BackLessons.aspx?StuCourseID=" + pkg);
                // Returning the 9 lessons from the package puts 9 × 100 = 900 into the wallet: 500
                // + 900 = 1400, leaving 0 lessons to return again.
                c.Post(new Dictionary<string, string> { { "tbxLessons", "9" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "退课时" } });
                Assert.Equal("0|1400", site.Sql("select (Lessons - ConsumeLessons + BackLessons) || '|' || (select AvailableMoney from Student where StudentID = " + sid + ") from StuCourse where StuCourseID = " + pkg));
            }
        }

        [Fact]
        public void Course_bought_without_a_class_and_renewing_a_class_on_the_phone_is_paid_for_once()
        {
            // 前台开单报钢琴班（12 课时，课时包归选班）→ 前台再买钢琴 10 课时（不选班，生成课时包）→ 手机选班方式「老学员会员卡续费」以它续报钢琴班
            site.Sql("update Class set PlanCount = 100 where ClassID = 20260201");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            long sid = NewStudent("手机续报生", 5000);
            // The first desk bill enrols the student in the piano class, which creates the
            // enrolment read next.
            DeskBill(c, sid, "20260201");
            long stuClassID = (long)site.Sql("select StuClassID from StuClass where StudentID = " + sid);
            // The second desk bill buys a 10-lesson package without a class; its bill line is used
            // for the renewal.
            string item = DeskBill(c, sid, null);
            c.Get("Mobile/Register/SelectClassMode.aspx?StudentID=" + sid + "&ProductID=1&BillItemID=" + item);
            // The postback on lbn00 picks the mode that renews an existing enrolment.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "lbn00" }, { "__EVENTARGUMENT", "" } });
            // The ddlClass option value is ClassID$StuClassID$n, scraped for this student's piano
            // enrolment. ddlContinueReg 2 marks the enrolment as a renewal.
            var f = new Dictionary<string, string> { { "ddlClass", Regex.Match(c.Body, "value=\"(20260201\\$" + stuClassID + "\\$\\d+)\"").Groups[1].Value }, { "ddlScState", "True" }, { "ddlContinueReg", "2" }, { "ddlUser", "1" } };
            // The postback on ddlClass loads the chosen enrolment into the form, and the next post
            // saves it.
            c.Post(new Dictionary<string, string>(f) { { "__EVENTTARGET", "ddlClass" } });
            c.Post(new Dictionary<string, string>(f) { { "EditQuantifiedCol1$colExpiryDate", "" }, { "btnSubmit", "保 存" } });
            // 课时包归此选班、只供本班，明细仍记课时包，选班课时为两个课时包的，最近消费明细不改：别的班不再列出它，退班不再按单据退这笔钱
            Assert.Equal("22|0|" + stuClassID + "|0|1", site.Sql("select cast(StuClass.Lessons as int) || '|' || LastBillItemID || '|' || StuCourse.StuClassID || '|' || UseScope || '|' || (ServiceID = StuCourse.StuCourseID) from StuClass, StuCourse, BillItem where StuClass.StuClassID = " + stuClassID + " and StuCourse.BillItemID = " + item + " and BillItem.BillItemID = " + item));
            Assert.DoesNotContain("余课", c.Get("Register/PostStuClass.aspx?StudentID=" + sid + "&ProductID=1&BillItemID=" + item));
            // The change page now proposes a refund of 0 for this enrolment.
            Assert.Matches("value=\"0\"[^>]*name=\"tbxIntoAccount\"", c.Get("Affairs/PostChange.aspx?StuClassID=" + stuClassID));
        }

        [Fact]
        public void Change_page_fills_the_refund_of_a_term_class_not_yet_attended_with_the_amount_it_recommends()
        {
            // 按期 1200 元、已过三分之一的期、一节课也没上：提示推荐退还实收 1200，退费框也填 1200（不按天数折算）
            long sid = NewStudent("期未上生", 0);
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (21640001, " + sid + ", '期未上生', '2026-03-01', 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName, ServiceID) values (21640001, 2, '美术', 1, 2, 1200, 1, 2, '期', 21640001)");
            // The enrolment started 30 days ago and expires 60 days ahead, so a third of the
            // 90-day term has passed.
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, ExpiryDate, LastBillItemID, SchoolID, SchoolName) values (21640001, " + sid + ", '期未上生', 20260202, '美术班', 1, 1200, 12, 2, '"
                + DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd HH:mm:ss") + "', '" + DateTime.Now.AddDays(60).ToString("yyyy-MM-dd") + " 23:59:59', (select max(BillItemID) from BillItem), 1, '总校')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Affairs/PostChange.aspx?StuClassID=21640001");
            Assert.Contains("系统推荐退费：￥1,200.00", c.Body);
            // The refund box holds the full 1200 paid, not two thirds of it.
            Assert.Matches("value=\"1200\"[^>]*name=\"tbxIntoAccount\"", c.Body);
        }

        [Fact]
        public void Change_page_refunds_the_lessons_chosen_when_fewer_than_those_left()
        {
            // 10 课时 ×100、已上 2 课时：退课时选 3，退费框随之改为 300（不是余下 8 课时的 800），保存得下
            long sid = NewStudent("退部分生", 0);
            // A payment of 1000 and a deduction of −1000 leave a net wallet of 0, with the money
            // shown as spent on the class.
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMoney, DateAndTime) values (" + sid + ", '退部分生', 1, '交费', 1, 1000, '2026-03-01'), (" + sid + ", '退部分生', 5, '业务扣费', 2, -1000, '2026-03-01')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName, ServiceID) values (2279001, 1, '钢琴', 1, 1, 100, 10, 1, '课时', 2279001)");
            // 10 lessons at 100 with 2 already taken (CourseProgress 2), billed through the line
            // just inserted.
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, CourseProgress, QType, DateAndTime, LastBillItemID, SchoolID, SchoolName) values (2279001, " + sid + ", '退部分生', 20260201, '钢琴班', 1, 100, 10, 2, 1, '2026-03-01', (select max(BillItemID) from BillItem), 1, '总校')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Affairs/PostChange.aspx?StuClassID=2279001");
            // The postback comes from the lessons field itself, with type 5 and 3 lessons, so the
            // page recomputes the refund box.
            var f = new Dictionary<string, string> { { "__EVENTTARGET", "QuantifiedCol1$colLessons" }, { "ddlChangeType", "5" }, { "QuantifiedCol1$colLessons", "3" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "退三课时" }, { "ddlUser", "1" } };
            c.Post(f);
            // 3 × 100 = 300, not the 8 × 100 = 800 of all lessons left.
            Assert.Matches("value=\"300\"[^>]*name=\"tbxIntoAccount\"", c.Body);
            f["__EVENTTARGET"] = "";
            f["btnSubmit"] = "保 存";
            c.Post(f);
            // The change stores 3 lessons and 300, and the enrolment keeps 10 − 3 = 7.
            Assert.Equal("3|300|7", site.Sql("select cast(Lessons as integer) || '|' || cast(IntoAccount as integer) || '|' || (select cast(Lessons as integer) from StuClass where StuClassID = 2279001) from Change where StuClassID = 2279001"));
        }

        [Fact]
        public void Change_page_lets_the_refund_of_a_term_class_be_typed_after_a_lesson_class_was_chosen()
        {
            // 学员有一个按课时的班与一个按期（QType 2）的班：先选按课时的（退费由课时算出，锁住），再选按期的，退费框可填
            long sid = NewStudent("两班异动生", 0);
            // The term bill line serves enrolment 22030004 through its ServiceID. The lesson
            // enrolment has no bill line.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName, ServiceID) values (22030003, 2, '美术', 1, 2, 1200, 1, 2, '期', 22030004)");
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (22030003, " + sid + ", '两班异动生', 20260201, '钢琴班', 1, 100, 10, 1, '2026-03-01', 1, '总校')");
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, ExpiryDate, LastBillItemID, SchoolID, SchoolName) values (22030004, " + sid + ", '两班异动生', 20260202, '美术班', 1, 1200, 12, 2, '2026-03-01', '2027-06-30 23:59:59', (select max(BillItemID) from BillItem), 1, '总校')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Affairs/PostChange.aspx?StudentID=" + sid);
            // Choosing the lesson enrolment first leaves the refund box disabled, since its refund
            // is computed from lessons.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlStuClass" }, { "ddlStuClass", "22030003" } });
            Assert.Matches("name=\"tbxIntoAccount\"[^>]*disabled", c.Body);
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlStuClass" }, { "ddlStuClass", "22030004" } });
            // After switching to the term enrolment, the same box must be editable.
            Assert.DoesNotMatch("name=\"tbxIntoAccount\"[^>]*disabled", c.Body);
        }

        [Fact]
        public void Leaving_a_term_class_after_some_lessons_refunds_the_amount_the_page_recommends()
        {
            // 买 1 期 1200 元、已上 2 课时、期过三分之一：退班按天数推荐退费，保存得下（不拿 1 期减 2 课时去乘单价作上限）
            long sid = NewStudent("期上课生", 0);
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMoney, DateAndTime) values (" + sid + ", '期上课生', 1, '交费', 1, 1200, '2026-03-01'), (" + sid + ", '期上课生', 5, '业务扣费', 2, -1200, '2026-03-01')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName, ServiceID) values (21640003, 2, '美术', 1, 2, 1200, 1, 2, '期', 21640003)");
            // One term at 1200 with 2 lessons already taken; the enrolment started 30 days ago and
            // runs 60 more days.
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, CourseProgress, QType, DateAndTime, ExpiryDate, LastBillItemID, SchoolID, SchoolName) values (21640003, " + sid + ", '期上课生', 20260202, '美术班', 1, 1200, 1, 2, 2, '"
                + DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd HH:mm:ss") + "', '" + DateTime.Now.AddDays(60).ToString("yyyy-MM-dd") + " 23:59:59', (select max(BillItemID) from BillItem), 1, '总校')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Affairs/PostChange.aspx?StuClassID=21640003");
            // Reads the refund the page proposes, and the save posts that same figure back.
            string refund = Regex.Match(c.Body, "value=\"(\\d+)\"[^>]*name=\"tbxIntoAccount\"").Groups[1].Value;
            c.Post(new Dictionary<string, string> { { "ddlChangeType", "5" }, { "tbxIntoAccount", refund }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "退班" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" } });
            // The refund is written as a payment row of type 6 for exactly the proposed amount.
            Assert.Equal(Convert.ToDecimal(refund), Money("select PayMoney from Payment where PaymentTypeID = 6 and StudentID = " + sid));
        }

        [Fact]
        public void Leaving_a_term_class_the_student_bought_and_paid_at_the_desk_takes_the_expiry_entered()
        {
            long sid = NewStudent("期退生", 0);
            SiteClient s = StudentLogin(sid);
            s.Get("Mobile/Student/BuyClass.aspx?ClassID=20260202");
            s.Post(new Dictionary<string, string> { { "ddlAmount", "1" }, { "btnBuy", "购 买" } });
            long billID = (long)site.Sql("select BillID from Bill where StudentID = " + sid);
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/GoPayment.aspx?StudentID=" + sid + "&BillID=" + billID);
            // Paying 1200 at the desk settles the student's own order and creates the term
            // enrolment read next.
            c.Post(new Dictionary<string, string> { { "ddlPayMethod", "1" }, { "tbxPayMoney", "1200" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "确 定" } });
            long stuClassID = (long)site.Sql("select StuClassID from StuClass where StudentID = " + sid);

            // 按期的选班没有到期日：异动页照样打开，到期日由操作员填写
            c.Get("Affairs/PostChange.aspx?StuClassID=" + stuClassID);
            // The expiry is typed by the operator, because this enrolment was saved without one.
            c.Post(new Dictionary<string, string>
            {
                { "ddlChangeType", "5" }, { "QuantifiedCol1$colExpiryDate", "2026-06-30" }, { "tbxIntoAccount", "0" },
                { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "退班" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" }
            });
            Assert.Equal("5|0", site.Sql("select ChangeType || '|' || IntoAccount from Change where StuClassID = " + stuClassID));
            // The typed expiry, cut to its date part, is now stored on the enrolment, which is in
            // state 5.
            Assert.Equal("2026-06-30|5", site.Sql("select substr(ExpiryDate, 1, 10) || '|' || ScStateID from StuClass where StuClassID = " + stuClassID));
        }

        [Fact]
        public void Editing_a_term_class_change_with_the_expiry_cleared_is_refused_as_an_empty_expiry()
        {
            long sid = NewStudent("清期生", 0);
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, ExpiryDate, SchoolID, SchoolName) values (22050001, " + sid + ", '清期生', 20260202, '美术班', 1, 1200, 1, 2, '2026-03-01', '2026-06-30 23:59:59', 1, '总校')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            Dictionary<string, string> f = new Dictionary<string, string>
            {
                { "ddlChangeType", "5" }, { "QuantifiedCol1$colExpiryDate", "2026-06-30" }, { "tbxIntoAccount", "0" },
                { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxRemark", "退班" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" }
            };
            c.Get("Affairs/PostChange.aspx?StuClassID=22050001");
            // The first save records the change with the expiry filled in.
            c.Post(f);
            // 修改这笔异动时清空到期日：按期的选班须有到期日，报的是这一条（不是类型转换出错）
            c.Get("Affairs/PostChange.aspx?ChangeID=" + site.Sql("select ChangeID from Change where StuClassID = 22050001"));
            f["QuantifiedCol1$colExpiryDate"] = "";
            // The page's refusal surfaces as an exception from Post, and its message must carry
            // the empty-expiry text rather than a conversion error.
            Exception ex = Assert.ThrowsAny<Exception>(() => c.Post(f));
            Assert.Contains("到期时间不能为空。", ex.Message);
        }

        [Fact]
        public void Renewal_ticked_to_follow_the_class_time_shows_ticked_when_opened_again()
        {
            long sid = NewStudent("同步生", 0);
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (" + sid + ", '同步生', 20260201, '钢琴班', 1, 100, 10, 1, '2026-03-01', 1, '总校')");
            // The bill number is 7000000 plus the student number, so each student's bill gets its
            // own number.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (" + (7000000 + sid) + ", " + sid + ", '同步生', '2026-03-01', 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName) values (" + (7000000 + sid) + ", 1, '钢琴', 1, 1, 100, 5, 1, '课时')");
            string url = "Register/EditStuClass.aspx?module=1&StudentID=" + sid + "&ProductID=1&BillItemID=" + site.Sql("select max(BillItemID) from BillItem") + "&GetUrl=%2fRegister%2fStuProduct.aspx";
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get(url);
            // Scrapes the option for this student's piano enrolment, in the form
            // ClassID$StuClassID$n.
            string option = Regex.Match(c.Body, "value=\"(20260201\\$\\d+\\$\\d+)\"").Groups[1].Value;
            c.Post(new Dictionary<string, string> { { "ddlClass", option }, { "__EVENTTARGET", "ddlClass" } });
            // The ticked checkbox is posted as on, with 5 lessons and ddlContinueReg 2 for a
            // renewal.
            c.Post(new Dictionary<string, string> { { "ddlClass", option }, { "EditQuantifiedCol1$colLessons", "5" }, { "ddlContinueReg", "2" }, { "EditQuantifiedCol1$colSyncClassTime", "on" }, { "btnSubmit", "保 存" } });
            c.Get(url);
            // Reopens the page and selects the same enrolment again, so the checkbox is drawn from
            // what was stored.
            c.Post(new Dictionary<string, string> { { "ddlClass", option }, { "__EVENTTARGET", "ddlClass" } });
            // 续报时勾选的“同步班级时间”记在选班上（SyncClassTime），再打开续报页时仍勾选
            Assert.Contains("name=\"EditQuantifiedCol1$colSyncClassTime\" checked=\"checked\"", c.Body);
        }

        [Fact]
        public void Renewal_from_the_class_mode_page_returns_to_the_page_before_it()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName) values (23020001, '回返生', 1, '总校')");
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (23020001, 23020001, '回返生', 20260201, '钢琴班', 1, 100, 10, 1, '2026-03-01', 1, '总校')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (23020001, 23020001, '回返生', '2026-03-01', 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName) values (23020001, 23020001, 1, '钢琴', 1, 1, 100, 5, 1, '课时')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 选班方式页（GetUrl）转来续报时带着它之前的页面（GetUrl2）：保存后回到 GetUrl2
            c.Get("Register/EditStuClass.aspx?module=1&StudentID=23020001&ProductID=1&BillItemID=23020001&GetUrl=%2fRegister%2fSelectClassMode.aspx&GetUrl2=%2fRegister%2fStuClass.aspx%3fStudentID%3d23020001");
            // The option value is written out, since the enrolment number is fixed at 23020001.
            c.Post(new Dictionary<string, string> { { "ddlClass", "20260201$23020001$0" }, { "__EVENTTARGET", "ddlClass" } });
            c.Post(new Dictionary<string, string> { { "ddlClass", "20260201$23020001$0" }, { "EditQuantifiedCol1$colLessons", "5" }, { "ddlContinueReg", "2" }, { "btnSubmit", "保 存" } });
            // c.Url is the address after the save's redirect, which must be the GetUrl2 page with
            // its decoded query.
            Assert.Contains("/Register/StuClass.aspx?StudentID=23020001", c.Url);
        }

        [Fact]
        public void Renewal_saved_after_going_back_to_the_placeholder_class_asks_for_the_class()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName) values (2334001, '未选班生', 1, '总校')");
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (2334001, 2334001, '未选班生', 20260201, '钢琴班', 1, 100, 10, 1, '2026-03-01', 1, '总校')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (2334001, 2334001, '未选班生', '2026-03-01', 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName) values (2334001, 2334001, 1, '钢琴', 1, 1, 100, 5, 1, '课时')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 选了班又改回“请选择”再保存：提示选择班级，不因占位项没有 $ 分段而出错，选班不变
            c.Get("Register/EditStuClass.aspx?module=1&StudentID=2334001&ProductID=1&BillItemID=2334001&GetUrl=%2fRegister%2fStuProduct.aspx");
            c.Post(new Dictionary<string, string> { { "ddlClass", "20260201$2334001$0" }, { "__EVENTTARGET", "ddlClass" } });
            // Selecting 0 returns the list to its placeholder entry, whose value has no $ parts.
            c.Post(new Dictionary<string, string> { { "ddlClass", "0" }, { "__EVENTTARGET", "ddlClass" } });
            c.Post(new Dictionary<string, string> { { "ddlClass", "0" }, { "ddlContinueReg", "2" }, { "btnSubmit", "保 存" } });
            Assert.Contains("请选择班级。", c.Body);
            // The refused save leaves the enrolment's 10 lessons unchanged.
            Assert.Equal(10m, Convert.ToDecimal(site.Sql("select Lessons from StuClass where StuClassID = 2334001")));
        }

        [Fact]
        public void Renewal_ticked_to_follow_a_group_class_time_leaves_the_class_end_date()
        {
            // 班课（ClassType 0）续报时勾选“同步班级时间”（选班的到期随班级）并填了到期：班级的结课日期不随这一名学员改
            long sid = NewStudent("随班生", 0);
            // A group class with its own end date; the enrolment below has no expiry yet.
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, PlanCount, Lessons, StartDate, EndDate, SchoolID, SchoolName) values (22560001, '随班班', 1, '钢琴', 10, 12, '2026-03-01', '2027-06-30', 1, '总校')");
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (" + sid + ", '随班生', 22560001, '随班班', 1, 100, 10, 1, '2026-03-01', 1, '总校')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (22560001, " + sid + ", '随班生', '2026-03-01', 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName) values (22560001, 1, '钢琴', 1, 1, 100, 5, 1, '课时')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/EditStuClass.aspx?module=1&StudentID=" + sid + "&ProductID=1&BillItemID=" + site.Sql("select max(BillItemID) from BillItem") + "&GetUrl=%2fRegister%2fStuProduct.aspx");
            string option = Regex.Match(c.Body, "value=\"(22560001\\$\\d+\\$\\d+)\"").Groups[1].Value;
            c.Post(new Dictionary<string, string> { { "ddlClass", option }, { "__EVENTTARGET", "ddlClass" } });
            // The renewal posts 5 lessons, its own expiry and the ticked SyncClassTime box.
            c.Post(new Dictionary<string, string> { { "ddlClass", option }, { "EditQuantifiedCol1$colLessons", "5" }, { "EditQuantifiedCol1$colExpiryDate", "2027-01-31" }, { "ddlContinueReg", "2" }, { "EditQuantifiedCol1$colSyncClassTime", "on" }, { "btnSubmit", "保 存" } });
            // The result is read before the rows are deleted, so the cleanup runs before the
            // assert and happens even when that assert fails.
            object r = site.Sql("select substr(Class.EndDate, 1, 10) || '|' || StuClass.SyncClassTime || '|' || substr(StuClass.ExpiryDate, 1, 10) from Class, StuClass where Class.ClassID = StuClass.ClassID and Class.ClassID = 22560001");
            site.Sql("delete from StuClass where ClassID = 22560001");
            site.Sql("delete from Class where ClassID = 22560001"); // 试用版限班级数，不占其它测试的名额
            // The class end date is unchanged, SyncClassTime is stored as 1, and the enrolment
            // takes the typed expiry.
            Assert.Equal("2027-06-30|1|2027-01-31", r);
        }

        [Fact]
        public void Renewal_pages_repair_the_unit_of_the_chosen_term_enrolment()
        {
            long sid = NewStudent("修复生", 0);
            // 按期的美术班选班记成了按课时（QType 1），此前的一期明细服务于它
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (21990001, " + sid + ", '修复生', 20260202, '美术班', 1, 100, 12, 1, '2026-03-01', 1, '总校')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (21990001, " + sid + ", '修复生', '2026-03-01', 1, '总校', 1, '系统管理员')");
            // This term line is bound to the enrolment (ServiceID with ServiceState 1) and is the
            // last line serving it.
            site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName, ServiceID, ServiceState) values (21990001, 21990001, 2, '美术', 1, 2, 1200, 1, 2, '期', 21990001, 1)");
            // A second, unbound term line; both renewal pages are opened to spend it.
            site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName) values (21990002, 21990001, 2, '美术', 1, 2, 1200, 1, 2, '期')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 续报页（桌面、手机）选出这个选班时按最后的明细修复它的计量方式，请操作员重试（地址中没有 StuClassID）
            foreach (string page in new[] { "Register/EditStuClass.aspx?module=1&", "Mobile/Register/EditStuClass.aspx?" })
            {
                // QType is reset before each page so that both the desktop and the mobile page
                // must do the repair.
                site.Sql("update StuClass set QType = 1 where StuClassID = 21990001");
                c.Get(page + "StudentID=" + sid + "&ProductID=2&BillItemID=21990002");
                // The repair is reported as an exception whose message asks the operator to try
                // again.
                Exception ex = Assert.ThrowsAny<Exception>(() => c.Post(new Dictionary<string, string> { { "ddlClass", "20260202$21990001$0" }, { "__EVENTTARGET", "ddlClass" } }));
                Assert.Contains("系统已自动修复", ex.Message);
                // After each page, the enrolment carries QType 2 from its last bill line.
                Assert.Equal(2, Convert.ToInt32(site.Sql("select QType from StuClass where StuClassID = 21990001")));
            }
        }

        [Fact]
        public void Repairing_an_enrolment_does_not_take_a_package_of_the_same_number_as_its_last_bill_item()
        {
            // 按期的美术班选班 22260001 记成了按课时；另一名学员后来买的钢琴课时包恰也是 22260001 号（明细 ServiceID = 课时包号）
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName) values (22260001, '修复甲', 1, '总校')");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName) values (22260002, '同号包生', 1, '总校')");
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName, PostSchoolID, UserID, InsertTime) values (22260001, 22260001, '修复甲', 20260202, '美术班', 1, 100, 12, 1, '2026-03-01', 1, '总校', 1, 1, '2026-03-01')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (22260001, 22260001, '修复甲', '2026-03-01', 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName, ServiceID, ServiceState) values (22260001, 22260001, 2, '美术', 1, 2, 1200, 1, 2, '期', 22260001, 1)");
            // A later piano line, with a higher ID, whose ServiceID also reads 22260001 but which
            // backs the package of that number.
            site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName, ServiceID, ServiceState) values (22260002, 22260001, 1, '钢琴', 1, 1, 50, 10, 1, '课时', 22260001, 1)");
            site.Sql("insert into StuCourse (StuCourseID, BillItemID, StudentID, Title, CourseID, CourseName, TotalFee, Lessons, UnitPrice, UnitID, LockState) values (22260001, 22260002, 22260002, '钢琴10课时', 1, '钢琴', 500, 10, 50, 1, 1)");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 异动页打开这个选班时按它的最后明细修复计量方式
            Exception ex = Assert.ThrowsAny<Exception>(() => c.Get("Affairs/PostChange.aspx?StuClassID=22260001"));
            Assert.Contains("系统已自动修复", ex.Message);
            Assert.Equal("22260001|2", site.Sql("select LastBillItemID || '|' || QType from StuClass where StuClassID = 22260001"));
        }

        [Fact]
        public void Deleting_an_enrolment_is_not_refused_for_a_package_of_the_same_number()
        {
            // 选班 22370001 没有消费明细；另一名学员的钢琴课时包恰也是 22370001 号（明细 ServiceID = 课时包号）
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName) values (22370001, '删选班生', 1, '总校')");
            // The enrolment has no bill line and is stamped with the current time.
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName, UserID, InsertTime) values (22370001, 22370001, '删选班生', 20260201, '钢琴班', 1, 100, 12, 1, '2026-03-01', 1, '总校', 1, '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (22370001, 22370002, '同号包生', '2026-03-01', 1, '总校', 1, '系统管理员')");
            // The other student's bill line, whose ServiceID reads 22370001 because it backs the
            // package of that number.
            site.Sql("insert into BillItem (BillItemID, BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName, ServiceID, ServiceState) values (22370001, 22370001, 1, '钢琴', 1, 1, 50, 10, 1, '课时', 22370001, 1)");
            site.Sql("insert into StuCourse (StuCourseID, BillItemID, StudentID, Title, CourseID, CourseName, TotalFee, Lessons, UnitPrice, UnitID, LockState) values (22370001, 22370001, 22370002, '钢琴10课时', 1, '钢琴', 500, 10, 50, 1, 1)");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Register/StuClass.aspx?StudentID=22370001");
            // The GridView postback Delete$0 deletes the first row listed, which is this student's
            // only enrolment.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Delete$0" } });
            Assert.Equal(0L, (long)site.Sql("select count(*) from StuClass where StuClassID = 22370001"));
        }

        [Fact]
        public void Renewal_into_a_class_the_student_is_in_adds_the_bought_lessons()
        {
            long sid = NewStudent("续费生", 0);
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, ScStateID, UnitPrice, Lessons, QType, DateAndTime, SchoolID, SchoolName) values (" + sid + ", '续费生', 20260201, '钢琴班', 1, 100, 10, 1, '2026-03-01', 1, '总校')");
            long stuClassID = (long)site.Sql("select max(StuClassID) from StuClass");
            // The bill is paid in full: 2.5 lessons × 100 = 250.
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, PostSchoolID, PostSchoolName, UserID, TrueName) values (" + (7000000 + sid) + ", " + sid + ", '续费生', '2026-03-01', 250, 250, 250, 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName) values (" + (7000000 + sid) + ", 1, '钢琴', 1, 1, 100, 2.5, 1, '课时')");
            long billItemID = (long)site.Sql("select max(BillItemID) from BillItem");

            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 选班方式页的“选择已选班级”：选出学员所在的班级（取选班的 SyncClassLessons、SyncClassTime），续报所买的 2.5 课时（课时列表列出并选中所买的数量）
            c.Get("Register/EditStuClass.aspx?module=1&StudentID=" + sid + "&ProductID=1&BillItemID=" + billItemID + "&GetUrl=%2fRegister%2fStuProduct.aspx");
            string option = Regex.Match(c.Body, "value=\"(20260201\\$" + stuClassID + "\\$\\d+)\"").Groups[1].Value;
            c.Post(new Dictionary<string, string> { { "ddlClass", option }, { "__EVENTTARGET", "ddlClass" } });
            // The renewal takes the 2.5 lessons bought, a fractional count.
            c.Post(new Dictionary<string, string> { { "ddlClass", option }, { "EditQuantifiedCol1$colLessons", "2.5" }, { "ddlContinueReg", "2" }, { "btnSubmit", "保 存" } });

            // 10 + 2.5 = 12.5 lessons, with this bill line now the enrolment's last one and
            // ContinueReg 2 as posted.
            Assert.Equal("12.5|" + billItemID + "|2", site.Sql("select Lessons || '|' || LastBillItemID || '|' || ContinueReg from StuClass where StuClassID = " + stuClassID));
            // The bill line is now bound to the enrolment through its ServiceID.
            Assert.Equal(stuClassID.ToString(), site.Sql("select ServiceID from BillItem where BillItemID = " + billItemID).ToString());
        }
    }
}
