/*
 * Drives the site started by SiteFixture over HTTP through SiteClient, logged in as admin or as a
 * member made with limited rights. It covers registering prospects, duplicate checks, list
 * filters, follow-ups, consult settings, wallet top-ups and bill payment, points and file uploads.
 * Each test posts the form fields a browser would send, including __EVENTTARGET for
 * auto-postbacks. It then checks the returned page or URL and reads the database directly through
 * site.Sql. One fixture serves the whole class, so rows left by one test stay visible to the
 * others. DupNameTests instead runs its own site with a changed Web.config through
 * ServiceTests.WithConfig.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 001 的咨询与前台收费：潜在学员登记、查重、列表与回访，咨询设置（媒体、课程、客户状态），
    /// 钱包充值与账单付款，学员积分，学员档案上传，经 HTTP 访问启动的站点。
    /// </summary>
    public class CrmTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// xUnit creates this fixture once and hands the same instance to every test in the class.
        /// </summary>
        private readonly SiteFixture site;

        public CrmTests(SiteFixture site)
        {
            this.site = site;
        }

        #region 辅助
        private SiteClient Admin()
        {
            // Each call makes a new client with its own cookies, so every test logs in afresh.
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            return c;
        }

        /// <summary>
        /// 以登记页登记一个潜在学员：先查重，再保存（与浏览器的顺序相同）
        /// </summary>
        private void PostPotential(SiteClient c, string name, string phone)
        {
            // ddlGather "0" and ddlOldStudent "0" go with every registration.
            Dictionary<string, string> f = new Dictionary<string, string> { { "tbxPotentialName", name }, { "tbxPhone", phone }, { "rblSex", "1" }, { "ddlSchool", "1" }, { "ddlCourse", "1" }, { "ddlMedia", "1" }, { "ddlStatus", "1" }, { "ddlUser", "1" }, { "ddlGather", "0" }, { "ddlOldStudent", "0" } };
            c.Get("Consultant/PostPotential.aspx");
            // Each post gets its own copy of f plus exactly one button key, so the form never
            // carries both btnDetect and btnPost.
            c.Post(new Dictionary<string, string>(f) { { "btnDetect", "查 重" } });
            c.Post(new Dictionary<string, string>(f) { { "btnPost", "保 存" } });
        }

        private long NewStudent(string name)
        {
            // The name is pasted into the SQL literal as given. The database assigns the
            // StudentID.
            site.Sql("insert into Student (StudentName, SchoolID, SchoolName) values ('" + name + "', 1, '总校')");
            // The new student has the largest ID. The unboxing cast needs site.Sql to return a
            // long for this integer column.
            return (long)site.Sql("select max(StudentID) from Student");
        }
        #endregion

        [Fact]
        public void Prospect_is_registered_listed_followed_up_and_a_duplicate_is_refused()
        {
            SiteClient c = Admin();
            PostPotential(c, "张三", "13800000001");
            // A successful save ends on the prospect list page.
            Assert.EndsWith("/Consultant/PotentialList.aspx", c.Url);
            Assert.Contains("张三", c.Body);
            long id = (long)site.Sql("select PotentialID from Potential where PotentialName = '张三'");

            // 回访：先选回访结果（页面自动回发，按客户状态填下次回访日期），再填内容提交
            c.Get("Consultant/Reply.aspx?PotentialID=" + id);
            Assert.Contains("回访-张三", c.Body);
            // Posting with __EVENTTARGET set to ddlStatus acts like the drop-down's auto-postback.
            // This must happen before the submit, because that postback fills in the next reply
            // date.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlStatus" }, { "ddlStatus", "2" }, { "ddlStatusReason", "0" } });
            c.Post(new Dictionary<string, string> { { "ddlStatus", "2" }, { "ddlStatusReason", "0" }, { "tbxContent", "约了周六试听" }, { "tbxNextReplyDate", "2026-12-20" }, { "btnSubmit", "确 定" } });
            Assert.Contains("约了周六试听", c.Body);
            // After one follow-up, the prospect's status, reply count and last content all reflect
            // it.
            Assert.Equal(2L, Convert.ToInt64(site.Sql("select StatusID from Potential where PotentialID = " + id)));
            Assert.Equal(1L, Convert.ToInt64(site.Sql("select ReCount from Potential where PotentialID = " + id)));
            Assert.Equal("约了周六试听", site.Sql("select LastPostContent from Potential where PotentialID = " + id));

            // 同一手机号再登记：查重发现，保存被拒
            PostPotential(c, "李雷", "13800000001");
            // The refusal message arrives URL-encoded in the redirect's query string, hence the
            // UrlDecode. "咨询1条" is 张三 with the same phone; "正式0条" means no student matched.
            Assert.Contains("发现重复信息，咨询1条，正式0条。", HttpUtility.UrlDecode(c.Url));
            // No row with the second name shows the save was refused.
            Assert.Equal(0L, site.Sql("select count(*) from Potential where PotentialName = '李雷'"));
        }

        [Fact]
        public void Old_student_consulting_again_is_registered_from_the_students_consult_list()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, Phone) values (21370001, '老学员甲', 1, '总校', '13700013701')");
            SiteClient c = Admin();
            // 学员咨询记录页的“新增”转来，表单带着这名学员的学号与手机：查重不把他本人算作重复
            c.Get("Consultant/PostPotential.aspx?StudentID=21370001");
            c.Post(new Dictionary<string, string> { { "tbxPotentialName", "老学员甲" }, { "tbxPhone", "13700013701" }, { "rblSex", "1" }, { "ddlSchool", "1" }, { "ddlCourse", "1" }, { "ddlMedia", "1" }, { "ddlStatus", "1" }, { "ddlUser", "1" }, { "ddlGather", "0" }, { "btnPost", "保 存" } });
            Assert.EndsWith("/Consultant/PotentialList.aspx", c.Url);
            // Exactly one prospect is tied to that student, so his own record did not block the
            // save.
            Assert.Equal(1L, site.Sql("select count(*) from Potential where StudentID = 21370001"));
        }

        [Fact]
        public void Follow_up_saved_unchanged_from_its_edit_row_keeps_its_text()
        {
            SiteClient c = Admin();
            PostPotential(c, "周八", "13800000081");
            long id = (long)site.Sql("select PotentialID from Potential where PotentialName = '周八'");
            c.Get("Consultant/Reply.aspx?PotentialID=" + id);
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlStatus" }, { "ddlStatus", "1" }, { "ddlStatusReason", "0" } });
            c.Post(new Dictionary<string, string> { { "ddlStatus", "1" }, { "ddlStatusReason", "0" }, { "tbxContent", "约了试听" }, { "tbxNextReplyDate", "2026-12-20" }, { "btnSubmit", "确 定" } });

            // 编辑这条回访，不改内容就保存：浏览器送回编辑框显示的内容（只去掉开头的一个换行）
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "DataList1$ctl00$lbnEdit" } });
            // \r?\n? skips the single newline right after the opening textarea tag, the one a
            // browser drops. HtmlDecode on the next post turns entities back into the text the
            // user saw.
            string shown = System.Text.RegularExpressions.Regex.Match(c.Body, "name=\"DataList1\\$ctl00\\$tBody\"[^>]*>\r?\n?([^<]*)</textarea>").Groups[1].Value;
            // The row's dtime value is read back so the update sends the time the page showed.
            string time = System.Text.RegularExpressions.Regex.Match(c.Body, "value=\"([^\"]*)\" name=\"DataList1\\$ctl00\\$dtime\"").Groups[1].Value;
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "DataList1$ctl00$lbnUpdate" }, { "DataList1$ctl00$dtime", time }, { "DataList1$ctl00$ddlStatus", "1" }, { "DataList1$ctl00$ddlStatusReason", "0" }, { "DataList1$ctl00$tBody", HttpUtility.HtmlDecode(shown) } });
            // If the leading newline were kept, the stored content would no longer equal the
            // original text.
            Assert.Equal("约了试听", site.Sql("select Content from Reply where PotentialID = " + id));
        }

        [Fact]
        public void Prospect_registered_on_the_search_end_date_is_listed()
        {
            SiteClient c = Admin();
            PostPotential(c, "孙七", "13800000071");
            // The first ten characters of DateAndTime are its yyyy-MM-dd part.
            string day = (string)site.Sql("select substr(DateAndTime, 1, 10) from Potential where PotentialName = '孙七'");
            // The same day is both start and end, so a row stamped at some time on the end day
            // must still match.
            Assert.Contains("孙七", c.Get("Consultant/PotentialList.aspx?StartDate=" + day + "&EndDate=" + day));
        }

        [Fact]
        public void Managers_prospect_form_keeps_save_locked_while_the_duplicate_check_finds_another_prospect()
        {
            // Two prospects share one phone; the second is opened below on the manager's form.
            site.Sql("insert into Potential (PotentialID, PotentialName, CourseID, CourseName, DateAndTime, Phone, StatusID, StatusName, UserID, TrueName, SchoolID, SchoolName, LastPostTime, InsertTime, ReCount) values (23200001, '重号甲', 1, '英语', datetime('now', 'localtime'), '13923200001', 1, '一般', 1, '系统管理员', 1, '总校', '2026-12-01', '2026-12-01', 0), (23200002, '重号乙', 1, '英语', datetime('now', 'localtime'), '13923200001', 1, '一般', 1, '系统管理员', 1, '总校', '2026-12-01', '2026-12-01', 0)");
            SiteClient c = Admin();
            c.Get("ConsultManage/PostPotential.aspx?PotentialID=23200002");
            c.Post(new Dictionary<string, string> { { "btnDetect", "查 重" } });
            // The check on the second finds the first, counted as one consult record.
            Assert.Contains("发现重复信息，咨询1条", c.Body);
            // Matches the exact attribute order the page renders for the disabled save button.
            Assert.Contains("disabled=\"disabled\" id=\"btnPost\"", c.Body);
        }

        [Fact]
        public void Prospect_age_filter_counts_the_age_by_birth_year_as_the_student_list_does()
        {
            // 生于六年前的 12 月 31 日：按年份算 6 岁（学员列表的算法），按生日算多半还是 5 岁
            string birthday = (DateTime.Now.Year - 6) + "-12-31";
            site.Sql("insert into Potential (PotentialID, PotentialName, CourseID, CourseName, DateAndTime, Birthday, StatusID, StatusName, UserID, TrueName, SchoolID, SchoolName, LastPostTime, InsertTime, ReCount) values (22160001, '年末生', 1, '英语', '2026-12-01', '" + birthday + "', 1, '一般', 1, '系统管理员', 1, '总校', '2026-12-01', '2026-12-01', 0)");
            SiteClient c = Admin();
            c.Get("Consultant/PotentialList.aspx");
            c.Post(new Dictionary<string, string> { { "ddlAgeStart", "6" }, { "ddlAgeEnd", "6" }, { "btnSelect", "查 询" } });
            Assert.Contains("年末生", c.Body);
        }

        [Fact]
        public void Prospect_reply_button_and_the_frame_define_the_link_functions_they_call()
        {
            // 回访按钮只有 onclick（onClickOpenLink），页面须定义它；列表页以 parent.parent.onClickLink 调用框架页的函数
            site.Sql("insert into Potential (PotentialID, PotentialName, CourseID, CourseName, DateAndTime, StatusID, StatusName, UserID, TrueName, SchoolID, SchoolName, LastPostTime, InsertTime, ReCount) values (23100001, '回访生', 1, '英语', '2026-12-01', 1, '一般', 1, '系统管理员', 1, '总校', '2026-12-01', '2026-12-01', 0)");
            SiteClient c = Admin();
            c.Get("Consultant/PotentialList.aspx");
            // The URL inside onclick appears HTML-encoded, with ' as &#39; and & as &amp;, so the
            // string must match that encoding exactly.
            Assert.Contains("onclick=\"onClickOpenLink(this, &#39;/Consultant/Reply.aspx?PotentialID=23100001&amp;geturl=", c.Body);
            Assert.Contains("function onClickOpenLink(", c.Body);
            // The frame page is fetched separately; the list page calls its onClickLink through
            // parent.parent.
            Assert.Contains("function onClickLink(a, url){ if (window.openmenu) openmenu(null, url);", c.Get("frame/UserLoginInfo.aspx"));
        }

        [Fact]
        public void Prospect_class_filter_matches_a_part_of_the_class_as_the_student_list_does()
        {
            site.Sql("insert into Potential (PotentialID, PotentialName, CourseID, CourseName, DateAndTime, Class, StatusID, StatusName, UserID, TrueName, SchoolID, SchoolName, LastPostTime, InsertTime, ReCount) values (2271001, '三班生', 1, '英语', '2026-12-01', '三年级3班', 1, '一般', 1, '系统管理员', 1, '总校', '2026-12-01', '2026-12-01', 0)");
            SiteClient c = Admin();
            c.Get("Consultant/PotentialList.aspx");
            // "3班" is only part of "三年级3班", so the filter must match a substring.
            c.Post(new Dictionary<string, string> { { "tbxClass", "3班" }, { "btnSelect", "查 询" } });
            Assert.Contains("三班生", c.Body);
        }

        [Fact]
        public void Prospect_age_filter_with_a_start_age_only_finds_that_age_as_the_student_list_does()
        {
            int y = DateTime.Now.Year;
            // One prospect is 6 by birth year and the other 12.
            foreach (string[] p in new[] { new[] { "2291001", "六岁甲", (y - 6) + "-05-01" }, new[] { "2291002", "十二岁乙", (y - 12) + "-05-01" } })
                site.Sql("insert into Potential (PotentialID, PotentialName, CourseID, CourseName, DateAndTime, Birthday, StatusID, StatusName, UserID, TrueName, SchoolID, SchoolName, LastPostTime, InsertTime, ReCount) values (" + p[0] + ", '" + p[1] + "', 1, '英语', '2026-12-01', '" + p[2] + "', 1, '一般', 1, '系统管理员', 1, '总校', '2026-12-01', '2026-12-01', 0)");
            SiteClient c = Admin();
            c.Get("Consultant/PotentialList.aspx");
            // With a start age of 6 and an end of -1, the filter must act as age 6 only: the
            // 12-year-old is excluded, not included as "6 and older".
            c.Post(new Dictionary<string, string> { { "ddlAgeStart", "6" }, { "ddlAgeEnd", "-1" }, { "btnSelect", "查 询" } });
            Assert.Contains("六岁甲", c.Body);
            Assert.DoesNotContain("十二岁乙", c.Body);
        }

        [Fact]
        public void Prospect_is_edited_without_counting_itself_as_a_duplicate()
        {
            SiteClient c = Admin();
            PostPotential(c, "韩梅", "13800000005");
            long id = (long)site.Sql("select PotentialID from Potential where PotentialName = '韩梅'");
            c.Get("Consultant/PostPotential.aspx?PotentialID=" + id);
            // The phone is the same as before. Saving must not count the prospect's own record as
            // a duplicate.
            c.Post(new Dictionary<string, string> { { "tbxPotentialName", "韩梅梅" }, { "tbxPhone", "13800000005" }, { "rblSex", "0" }, { "ddlSchool", "1" }, { "ddlCourse", "2" }, { "ddlMedia", "1" }, { "ddlStatus", "1" }, { "ddlUser", "1" }, { "ddlGather", "0" }, { "ddlOldStudent", "0" }, { "btnPost", "保 存" } });
            Assert.EndsWith("/Consultant/PotentialList.aspx", c.Url);
            // SQLite's || joins the name and course ID, so one string checks both changed fields.
            Assert.Equal("韩梅梅|2", site.Sql("select PotentialName || '|' || CourseID from Potential where PotentialID = " + id));
        }

        [Fact]
        public void Finding_a_prospect_offers_its_delete_only_to_staff_with_the_right()
        {
            site.Sql("insert into Potential (PotentialID, PotentialName, CourseID, CourseName, DateAndTime, Phone, StatusID, StatusName, UserID, TrueName, SchoolID, SchoolName, LastPostTime, InsertTime) values (21420001, '查找甲', 1, '英语', '2026-12-01', '13914200001', 1, '一般', 1, '系统管理员', 1, '总校', '2026-12-01', '2026-12-01')");
            // 咨询报名模块、只有“潜在学员登记”（9），没有“潜在学员删除”（7）
            site.Member("查找无删", 1, 0, 9);
            SiteClient c = new SiteClient(site);
            c.Login("查找无删", "pw1");
            c.Get("Consultant/FoundStu.aspx?Tel=13914200001");
            Assert.Contains("查找甲", c.Body);
            // "Delete$0" is the GridView delete command for the first row. Its absence means no
            // delete button was rendered.
            Assert.DoesNotContain("Delete$0", c.Body);
        }

        [Fact]
        public void Ticked_prospects_are_handed_from_the_list_to_another_consultant()
        {
            SiteClient c = Admin();
            c.Get("Admin/PostUser.aspx");
            // Makes a second user through the admin page, to receive the prospects.
            c.Post(new Dictionary<string, string> { { "tbxTrueName", "周顾问" }, { "tbxUserName", "zhougw" }, { "tbxPassword", "pw1" }, { "tbxPassword2", "pw1" }, { "ddlUserFace", "1.gif" }, { "tbxPhone", "13900000061" }, { "ddlSchool", "1" }, { "ddlLockState", "1" }, { "btnAdd", "提 交" } });
            long uid = (long)site.Sql("select UserID from Users where UserName = 'zhougw'");
            PostPotential(c, "赵一", "13800000061");
            PostPotential(c, "赵二", "13800000062");
            long a = (long)site.Sql("select PotentialID from Potential where PotentialName = '赵一'");
            long b = (long)site.Sql("select PotentialID from Potential where PotentialName = '赵二'");

            // 列表勾选两行，“转移”以跨页回发（连同 __PREVIOUSPAGE）把勾选的 PotentialID 交给 Move.aspx
            c.Get("Consultant/PotentialList.aspx");
            // Each list row has a checkbox named PotentialID whose value is the prospect's ID.
            Assert.Contains("name=\"PotentialID\" value='" + a + "'", c.Body);
            Assert.Contains("&quot;Move.aspx&quot;", c.Body);
            // The cross-page postback goes to Move.aspx without a redirect, so the client's Url is
            // changed by hand before posting. "a,b" is how ASP.NET joins several checked boxes of
            // one name.
            c.Url = c.Url.Replace("PotentialList.aspx", "Move.aspx");
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "hlkMove" }, { "PotentialID", a + "," + b } });
            c.Post(new Dictionary<string, string> { { "ddlUser", uid.ToString() }, { "btnPost", "转 移" } });
            // Both ticked rows move, and both carry the new consultant's name and ID.
            Assert.Contains("成功转移2条数据", c.Body);
            Assert.Equal(2L, site.Sql("select count(*) from Potential where TrueName = '周顾问' and UserID = " + uid));
        }

        [Fact]
        public void Desk_changes_the_order_of_the_public_resources_outside_their_mode()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Consultant/PublicPotentials.aspx");
            // 站点默认不是公共资源模式（PotentialMode 3）：改排序只记下排序，不以空的查询条件查询
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlOrderMode" }, { "ddlOrderMode", "1" } });
            // The page comes back with its form still rendered, not an error page.
            Assert.Contains("ddlOrderMode", c.Body);
        }

        [Fact]
        public void Consult_settings_add_media_and_course_and_a_status_sets_the_next_reply_date()
        {
            SiteClient c = Admin();
            c.Get("ConsultManage/Media.aspx");
            c.Post(new Dictionary<string, string> { { "tbxMediaName", "电视" }, { "btnAdd", "添 加" } });
            Assert.Contains("电视", c.Body);
            c.Get("ConsultManage/Course.aspx");
            c.Post(new Dictionary<string, string> { { "tbxCourseName", "美术" }, { "btnAdd", "添 加" } });
            Assert.Contains("美术", c.Body);

            // 新的客户状态“待定”，编辑为 3 天后回访
            c.Get("ConsultManage/Status.aspx");
            c.Post(new Dictionary<string, string> { { "tbxStatusName", "待定" }, { "btnAdd", "添 加" } });
            long sid = (long)site.Sql("select StatusID from Status where StatusName = '待定'");
            // The number of statuses ordered before the new one gives its zero-based grid row,
            // assuming the grid lists statuses by Orders. For example, five statuses before it
            // give row 5 and "Edit$5".
            int row = (int)(long)site.Sql("select count(*) from Status where Orders < (select Orders from Status where StatusID = " + sid + ")");
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$" + row } });
            // GridView row controls are named ctlNN with NN = row + 2, two digits, so row 0 is
            // "ctl02" and row 5 is "GridView1$ctl07$".
            string ctl = "GridView1$ctl" + (row + 2).ToString("00") + "$";
            // The row's first unnamed control, ctl00, is posted as the event target. That saves
            // the edited row with 3 reply days.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", ctl + "ctl00" }, { ctl + "tbxStatusName", "待定" }, { ctl + "tbxRemark", "考虑中" }, { ctl + "tbxNextReplyDays", "3" }, { ctl + "ddlLockState", "1" } });
            Assert.Equal(3L, Convert.ToInt64(site.Sql("select NextReplyDays from Status where StatusID = " + sid)));

            // 登记页列出新课程与媒体；回访时选“待定”，下次回访日期为三天后
            c.Get("Consultant/PostPotential.aspx");
            Assert.Contains(">美术<", c.Body);
            Assert.Contains(">电视<", c.Body);
            PostPotential(c, "韩梅梅", "13900000002");
            long id = (long)site.Sql("select PotentialID from Potential where PotentialName = '韩梅梅'");
            c.Get("Consultant/Reply.aspx?PotentialID=" + id);
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlStatus" }, { "ddlStatus", sid.ToString() }, { "ddlStatusReason", "0" } });
            // Choosing the new status fills the next reply date with today plus 3 days, in
            // yyyy-MM-dd form, inside a value attribute.
            Assert.Contains("value=\"" + DateTime.Now.Date.AddDays(3).ToString("yyyy-MM-dd"), c.Body);
        }

        [Fact]
        public void Built_in_customer_statuses_can_be_edited_but_not_deleted()
        {
            SiteClient c = Admin();
            c.Get("ConsultManage/Status.aspx");
            // 一般、无效、已报名（前三行）为程序所用：可编辑（回访天数、备注），不给删除
            Assert.Contains("Edit$2", c.Body);
            Assert.DoesNotContain("Delete$2", c.Body);
        }

        [Fact]
        public void Wallet_is_topped_up_at_the_desk_and_a_bill_is_paid_from_it()
        {
            long stu = NewStudent("王五");
            SiteClient c = Admin();
            c.Get("Register/StuPayment.aspx?StudentID=" + stu);
            // Payment type 1 adds 500 to a new student's wallet.
            c.Post(new Dictionary<string, string> { { "ddlPaymentType", "1" }, { "ddlPayMethod", "1" }, { "tbxPayMoney", "500" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "tbxRemark", "首次充值" }, { "btnPost", "保 存" } });
            Assert.Equal(500m, Convert.ToDecimal(site.Sql("select AvailableMoney from Student where StudentID = " + stu)));
            c.Get("Finance/StuPayment.aspx?StudentID=" + stu);
            Assert.Contains("首次充值", c.Body);

            // 退费（财务的钱包才有，前台的不列）须为负数：正数被拒，钱包不变
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "ddlPaymentType" }, { "ddlPaymentType", "2" } });
            // This post sends the pay method as text, not as an ID.
            c.Post(new Dictionary<string, string> { { "ddlPaymentType", "2" }, { "ddlPayMethod", "现金" }, { "tbxPayMoney", "100" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "保 存" } });
            // The rejection arrives URL-encoded in the redirect, and the wallet stays at 500.
            Assert.Contains("请输入负数。", HttpUtility.UrlDecode(c.Url));
            Assert.Equal(500m, Convert.ToDecimal(site.Sql("select AvailableMoney from Student where StudentID = " + stu)));

            // 300 元的账单，从钱包付清
            long bill = 2000000 + stu;
            site.Sql("insert into Bill (BillID, StudentID, StudentName, DateAndTime, Pay, Payables, Payed, PostSchoolID, PostSchoolName, UserID, TrueName, InsertTime) values (" + bill + ", " + stu + ", '王五', datetime('now'), 300, 300, 0, 1, '总校', 1, '系统管理员', datetime('now'))");
            c.Get("Register/GoPayment.aspx?StudentID=" + stu + "&BillID=" + bill);
            Assert.Contains("欠费：", c.Body);
            // Method 2 pays the bill in full from the wallet.
            c.Post(new Dictionary<string, string> { { "ddlPayMethod", "2" }, { "tbxPayMoney", "300" }, { "ddlPostSchool", "1" }, { "ddlUser", "1" }, { "btnPost", "收 款" } });
            Assert.Equal(300m, Convert.ToDecimal(site.Sql("select Payed from Bill where BillID = " + bill)));
            Assert.Equal(200m, Convert.ToDecimal(site.Sql("select AvailableMoney from Student where StudentID = " + stu)));
            // Traced: the bill shows 300 paid, the wallet drops from 500 to 200, and a type 5
            // payment of -300 records the withdrawal.
            Assert.Equal(-300m, Convert.ToDecimal(site.Sql("select PayMoney from Payment where BillID = " + bill + " and PaymentTypeID = 5")));
        }

        [Fact]
        public void Points_are_added_to_a_student()
        {
            long stu = NewStudent("赵六");
            SiteClient c = Admin();
            c.Get("Register/PointsManage.aspx?StudentID=" + stu);
            c.Post(new Dictionary<string, string> { { "tbxPoints", "20" }, { "tbxRemark", "按时出勤" }, { "btnPost", "增 加" } });
            Assert.Contains("按时出勤", c.Body);
            Assert.Contains("labPoints\">20<", c.Body);
            // A new student starts with no points, so one addition of 20 leaves exactly 20.
            Assert.Equal(20L, Convert.ToInt64(site.Sql("select Points from Student where StudentID = " + stu)));
        }

        [Fact]
        public void A_picture_is_uploaded_to_the_student_files()
        {
            long stu = NewStudent("孙七");
            SiteClient c = Admin();
            c.Get("Register/StuFiles.aspx?StudentID=" + stu);
            byte[] png;
            // A 2000-pixel-wide image is wider than the limit, so the upload must be scaled down.
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(2000, 100))
            using (MemoryStream ms = new MemoryStream())
            {
                b.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                png = ms.ToArray();
            }
            string body = PostFile(c, new Dictionary<string, string> { { "ddlSchool", "1" }, { "tbxFileName", "入学照片" }, { "btnPost", "上 传" } }, "FileUpload1", "a.png", "image/png", png);
            Assert.Contains("入学照片", body);

            string path = (string)site.Sql("select FilePath from StuFiles where StudentID = " + stu);
            // FilePath is appended to the source root to find the stored file on disk.
            string file = SiteFixture.Src() + path;
            try
            {
                // 图片按 ImageUpload 缩到 1440 宽以内再存
                using (System.Drawing.Image saved = System.Drawing.Image.FromFile(file))
                {
                    // The 2000-pixel width must come out at exactly 1440.
                    Assert.Equal(1440, saved.Width);
                }
                // 档案列表的“查看”下载所存的图片（ImageUpload 存为 JPEG）
                c.Get("Register/StuFileShow.aspx?id=" + site.Sql("select StuFileID from StuFiles where StudentID = " + stu));
                // "JFIF" is plain ASCII in a JPEG's header, so it survives reading the bytes as
                // text.
                Assert.Contains("JFIF", c.Body);
            }
            finally
            {
                // Deleted in finally so the upload never stays in the source tree, even when an
                // assertion fails.
                File.Delete(file);
            }
        }

        /// <summary>
        /// 以当前页面的隐藏字段加上 fields 回发，并上传一个文件（multipart/form-data）
        /// </summary>
        private static string PostFile(SiteClient c, Dictionary<string, string> fields, string fileField, string fileName, string contentType, byte[] content)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Collects only inputs written with type="hidden" first, as the page renders them.
            // Values are HTML-decoded, and a missing value becomes "".
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(c.Body, "<input type=\"hidden\"[^>]*>"))
            {
                System.Text.RegularExpressions.Match n = System.Text.RegularExpressions.Regex.Match(m.Value, "name=\"([^\"]+)\""), v = System.Text.RegularExpressions.Regex.Match(m.Value, "value=\"([^\"]*)\"");
                if (n.Success) form[n.Groups[1].Value] = v.Success ? HttpUtility.HtmlDecode(v.Groups[1].Value) : "";
            }
            // Given fields overwrite hidden ones of the same name.
            foreach (KeyValuePair<string, string> f in fields) form[f.Key] = f.Value;
            // A new GUID per request keeps the boundary from occurring in the parts.
            string boundary = "----" + Guid.NewGuid().ToString("N");
            MemoryStream body = new MemoryStream();
            foreach (KeyValuePair<string, string> f in form)
            {
                // Each text part is a boundary line, a Content-Disposition header, a blank line,
                // then the value and CRLF.
                byte[] b = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
                body.Write(b, 0, b.Length);
            }
            // The file part's header names the field, file name and type. The raw bytes follow
            // unencoded.
            byte[] h = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fileField + "\"; filename=\"" + fileName + "\"\r\nContent-Type: " + contentType + "\r\n\r\n");
            body.Write(h, 0, h.Length);
            body.Write(content, 0, content.Length);
            // The closing boundary, ending in "--", ends the body.
            byte[] e = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            body.Write(e, 0, e.Length);

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(c.Url);
            // Sharing the client's cookies sends the logged-in session with the upload.
            req.CookieContainer = c.Cookies;
            req.Method = "POST";
            req.ContentType = "multipart/form-data; boundary=" + boundary;
            // 180000 ms allows the upload up to three minutes.
            req.Timeout = 180000;
            byte[] all = body.ToArray();
            using (Stream s = req.GetRequestStream()) s.Write(all, 0, all.Length);
            using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
            using (StreamReader r = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
            {
                // Only the body is returned; c.Url and c.Body are left unchanged, so the caller
                // checks the returned string.
                return r.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// 查重比对姓名（Web.config 的 DupName）时只填姓名查重：本测试改好 Web.config 再启动自己的站点，测试后复原。
    /// </summary>
    [Collection("swq")]
    public class DupNameTests
    {
        [Fact]
        public void Duplicate_check_with_only_a_name_finds_the_prospect_of_that_name()
        {
            // WithConfig gets the Web.config text, adds the DupName key just before </appSettings>
            // and runs the lambda against its own site.
            ServiceTests.WithConfig(old => old.Replace("</appSettings>", "<add key=\"DupName\" value=\"true\" /></appSettings>"), site =>
            {
                site.Sql("insert into Potential (PotentialID, PotentialName, CourseID, CourseName, DateAndTime, Phone, StatusID, StatusName, UserID, TrueName, SchoolID, SchoolName, LastPostTime, InsertTime, ReCount) values (23310001, '查重同名', 1, '英语', datetime('now', 'localtime'), '13923310001', 1, '一般', 1, '系统管理员', 1, '总校', '2026-12-01', '2026-12-01', 0)");
                SiteClient c = new SiteClient(site);
                c.Login("admin", "admin");
                // 只填姓名，电话、邮箱、QQ 都空着，点“查 重”
                c.Get("Consultant/PostPotential.aspx");
                // Only the name and the button are posted; phone, e-mail and QQ are absent, so the
                // duplicate match can only come from the name.
                c.Post(new Dictionary<string, string> { { "tbxPotentialName", "查重同名" }, { "btnDetect", "查 重" } });
                Assert.Contains("发现重复信息，咨询1条", c.Body);
            });
        }
    }
}
