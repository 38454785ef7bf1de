using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using VELLEREN;
using VELLEREN.Kernel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 手机版开单选班（StuClassManager.AddNewClass）、考勤课价重建（Admin_Tools/AdjustAttendPrice 的 db.Attend.CreateLessonPriceArray）
    /// 与课酬结算（Finance/EditLesson 的 db.LessonTime.CreateLessonFee/SetLessonFee），在新建的 SQLite 库上
    /// </summary>
    [Collection("001 核心库")]
    public class MobileEnrolTests
    {
        private static void Sql(string sql)
        {
            pi.db.exc1(sql);
        }

        [Fact]
        public void AddNewClassEnrolsTheStudentFromTheBillItem()
        {
            CoreDatabase.NewDatabase();
            Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, ClassType, Lessons, StartDate) values (7, '钢琴一班', 1, '钢琴', 1, '总校', 0, 20, '2026-03-01')");
            Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (20260001, '张三', 1, '总校', 1, 1, '2026-03-01')");
            Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (20260301000001, 20260001, '张三', '2026-03-01', 1, '总校', 1, '系统管理员')");
            Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, Discount, UnitID, UnitName) values (20260301000001, 1, '钢琴', 1, 100, 10, -100, 1, '课时')");
            int billItemID = db.GetMaxID("BillItem", "BillItemID");

            Assert.Equal("OK", StuClassManager.AddNewClass(20260301000001, billItemID, 20260001, 7, -1, DBNull.Value));
            DataTable sc = pi.db.getDT("select * from StuClass where StudentID = 20260001 and ClassID = 7");
            Assert.Equal(1, sc.Rows.Count);
            Assert.Equal(10m, Convert.ToDecimal(sc.Rows[0]["Lessons"]));
            Assert.True(Convert.ToInt32(sc.Rows[0]["StuCourseID"]) > 0);
            // 同一班级不能再选一次；别的账单的明细不能用
            Assert.Equal("班级已经存在。", StuClassManager.AddNewClass(20260301000001, billItemID, 20260001, 7, -1, DBNull.Value));
            Assert.NotEqual("OK", StuClassManager.AddNewClass(20260301000002, billItemID, 20260001, 8, -1, DBNull.Value));
        }

        [Fact]
        public void AttendPricesFollowTheLessonsBoughtInOrder()
        {
            CoreDatabase.NewDatabase();
            Sql("insert into StuClass (StuClassID, StudentID, ClassID) values (5, 20260001, 7)");
            Sql("insert into BillItem (BillID, ProductType, UnitPrice, Amount, Discount, ServiceID) values (1, 1, 100, 2, 0, 5)");
            Sql("insert into BillItem (BillID, ProductType, UnitPrice, Amount, Discount, ServiceID) values (2, 1, 80, 5, -100, 5)");
            Sql("insert into LessonTime (LessonTimeID, ClassID, StartDate, EndDate) values (1, 7, '2026-03-01 08:00', '2026-03-01 09:00')");
            Sql("insert into LessonTime (LessonTimeID, ClassID, StartDate, EndDate) values (2, 7, '2026-03-08 08:00', '2026-03-08 09:00')");
            Sql("insert into Attend (LessonTimeID, StuClassID, Lessons) values (2, 5, 2)");
            Sql("insert into Attend (LessonTimeID, StuClassID, Lessons) values (1, 5, 1)");
            DataTable batch = new DataTable();
            batch.Columns.Add("StuClassID", typeof(int));
            batch.Rows.Add(5);

            db.Attend.CreateLessonPriceArray(batch);
            // 第 1 次课占第 1 课时（100），第 2 次课占第 2、3 课时（100 + 60）
            Assert.Equal(100m, Convert.ToDecimal(pi.db.getValue("select Price from Attend where LessonTimeID = 1")));
            Assert.Equal(160m, Convert.ToDecimal(pi.db.getValue("select Price from Attend where LessonTimeID = 2")));
            Assert.Equal("100×2;60×5;", pi.db.getValue("select LessonPriceArray from StuClass where StuClassID = 5").ToString());
        }

        [Fact]
        public void LessonFeeFormulasWriteTheTeacherOrAssistantFee()
        {
            CoreDatabase.NewDatabase();
            Sql("insert into Class (ClassID, ClassName, LessonFee, TALessonFee) values (7, '钢琴一班', 30, 20)");
            Sql("insert into LessonTime (LessonTimeID, ClassID, StartDate, EndDate, Lessons, FactCount, LeStateID, AssistantID) values (1, 7, '2026-03-02 08:00', '2026-03-02 10:00', 2, 3, 1, 1)");
            Sql("insert into LessonTime (LessonTimeID, ClassID, StartDate, EndDate, Lessons, FactCount, LeStateID) values (2, 7, '2026-03-09 08:00', '2026-03-09 10:00', 2, 8, 1)");
            Sql("insert into LessonTime (LessonTimeID, ClassID, StartDate, EndDate, Lessons, FactCount, LeStateID) values (3, 7, '2026-04-06 08:00', '2026-04-06 10:00', 2, 8, 1)");
            DataTable dt = db.LessonTime.CreateLessonFee("7", 0, 0, "2026-03-01 00:00:00", "2026-03-31 23:59:59", -1, 1);
            Assert.Equal(2, dt.Rows.Count);

            // 梯度 2：不超过 4 人 50，超过每人加 10，最高 80；只记老师
            db.LessonTime.SetLessonFee(dt, 1, 4, 50m, 10m, 80m);
            Assert.Equal(50m, Convert.ToDecimal(pi.db.getValue("select LessonFee from LessonTime where LessonTimeID = 1")));
            Assert.Equal(80m, Convert.ToDecimal(pi.db.getValue("select LessonFee from LessonTime where LessonTimeID = 2")));
            Assert.Equal(0m, Convert.ToDecimal(pi.db.getValue("select TALessonFee from LessonTime where LessonTimeID = 2")));

            // 班级的每课时提成，只记助教（班级的助教每课时提成）；月外的课不动
            db.LessonTime.SetLessonFee(dt, 2);
            Assert.Equal(40m, Convert.ToDecimal(pi.db.getValue("select TALessonFee from LessonTime where LessonTimeID = 1")));
            Assert.Equal(50m, Convert.ToDecimal(pi.db.getValue("select LessonFee from LessonTime where LessonTimeID = 1")));
            Assert.Equal(0m, Convert.ToDecimal(pi.db.getValue("select TALessonFee from LessonTime where LessonTimeID = 3")));
        }
    }
    /// <summary>
    /// 经 HTTP 访问启动的站点：课酬结算（Finance/EditLesson）、手机版学员钱包充值（Mobile/Register/StuPayment）、手机版为已购课程选班（SelectClassMode → SelectClass → PostStuClass）、考勤课价重建与分析（Admin_Tools/AdjustAttendPrice、AttendPrice）
    /// </summary>
    public class MobileEnrolPageTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;

        public MobileEnrolPageTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void Finance_settles_teacher_pay_for_the_chosen_classes()
        {
            site.Sql("insert into Class (ClassID, ClassName, SchoolID, SchoolName, TeacherID) values (77, '课酬测试班', 1, '总校', 1)");
            site.Sql("insert into LessonTime (ClassID, StartDate, EndDate, Lessons, FactCount, LeStateID, LessonType, TeacherID) values (77, '2026-03-31 08:00:00', '2026-03-31 10:00:00', 2, 6, 1, 1, 1)");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Finance/EditLesson.aspx");
            Dictionary<string, string> f = new Dictionary<string, string>
            {
                { "ddlSchool", "0" }, { "ddlYear", "2026" }, { "ddlMonth", "3" }, { "ddlLessonType", "-1" }, { "ddlTeacher", "0" },
                { "ddlAssistant", "0" }, { "ddlTo", "1" }, { "ddlFormula", "4" }, { "btnSearch", "查 找" }
            };
            c.Post(f);
            // 只在月末最后一天有课的班级也列出、也结算
            Assert.Contains("课酬测试班", c.Body);
            f.Remove("btnSearch");
            f["lbxAllClass"] = "77";
            f["btnAdd"] = ">>";
            c.Post(f);
            f.Remove("btnAdd");
            f.Remove("lbxAllClass");
            f["tbxC0"] = "4";
            f["tbxC1"] = "50";
            f["tbxC2"] = "10";
            f["tbxC3"] = "0";
            f["btnSave"] = "结 算";
            c.Post(f);
            Assert.Contains("执行成功", c.Body);
            // 6 人：50 + 2 × 10
            Assert.Equal(70m, Convert.ToDecimal(site.Sql("select LessonFee from LessonTime where ClassID = 77")));
        }

        [Fact]
        public void Mobile_desk_tops_up_a_students_wallet()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (209980001, '钱包学员', 1, '总校', 1, 1, '2026-03-01')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Mobile/Register/StuPayment.aspx?StudentID=209980001&module=1");
            Assert.Contains("钱包学员", c.Body);
            c.Post(new Dictionary<string, string>
            {
                { "ddlPaymentType", "1" }, { "ddlPayMethod", "1" }, { "tbxPayMoney", "300" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                { "tbxRemark", "手机充值" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" }
            });
            Assert.Equal(1L, site.Sql("select count(*) from Payment where StudentID = 209980001 and PaymentTypeID = 1 and PayMoney = 300 and Remark = '手机充值'"));
            Assert.Equal(300m, Convert.ToDecimal(site.Sql("select AvailableMoney from Student where StudentID = 209980001")));
            Assert.Contains("手机充值", c.Get("Mobile/Register/StuPayment.aspx?StudentID=209980001&module=1"));
        }

        [Fact]
        public void Mobile_desk_edits_the_remark_of_a_wallet_charge_and_keeps_it_paid_by_wallet()
        {
            // 业务扣费（类型 5）从钱包付（付款方式 2）：编辑行的付款方式只有“钱包”一项且不可改，只改备注
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (2332002, '钱包扣费生', 1, '总校', 1, 1, '2026-03-01')");
            site.Sql("insert into Payment (PaymentID, StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMethodName, PayMoney, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName, InsertTime) values (2332002, 2332002, '钱包扣费生', 5, '业务扣费', 2, '钱包', -300, '2026-03-01', 1, '总校', 1, '系统管理员', '2026-03-01')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Mobile/Register/StuPayment.aspx?StudentID=2332002&module=1");
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repBlock$ctl00$lbnEdit" } });
            Assert.Contains("repBlock$ctl00$tbxRemark", c.Body);
            string date = System.Text.RegularExpressions.Regex.Match(System.Text.RegularExpressions.Regex.Match(c.Body, "<input[^>]*name=\"repBlock\\$ctl00\\$tbxDateAndTime\"[^>]*>").Value, "value=\"([^\"]*)\"").Groups[1].Value;
            c.Post(new Dictionary<string, string> { { "repBlock$ctl00$tbxRemark", "钱包扣费备注" }, { "repBlock$ctl00$tbxDateAndTime", date }, { "repBlock$ctl00$ddlPostSchool", "1" }, { "__EVENTTARGET", "repBlock$ctl00$lbnUpdate" } });
            Assert.Equal("钱包扣费备注|2", site.Sql("select Remark || '|' || PayMethodID from Payment where PaymentID = 2332002"));
        }

        [Fact]
        public void Mobile_desk_picks_one_of_several_found_students_and_keeps_the_chosen_class()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, Orders, LockState) values (21230001, '同名课', 1, 100, 1, '课时', 1, 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, ClassType, Lessons, PlanCount, StartDate) values (21230001, '同名选班', 21230001, '同名课', 1, '总校', 0, 10, 10, '2026-03-01')");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21230001, '同名学员', 1, '总校', 1, 1, '2026-03-01')");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21230002, '同名学员', 1, '总校', 1, 1, '2026-03-01')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Mobile/Register/AddStudent.aspx?ClassID=21230001");
            c.Post(new Dictionary<string, string> { { "tbxStudentID", "同名学员" }, { "btnSearch", "查 找" } });
            // 查到两名学员时从列表选一名，所选班级仍在
            string link = HttpUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(c.Body, "href=\"(AddStudent\\.aspx\\?StudentID=21230002[^\"]*)\"").Groups[1].Value);
            c.Get("Mobile/Register/" + link);
            Assert.Contains("同名选班", c.Body);
        }

        [Fact]
        public void Mobile_desk_puts_a_student_in_a_class_from_a_bill_item()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, LessonMinute, Orders, LockState) values (991, '手机选班课', 1, 100, 1, '课时', 45, 1, 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, StartDate) values (991, '手机选班一班', 991, '手机选班课', 1, '总校', 20, 10, '2026-03-01')");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (209980002, '选班学员', 1, '总校', 1, 1, '2026-03-01')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (20260301000991, 209980002, '选班学员', '2026-03-01', 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitID, UnitName) values (20260301000991, 991, '手机选班课', 1, 100, 12, 1, '课时')");
            string billItemID = site.Sql("select max(BillItemID) from BillItem").ToString();
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 选班方式 → 选择新班级 → 班级列表中的“选择” → 选班登记
            c.Get("Mobile/Register/SelectClassMode.aspx?StudentID=209980002&ProductID=991&BillItemID=" + billItemID);
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "lbn01" }, { "__EVENTARGUMENT", "" } });
            Assert.Contains("/Mobile/Register/SelectClass.aspx", c.Url);
            c.Get("Mobile/Register/" + HttpUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(c.Body, "href=\"(PostStuClass.aspx[^\"]*)\"").Groups[1].Value));
            Assert.Contains("手机选班一班", c.Body);
            c.Post(new Dictionary<string, string>
            {
                { "ddlScState", "1" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "ddlContinueReg", "1" },
                { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" }
            });
            Assert.Equal(1L, site.Sql("select count(*) from StuClass where StudentID = 209980002 and ClassID = 991"));
            Assert.Equal(12m, Convert.ToDecimal(site.Sql("select Lessons from StuClass where StudentID = 209980002 and ClassID = 991")));
        }

        [Fact]
        public void Mobile_desk_puts_a_student_in_a_term_class_for_the_lessons_the_class_has_left()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, LessonMinute, Orders, LockState) values (21990001, '手机期课', 1, 1200, 2, '期', 45, 1, 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, CourseProgress, PlanCount, StartDate) values (21990001, '手机期班', 21990001, '手机期课', 1, '总校', 12, 2, 10, '2026-03-01')");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21990001, '期班学员', 1, '总校', 1, 1, '2026-03-01')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (20260301219901, 21990001, '期班学员', '2026-03-01', 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitID, UnitName) values (20260301219901, 21990001, '手机期课', 1, 1200, 1, 2, '期')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Mobile/Register/PostStuClass.aspx?StudentID=21990001&ProductID=21990001&ClassID=21990001&BillItemID=" + site.Sql("select max(BillItemID) from BillItem"));
            c.Post(new Dictionary<string, string>
            {
                { "ddlScState", "1" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "ddlContinueReg", "1" },
                { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" }
            });
            // 按期的一期即班级余下的 10 课时（12 课时已上 2），不是购买的数量 1
            Assert.Equal("2|10", site.Sql("select QType || '|' || Lessons from StuClass where StudentID = 21990001 and ClassID = 21990001"));
        }

        [Fact]
        public void Mobile_desk_opens_a_students_class_to_edit_it()
        {
            // 编辑已有的选班（StuClassID）：页面读选班所在班级的课时（Class_Lessons）
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, LessonMinute, Orders, LockState) values (23120001, '编辑课', 1, 100, 1, '课时', 45, 1, 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, StartDate) values (23120001, '手机编辑班', 23120001, '编辑课', 1, '总校', 20, 10, '2026-03-01')");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (23120001, '编辑学员', 1, '总校', 1, 1, '2026-03-01')");
            site.Sql("insert into StuClass (StuClassID, StudentID, StudentName, ClassID, ClassName, QType, Lessons, UnitPrice, DateAndTime, SchoolID, PostSchoolID, UserID, InsertTime) values (23120001, 23120001, '编辑学员', 23120001, '手机编辑班', 1, 12, 100, '2026-03-01', 1, 1, 1, datetime('now', 'localtime'))");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            Assert.Contains("手机编辑班（23120001）", c.Get("Mobile/Register/PostStuClass.aspx?StudentID=23120001&StuClassID=23120001"));
        }

        [Fact]
        public void Mobile_desk_enrolment_of_a_bought_class_is_formal_not_a_trial()
        {
            // 手机版选班（db.StuClass 不写选班类型）记为正式（1）：前台的选班编辑页选中“正常”，不是“体验”（0 试听）
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, LessonMinute, Orders, LockState) values (22270003, '正式课', 1, 100, 1, '课时', 45, 1, 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, StartDate) values (22270003, '正式班', 22270003, '正式课', 1, '总校', 20, 10, '2026-03-01')");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (22270003, '正式学员', 1, '总校', 1, 1, '2026-03-01')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (22270003, 22270003, '正式学员', '2026-03-01', 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitID, UnitName) values (22270003, 22270003, '正式课', 1, 100, 10, 1, '课时')");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Mobile/Register/PostStuClass.aspx?StudentID=22270003&ProductID=22270003&ClassID=22270003&BillItemID=" + site.Sql("select max(BillItemID) from BillItem"));
            c.Post(new Dictionary<string, string>
            {
                { "ddlScState", "1" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "ddlContinueReg", "1" },
                { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSave", "保 存" }
            });
            c.Get("Register/PostStuClass.aspx?module=1&StudentID=22270003&StuClassID=" + site.Sql("select StuClassID from StuClass where StudentID = 22270003") + "&ClassID=22270003");
            Assert.Matches("name=\"ddlStuType\"[^<]*(<option[^>]*>[^<]*</option>\\s*)*<option selected=\"selected\" value=\"\\d+\">正常</option>", c.Body);
        }

        [Fact]
        public void Mobile_desk_renews_a_students_class_with_the_lessons_of_a_new_bill_item()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, LessonMinute, Orders, LockState) values (993, '手机续费课', 1, 100, 1, '课时', 45, 1, 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, StartDate) values (993, '手机续费一班', 993, '手机续费课', 1, '总校', 20, 10, '2026-03-01')");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (209980004, '续费学员', 1, '总校', 1, 1, '2026-03-01')");
            site.Sql("insert into StuClass (StudentID, StudentName, ClassID, ClassName, QType, Lessons, UnitPrice, DateAndTime, SchoolID, PostSchoolID, UserID, InsertTime) values (209980004, '续费学员', 993, '手机续费一班', 1, 10, 100, '2026-03-01', 1, 1, 1, '2026-03-01')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (20260301000993, 209980004, '续费学员', '2026-03-01', 1, '总校', 1, '系统管理员')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitID, UnitName) values (20260301000993, 993, '手机续费课', 1, 100, 6, 1, '课时')");
            string billItemID = site.Sql("select max(BillItemID) from BillItem").ToString();
            string stuClass = "993$" + site.Sql("select StuClassID from StuClass where StudentID = 209980004") + "$0";
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 选班方式 → 选择已选班级（老学员续费）→ 选班，课时取所购数量
            c.Get("Mobile/Register/SelectClassMode.aspx?StudentID=209980004&ProductID=993&BillItemID=" + billItemID);
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "lbn00" }, { "__EVENTARGUMENT", "" } });
            Assert.Contains("/Mobile/Register/EditStuClass.aspx", c.Url);
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlClass" }, { "ddlClass", stuClass }, { "ddlScState", "True" }, { "ddlContinueReg", "2" }, { "ddlUser", "1" } });
            c.Post(new Dictionary<string, string> { { "ddlClass", stuClass }, { "ddlScState", "True" }, { "ddlContinueReg", "2" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" } });
            Assert.Equal(16m, Convert.ToDecimal(site.Sql("select Lessons from StuClass where StudentID = 209980004")));
        }

        [Fact]
        public void Mobile_desk_opens_a_one_to_one_class_on_the_lesson_package_of_a_bill_item()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitPrice, UnitID, UnitName, LessonMinute, Orders, LockState) values (992, '手机一对一课', 1, 100, 1, '课时', 45, 1, 1)");
            site.Sql("insert into Classroom (ClassroomName, SchoolID) values ('一对一室', 1)");
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (209980003, '一对一学员', 1, '总校', 1, 1, '2026-03-01')");
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (20260301000992, 209980003, '一对一学员', '2026-03-01', 1, '总校', 1, '系统管理员')");
            // 消费明细的 ServiceID 指向所购课程的课时包（编号与明细不同）
            site.Sql("insert into StuCourse (StuCourseID, BillItemID, StudentID, CourseID, CourseName, Lessons, UnitPrice, UnitID, UnitName) values (99201, 0, 209980003, 992, '手机一对一课', 8.5, 90, 1, '课时')");
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, UnitPrice, Amount, UnitID, UnitName, ServiceID) values (20260301000992, 992, '手机一对一课', 1, 90, 8.5, 1, '课时', 99201)");
            string billItemID = site.Sql("select max(BillItemID) from BillItem").ToString();
            long classroom = (long)site.Sql("select ClassroomID from Classroom where ClassroomName = '一对一室'");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // 选班方式 → 一对一开班
            c.Get("Mobile/Register/SelectClassMode.aspx?StudentID=209980003&ProductID=992&BillItemID=" + billItemID);
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "lbn02" }, { "__EVENTARGUMENT", "" } });
            Assert.Contains("/Mobile/Register/PostOneClass.aspx", c.Url);
            c.Post(new Dictionary<string, string>
            {
                { "tbxLessons", "8.5" }, { "tbxDateAndTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "tbxClassName", "一对一学员班" }, { "ddlCourse", "992" },
                { "tbxStartDate", "2026-12-16" }, { "ddlTeacher", "1" }, { "ddlSchool", "1" }, { "ddlClassroom", classroom.ToString() }, { "tbxLessonMinute", "45" },
                { "ddlAutoAbsent", "-1" }, { "ddlAbsentDepleteLesson", "-1" }, { "ddlLeaveDepleteLesson", "-1" }, { "ddlAutoAttendLD", "-1" },
                { "ddlContinueReg", "1" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnSubmit", "创建班级" }
            });
            Assert.Equal(99201L, Convert.ToInt64(site.Sql("select StuCourseID from StuClass where StudentID = 209980003")));
            // 买的 8.5 课时即班级与选班的课时
            Assert.Equal(8.5m, Convert.ToDecimal(site.Sql("select Lessons from Class where ClassID = (select ClassID from StuClass where StudentID = 209980003)")));
        }

        [Fact]
        public void Admin_tool_rebuilds_attend_prices_in_batches()
        {
            site.Sql("insert into BillItem (BillID, ProductType, UnitPrice, Amount, Discount, UnitID, ServiceID) values (88, 1, 90, 4, -40, 1, 8801)");
            string billItemID = site.Sql("select max(BillItemID) from BillItem").ToString();
            site.Sql("insert into StuClass (StuClassID, StudentID, ClassID, LastBillItemID) values (8801, 1, 88, " + billItemID + ")");
            site.Sql("insert into LessonTime (LessonTimeID, ClassID, StartDate, EndDate) values (8801, 88, '2026-03-01 08:00:00', '2026-03-01 09:00:00')");
            site.Sql("insert into Attend (LessonTimeID, StuClassID, Lessons, Price) values (8801, 8801, 2, 0)");
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Admin_Tools/AdjustAttendPrice.aspx");
            c.Post(new Dictionary<string, string> { { "ddlAmount", "0" }, { "btnRe", "重 建" } });
            // (90 × 4 − 40) ÷ 4 = 80 一课时
            Assert.Equal(160m, Convert.ToDecimal(site.Sql("select Price from Attend where StuClassID = 8801")));
            Assert.Equal("80×4;", site.Sql("select LessonPriceArray from StuClass where StuClassID = 8801").ToString());
            // 单个选班的分析页列出每课时的课价
            c.Get("Admin_Tools/AttendPrice.aspx?StuClassID=8801");
            Assert.Contains("80×4;", c.Body);
            Assert.Contains("  4.", c.Body);
        }
    }
}
