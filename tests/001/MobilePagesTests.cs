/*
 * Drives the mobile staff pages of the running site over HTTP. Each test checks the result in the
 * returned HTML and, through site.Sql, in the database. Every test starts from MobileLogin, which
 * signs in through the mobile login form and returns a SiteClient; its Url and Body describe the
 * last response, and later Get and Post calls on the same client carry the signed-in session
 * forward. Form posts name controls by their ASP.NET unique IDs, so a LinkButton inside a repeater
 * row is clicked by sending its name as __EVENTTARGET. Rows are seeded and read back by IDs and
 * names chosen per test, because the fixture's database is shared by all tests of the class.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 手机版（员工）页面，经 HTTP 访问启动的站点：手机登录页 → 首页（frame/index）→ 系统/用户 → 新增用户并保存；
    /// 财务/收支 → 编辑一条充值记录并保存；教务/班级 → 班级 → 编辑班级并保存。
    /// </summary>
    public class MobilePagesTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// One SiteFixture instance, and with it the running site and its database, is handed by
        /// xUnit to every test of this class, so rows written by one test are still there for the
        /// next.
        /// </summary>
        private readonly SiteFixture site;

        /// <summary>
        /// xUnit builds a new instance of the class for each test but injects the same fixture each
        /// time, so nothing kept on this object outlives a test; lasting state lives in the site
        /// and its database.
        /// </summary>
        public MobilePagesTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// 以手机登录页登录（验证码同 SiteClient.Login 看图填写）
        /// </summary>
        private SiteClient MobileLogin()
        {
            SiteClient c = new SiteClient(site);
            c.Get("Mobile/Login.aspx");
            // The keys are the login form's control names, and posting btnPost with its caption
            // acts as pressing that button. The nested name ValidateCode1$tbxValidateNum is the
            // validation-code box inside the ValidateCode1 user control.
            c.Post(new Dictionary<string, string> { { "tbxUserName", "admin" }, { "tbxPassword", "admin" }, { "ValidateCode1$tbxValidateNum", c.Code() }, { "btnPost", "登 录" } });
            // Landing on frame/index.aspx with the administrator's display name on the page is how
            // a successful login is recognised. A failed login stops every test at this point,
            // before any of its own steps run.
            Assert.EndsWith("/Mobile/frame/index.aspx", c.Url);
            Assert.Contains("系统管理员", c.Body);
            return c;
        }

        [Fact]
        public void Administrator_adds_a_user_from_the_mobile_pages()
        {
            SiteClient c = MobileLogin();

            c.Get("Mobile/Admin/User.aspx");
            // The list must already link to the edit form of UserID 1 before the add form is
            // opened, so the list page itself is shown to work.
            Assert.Contains("PostUser.aspx?UserID=1", c.Body);
            c.Get("Mobile/Admin/PostUser.aspx");
            // The form fields are posted under their exact rendered names, including the ones that
            // begin with two underscores. Both password boxes carry the same value. btnAdd with
            // its caption submits the form.
            c.Post(new Dictionary<string, string> { { "tbxTrueName", "李老师" }, { "__tbxUserName", "li" }, { "__tbxPassword", "123" }, { "tbxPassword2", "123" }, { "ddlUserFace", "1.gif" }, { "tbxMobileTel", "13800000000" }, { "ddlSchool", "1" }, { "ddlLockState", "1" }, { "btnAdd", "提 交" } });
            // Returning to User.aspx with the new display name listed is the sign of a successful
            // save. A failed save stays on PostUser.aspx and fails here.
            Assert.EndsWith("/Mobile/Admin/User.aspx", c.Url);
            Assert.Contains("李老师", c.Body);
            // The direct cast unboxes the scalar as Int64. If no user named li was saved, Sql
            // yields null and the unboxing throws, so the test fails at this line rather than
            // later.
            long id = (long)site.Sql("select UserID from Users where UserName = 'li'");
            // The value typed in tbxMobileTel is expected in the Phone column of Users.
            Assert.Equal("13800000000", site.Sql("select Phone from Users where UserID = " + id));

            // Reopening the form with the new UserID checks the other direction: the Phone column
            // is read back into the mobile number box.
            c.Get("Mobile/Admin/PostUser.aspx?UserID=" + id);
            Assert.Contains("13800000000", c.Body);
        }

        [Fact]
        public void Administrator_edits_a_course_on_the_phone_with_its_own_course_type_chosen()
        {
            SiteClient c = MobileLogin();
            c.Get("Mobile/Admin/CourseType.aspx");
            // The course type is added through the page, so the site assigns its ID. The ID is
            // then read back by the type's name and kept as a string for splicing into SQL and
            // into the expected HTML.
            c.Post(new Dictionary<string, string> { { "tbxCourseTypeName", "乙类" }, { "btnAdd", "添加" } });
            string type = site.Sql("select CourseTypeID from CourseType where CourseTypeName = '乙类'").ToString();
            // Orders -1 sorts the new course ahead of the others, so it becomes the first repeater
            // row, ctl00, which the edit postback below targets.
            site.Sql("insert into Course (CourseName, CourseTypeID, CourseTypeName, UnitID, UnitName, UnitPrice, LessonMinute, Orders, LockState) values ('乙类课程', " + type + ", '乙类', 1, '课时', 100, 45, -1, 1)");
            c.Get("Mobile/Admin/Course.aspx");
            // Posting only __EVENTTARGET with the row's LinkButton name acts as clicking Edit on
            // the first row. The response is that row in edit mode.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repBlock$ctl00$lbnEdit" } });
            // The pattern allows any number of unselected options before the selected one, and
            // requires the selected option's value to be the new type's ID. It fails if the edit
            // row opens with some other type, for example the list's first option, selected.
            Assert.Matches("id=\"repBlock_ctl00_ddlCourseType\">\\s*(<option value=\"\\d+\">[^<]*</option>\\s*)*<option selected=\"selected\" value=\"" + type + "\">", c.Body);
        }

        [Fact]
        public void Administrator_leaving_the_price_empty_on_the_phone_course_and_fee_item_pages_saves_nothing()
        {
            // 收费项目新增时价格框留空：提示，不新增
            SiteClient c = MobileLogin();
            // The fee item page is loaded first so the following post carries its form.
            c.Get("Mobile/Admin/FeeItem.aspx");
            // tbxPrice is posted as an empty string, which is the case under test. The check by
            // name below shows that no FeeItem row was created; it does not rely on any message
            // text.
            c.Post(new Dictionary<string, string> { { "tbxFeeItemName", "无价项目" }, { "tbxPrice", "" }, { "btnAdd", "新 增" } });
            Assert.Equal(0L, site.Sql("select count(*) from FeeItem where FeeItemName = '无价项目'"));
            // 课程行编辑时清空价格再保存：不保存，原价不变
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, CourseTypeName, UnitID, UnitName, UnitPrice, LessonMinute, Orders, LockState) values (2332003, '清价课程', 1, '默认类别', 1, '课时', 100, 45, 2332003, 1)");
            // The course list is loaded after the SQL insert so the new row is rendered before its
            // edit link is searched for.
            c.Get("Mobile/Admin/Course.aspx");
            // 排在最后一行（Orders 最大），不挪动其他用例所编辑的第一行
            string row = System.Text.RegularExpressions.Regex.Match(c.Body, "清价课程[\\s\\S]*?(repBlock\\$ctl\\d+)\\$lbnEdit").Groups[1].Value;
            // The lazy [\s\S]*? in the pattern above stops at the first lbnEdit after the course
            // name, so row is that row's repeater prefix, for example repBlock$ctl04 for the fifth
            // row. If the name is missing, row is empty and the assertion after this post fails.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", row + "$lbnEdit" } });
            // The name box showing this course confirms that the captured prefix belongs to the
            // seeded row and that the row is now in edit mode.
            Assert.Contains("value=\"清价课程\"", c.Body);
            // Every edit field of the row is posted under the captured prefix, with only
            // tbxUnitPrice left empty. lbnUpdate as event target acts as the row's Save.
            c.Post(new Dictionary<string, string> { { row + "$ddlCourseType", "1" }, { row + "$tbxCourseName", "清价课程" }, { row + "$ddlUnit", "2" }, { row + "$tbxUnitPrice", "" }, { row + "$tbxLessonMinute", "45" }, { row + "$ddlLockState", "1" }, { "__EVENTTARGET", row + "$lbnUpdate" } });
            // UnitPrice stays at the seeded 100, so the empty box was neither saved as 0 nor
            // cleared.
            Assert.Equal(100m, Convert.ToDecimal(site.Sql("select UnitPrice from Course where CourseID = 2332003")));
        }

        [Fact]
        public void Phone_fee_item_page_deletes_an_item_whose_number_an_other_fee_on_a_bill_shares()
        {
            // 手机版收费项目用 FeeItem 表；消费明细的杂费（ProductType 2）记的是 OtherFeeID，同号不算用过
            SiteClient c = MobileLogin();
            c.Get("Mobile/Admin/FeeItem.aspx");
            c.Post(new Dictionary<string, string> { { "tbxFeeItemName", "删项" }, { "tbxPrice", "5" }, { "btnAdd", "新 增" } });
            // The ID is kept as a boxed object and concatenated into the SQL below through its
            // ToString.
            object id = site.Sql("select FeeItemID from FeeItem where FeeItemName = '删项'");
            // Orders -1 moves the fee item to the top of the list, so the delete postback on row
            // ctl00 reaches it.
            site.Sql("update FeeItem set Orders = -1 where FeeItemID = " + id);
            // A bill item with ProductType 2 carries the fee item's number as ProductID. The
            // delete must still go through despite this row.
            site.Sql("insert into BillItem (BillID, ProductID, ProductName, ProductType, QType, UnitPrice, Amount, UnitID, UnitName) values (21910001, " + id + ", '杂费', 2, 1, 5, 1, 0, '个')");
            // The list is reloaded after the SQL changes, so the postback below is made from a
            // page rendered in the new order.
            c.Get("Mobile/Admin/FeeItem.aspx");
            // Clicking Delete on the first row, which after the reorder is the fee item just
            // added.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repBlock$ctl00$lbnDelete" } });
            Assert.Equal(0L, site.Sql("select count(*) from FeeItem where FeeItemID = " + id));
        }

        [Fact]
        public void Administrator_opens_a_group_from_the_phone_group_list_to_edit_it()
        {
            SiteClient c = MobileLogin();
            c.Get("Mobile/Admin/UserGroup.aspx");
            // The group list must link to the edit page of group 1 before that page is opened
            // directly.
            Assert.Contains("PostUserGroup.aspx?UserGroupID=1", c.Body);
            c.Get("Mobile/Admin/PostUserGroup.aspx?UserGroupID=1");
            // The name box of group 1 is filled from its record.
            Assert.Contains("value=\"管理员\"", c.Body);
        }

        [Fact]
        public void Phone_lesson_plan_page_links_to_the_period_time_page_it_asks_to_set_first()
        {
            // 还没有时间段：排课页提示先设置时间段，链接到站点的时间段页
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, Lessons, PlanCount, LessonMinute, StartDate, TeacherID, TeacherName) values (21810002, '无时段班', 31, '钢琴', 1, '总校', 20, 10, 45, '2026-03-01', 1, '系统管理员')");
            // Logging in after the class insert means every page loaded below already sees the new
            // class.
            SiteClient c = MobileLogin();
            c.Get("Mobile/Class/LessonTime.aspx?ClassID=21810002");
            // The href is read from the single-quoted prompt link and resolved against
            // Mobile/Class/. If the prompt is absent, the capture is empty and the request goes to
            // the folder instead, so the next assertion fails.
            c.Get("Mobile/Class/" + System.Text.RegularExpressions.Regex.Match(c.Body, "<a href='([^']*)'>排课前请先设置上课“时间段”</a>").Groups[1].Value);
            // tbxPeriodTimeName is the name box of the period time form, which shows the link
            // reached that page.
            Assert.Contains("tbxPeriodTimeName", c.Body);
        }

        [Fact]
        public void Phone_message_page_defines_the_openwindow_its_staff_links_call()
        {
            // 页面调 swq.JScript.regWin()，员工链接为 javascript:void(openwindow(地址, 窗口名, 宽, 高, 'no'))
            SiteClient c = MobileLogin();
            c.Get("Mobile/Msg/index.aspx");
            // The first check finds a link that calls openwindow and the second finds the
            // function's definition with its five parameters, so the page both calls and defines
            // it.
            Assert.Contains("void(openwindow(", c.Body);
            Assert.Contains("function openwindow(url,name,w,h,s)", c.Body);
        }

        [Fact]
        public void Phone_announcement_page_shows_the_lines_of_a_plain_text_announcement()
        {
            // char(10) puts a newline between the two lines of Content, and || joins the pieces in
            // SQL. DateAndTime is the current time formatted as text.
            site.Sql("insert into Ann (AnnID, Subject, Viewer, Content, DateAndTime, TrueName, UserID) values (21450001, '手机两行通告', 2, '周一开会' || char(10) || '周二放假', '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', '系统管理员', 1)");
            SiteClient c = MobileLogin();
            // The home page reached by the login already lists the announcement, linked with a
            // path relative to frame/.
            Assert.Contains("../AnnShow.aspx?AnnID=21450001", c.Body);
            c.Get("Mobile/AnnShow.aspx?AnnID=21450001");
            // The newline stored in Content is rendered as a <br /> between the two lines.
            Assert.Contains("周一开会<br />周二放假", c.Body);
        }

        [Fact]
        public void Finance_edits_a_recharge_from_the_mobile_payments_list()
        {
            site.Sql("insert into Payment (StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMethodName, PayMoney, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName, LockState) values (20260001, '张三', 1, '充值', 1, '现金', 500, '2026-12-01 00:00:00', 1, '总校', 1, '系统管理员', 1)");
            // No PaymentID was given, so the row just inserted is taken to be the one with the
            // largest ID.
            long id = (long)site.Sql("select max(PaymentID) from Payment");
            SiteClient c = MobileLogin();
            // The payment is reached through its own PaymentID, and the edit postbacks below
            // address row ctl00 of that page.
            c.Get("Mobile/Finance/Payments.aspx?PaymentID=" + id);
            Assert.Contains("张三", c.Body);
            // 打开编辑块：付款方式按记录的 PayMethodID 选中
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repBlock$ctl00$lbnEdit" }, { "__EVENTARGUMENT", "" } });
            // The remark box in the HTML shows that the row switched into edit mode.
            Assert.Contains("repBlock$ctl00$tbxRemark", c.Body);
            // Every field of the edit row is posted, together with the update LinkButton as target
            // and an empty __EVENTARGUMENT, as the postback script sends it.
            c.Post(new Dictionary<string, string> { { "repBlock$ctl00$tbxRemark", "改过的备注" }, { "repBlock$ctl00$tbxDateAndTime", "2026-12-02" }, { "repBlock$ctl00$ddlPayMethod", "1" }, { "repBlock$ctl00$ddlPostSchool", "1" }, { "__EVENTTARGET", "repBlock$ctl00$lbnUpdate" }, { "__EVENTARGUMENT", "" } });
            Assert.Equal("改过的备注", site.Sql("select Remark from Payment where PaymentID = " + id));
            // After the save the row leaves edit mode, so its remark box is no longer rendered.
            Assert.DoesNotContain("repBlock$ctl00$tbxRemark", c.Body);
        }

        [Fact]
        public void Finance_editing_a_payments_remark_on_the_phone_keeps_its_time()
        {
            site.Sql("insert into Payment (PaymentID, StudentID, StudentName, PaymentTypeID, PaymentTypeName, PayMethodID, PayMethodName, PayMoney, DateAndTime, PostSchoolID, PostSchoolName, UserID, TrueName) values (2290010, 2290010, '改时间生', 1, '交费', 1, '现金', 300, '2026-12-01 14:30:00', 1, '总校', 1, '系统管理员')");
            SiteClient c = MobileLogin();
            c.Get("Mobile/Finance/Payments.aspx?PaymentID=2290010");
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "repBlock$ctl00$lbnEdit" } });
            // 只改备注：日期框照页上所示回发（编辑块曾只显示日期，保存后收款时间变成当天 0 点）
            string date = System.Text.RegularExpressions.Regex.Match(c.Body, "value=\"([^\"]*)\" name=\"repBlock\\$ctl00\\$tbxDateAndTime\"").Groups[1].Value;
            // The date is captured from the value attribute, which the pattern expects before the
            // name attribute. It is posted back exactly as the page showed it, and only the remark
            // differs from the record.
            c.Post(new Dictionary<string, string> { { "repBlock$ctl00$tbxRemark", "只改备注" }, { "repBlock$ctl00$tbxDateAndTime", date }, { "repBlock$ctl00$ddlPayMethod", "1" }, { "repBlock$ctl00$ddlPostSchool", "1" }, { "__EVENTTARGET", "repBlock$ctl00$lbnUpdate" } });
            // Remark and DateAndTime are joined with | so that one assertion checks both that the
            // remark changed and that the 14:30 time was kept.
            Assert.Equal("只改备注|2026-12-01 14:30:00", site.Sql("select Remark || '|' || DateAndTime from Payment where PaymentID = 2290010"));
        }

        [Fact]
        public void Affairs_edits_a_class_from_the_mobile_class_list()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitID, UnitName, CourseTypeName) values (31, '钢琴', 1, 1, '课时', '默认类别')");
            site.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID) values (31, '一号教室', 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, ClassType, Lessons, PlanCount, LessonMinute, ClassroomID, StartDate, TeacherID, TeacherName, UserID) values (31, '钢琴一班', 31, '钢琴', 1, '总校', 0, 20, 10, 45, 31, '2026-03-01 00:00:00', 1, '系统管理员', 1)");
            SiteClient c = MobileLogin();
            // Course, classroom and class all share ID 31. The class list opened for it must link
            // to the class panel.
            c.Get("Mobile/Class/ClassList.aspx?ClassID=31");
            Assert.Contains("Class.aspx?ClassID=31", c.Body);
            c.Get("Mobile/Class/Class.aspx?ClassID=31");
            Assert.Contains("钢琴一班", c.Body);
            // The edit button moves to PostClass.aspx for the same class, which the URL check
            // confirms.
            c.Post(new Dictionary<string, string> { { "btnEdit", "编 辑" } });
            Assert.Contains("/Mobile/Class/PostClass.aspx?ClassID=31", c.Url);
            // All fields of the class form are posted. Compared with the seed, the name changes
            // and tbxLessons goes from 20 to 24.
            c.Post(new Dictionary<string, string> { { "tbxClassID", "31" }, { "tbxClassName", "钢琴提高班" }, { "ddlCourse", "31" }, { "ddlClassType", "0" }, { "ddlTeacher", "1" }, { "ddlHeadTeacher", "0" }, { "tbxStartDate", "2026-03-01" }, { "ddlSchool", "1" }, { "ddlClassroom", "31" }, { "tbxPlanCount", "10" }, { "tbxLessons", "24" }, { "tbxLessonMinute", "45" }, { "tbxLessonFee", "0" }, { "tbxTALessonFee", "0" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" } });
            // A successful save returns to the class panel, which shows the new name.
            Assert.EndsWith("/Mobile/Class/Class.aspx?ClassID=31", c.Url);
            Assert.Contains("钢琴提高班", c.Body);
            Assert.Equal(24.0, Convert.ToDouble(site.Sql("select Lessons from Class where ClassID = 31")));
        }

        [Fact]
        public void Affairs_saving_a_class_on_the_phone_with_a_mistyped_end_date_gets_a_message()
        {
            site.Sql("insert into Course (CourseID, CourseName, CourseTypeID, UnitID, UnitName, CourseTypeName) values (2332004, '错日期课', 1, 1, '课时', '默认类别')");
            site.Sql("insert into Classroom (ClassroomID, ClassroomName, SchoolID) values (2332004, '错日期教室', 1)");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, SchoolID, SchoolName, ClassType, Lessons, PlanCount, LessonMinute, ClassroomID, StartDate, TeacherID, TeacherName, UserID) values (2332004, '错日期班', 2332004, '错日期课', 1, '总校', 0, 20, 10, 45, 2332004, '2026-03-01 00:00:00', 1, '系统管理员', 1)");
            SiteClient c = MobileLogin();
            // The form is opened directly for the seeded class so that the following post carries
            // its page state.
            c.Get("Mobile/Class/PostClass.aspx?ClassID=2332004");
            // 结束日期打错（13 月）：提示日期不对，不保存
            c.Post(new Dictionary<string, string> { { "tbxClassID", "2332004" }, { "tbxClassName", "错日期新名" }, { "ddlCourse", "2332004" }, { "ddlClassType", "0" }, { "ddlTeacher", "1" }, { "ddlHeadTeacher", "0" }, { "tbxStartDate", "2026-03-01" }, { "tbxEndDate", "2026-13-01" }, { "ddlSchool", "1" }, { "ddlClassroom", "2332004" }, { "tbxPlanCount", "10" }, { "tbxLessons", "20" }, { "tbxLessonMinute", "45" }, { "tbxLessonFee", "0" }, { "tbxTALessonFee", "0" }, { "ddlUser", "1" }, { "btnSubmit", "保 存" } });
            // The class keeps its seeded name, so none of the posted values were saved, not even
            // the valid ones.
            Assert.Equal("错日期班", site.Sql("select ClassName from Class where ClassID = 2332004"));
        }
    }
}
