/*
 * Drives the personnel, SMS and reminder pages of a running site over HTTP, then checks the
 * outcome both in the rendered HTML and straight in the database through site.Sql. Every test
 * follows the same pattern: seed rows with SQL, fetch a page, post its form, and assert on Body or
 * on queried columns. Post takes no path, so each one relies on the page fetched by the Get before
 * it. The xUnit class fixture is one site shared by all tests here, so rows one test inserts
 * remain for the others. Titles and IDs therefore differ from test to test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 人事（员工录入）、短信（失败重发、事件短信设置）与系统提醒的页面，经 HTTP 访问启动的站点。
    /// </summary>
    public class SystemPagesTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// Shared across every test in the class, so its database accumulates the rows each test
        /// writes.
        /// </summary>
        private readonly SiteFixture site;

        public SystemPagesTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Each call builds a separate client and logs in again, which lets the last test hold two
        /// logins for the same account at once.
        /// </summary>
        private SiteClient Admin()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            return c;
        }

        [Fact]
        public void Employee_entered_on_the_personnel_page_is_stored_with_the_chosen_group()
        {
            SiteClient c = Admin();
            c.Get("Personnel/PostUser.aspx");
            // Adding group 1 must come before saving, because the save post sends no group field
            // and depends on the list this post builds.
            c.Post(new Dictionary<string, string> { { "lbxUserGroups", "1" }, { "btnAddUser", "< 加入" } });
            // The option value "0$1" is what later surfaces as the GroupUsers row with SchoolID 0
            // and UserGroupID 1 checked below.
            Assert.Contains("value=\"0$1\"", c.Body);
            c.Post(new Dictionary<string, string> { { "tbxTrueName", "王员工" }, { "rblSex", "0" }, { "tbxBirthday", "1990-01-02" }, { "tbxComeDate", "2020-03-04" },
                { "rblPluralist", "0" }, { "rblIsTeacher", "1" }, { "rblLockWeb", "0" }, { "ddlSchool", "1" }, { "ddlFingerState", "0" }, { "btnPost", "保 存" } });

            // The unboxing cast only works if the driver returns the key as a boxed long; a
            // different integer type would throw InvalidCastException.
            long uid = (long)site.Sql("select UserID from Users where TrueName = '王员工'");
            // Convert.ToInt64 accepts whatever integer type the IsTeacher column comes back as,
            // unlike the direct cast above.
            Assert.Equal(1L, Convert.ToInt64(site.Sql("select IsTeacher from Users where UserID = " + uid)));
            // Comparing 1L with the boxed count passes only when the count is also returned as a
            // long.
            Assert.Equal(1L, site.Sql("select count(*) from GroupUsers where UserGroupID = 1 and SchoolID = 0 and UserID = " + uid));
        }

        [Fact]
        public void Renamed_employee_is_renamed_in_the_classes_they_teach()
        {
            site.Sql("insert into Users (UserName, TrueName, Password, Sex, SchoolID, SchoolName, LockState) values ('', '李老师', 'x', 1, 1, '总校', 1)");
            // max(UserID) picks the row just inserted, which holds only while nothing else inserts
            // into Users at the same moment.
            long uid = (long)site.Sql("select max(UserID) from Users");
            site.Sql("insert into Class (ClassID, ClassName, CourseID, CourseName, TeacherID, TeacherName, SchoolID, SchoolName) values (2001, '书法班', 1, '书法', " + uid + ", '李老师', 1, '总校')");
            SiteClient c = Admin();
            // Passing UserID opens the existing employee for editing instead of creating a new
            // one.
            c.Get("Personnel/PostUser.aspx?UserID=" + uid);
            c.Post(new Dictionary<string, string> { { "tbxTrueName", "李明" }, { "rblSex", "1" }, { "tbxBirthday", "1980-01-02" }, { "tbxComeDate", "2020-03-04" },
                { "rblPluralist", "0" }, { "rblIsTeacher", "1" }, { "rblLockWeb", "0" }, { "ddlSchool", "1" }, { "ddlFingerState", "0" }, { "btnPost", "保 存" } });
            Assert.Equal("李明", site.Sql("select TrueName from Users where UserID = " + uid));
            // The class row was seeded with the old name and this teacher's ID, so the new name
            // appearing here shows the rename is carried over through TeacherID.
            Assert.Equal("李明", site.Sql("select TeacherName from Class where ClassID = 2001"));
        }

        [Fact]
        public void Failed_messages_of_the_user_go_back_to_the_sending_queue()
        {
            site.Sql("insert into SendLog (smsID, TargetNo, Content, Result, UserID, SchoolID, SendTime) values (7, '13900000071', '上课提醒', 0, 1, 1, '2026-12-01 10:00:00')");
            // This row belongs to UserID 99, while the first belongs to UserID 1; the test rests
            // on the admin login being user 1.
            site.Sql("insert into SendLog (smsID, TargetNo, Content, Result, UserID, SchoolID, SendTime) values (8, '13900000072', '他人的', 0, 99, 1, '2026-12-01 10:00:00')");
            SiteClient c = Admin();
            c.Get("SMS/Failure.aspx");
            Assert.Contains("13900000071", c.Body);
            // The failure list is limited to the logged-in user's own failed messages, so the
            // other user's number must not appear.
            Assert.DoesNotContain("13900000072", c.Body);
            c.Post(new Dictionary<string, string> { { "btnRetry", "全部重发" } });

            // Retrying removes the user's failed row from SendLog but leaves the other user's row
            // untouched, as the next assertion checks.
            Assert.Equal(0L, site.Sql("select count(*) from SendLog where TargetNo = '13900000071'"));
            Assert.Equal(1L, site.Sql("select count(*) from SendLog where TargetNo = '13900000072'"));
            // The retried number is expected to reappear on the sending-queue page.
            c.Get("SMS/sys_Sending_perform.aspx");
            Assert.Contains("13900000071", c.Body);
        }

        [Fact]
        public void Event_message_is_edited_in_the_grid()
        {
            SiteClient c = Admin();
            c.Get("SMS/sys_SendEvent.aspx");
            // The Edit$0 postback puts the first grid row into edit mode; without it the editor
            // fields posted next would not exist.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$0" } });
            // The ctl02 names address the first data row's editors, and the event target is a
            // control inside that row. The test expects that row to be SendEventID 1.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1$ctl02$ctl02" }, { "__EVENTARGUMENT", "" }, { "GridView1$ctl02$ctl00", "签到" },
                { "GridView1$ctl02$ddlLockState", "1" }, { "GridView1$ctl02$tbxContent", "{学员}已签到" }, { "GridView1$ctl02$ctl01", "0" }, { "ddlMBType", "0" } });

            Assert.Equal("{学员}已签到", site.Sql("select Content from SendEvent where SendEventID = 1"));
            Assert.Equal(1L, Convert.ToInt64(site.Sql("select LockState from SendEvent where SendEventID = 1")));
        }

        [Fact]
        public void Media_user_without_sms_management_is_refused_the_received_messages_and_the_sms_account()
        {
            site.Sql("insert into SmsReceive (Mobile, Msg, RepTime, ClientID, ClientName, UserID, App, DateAndTime) values ('13600003311', '家长来信', '2026-12-14 09:00:00', 1, '家长', 1, 0, '2026-12-14 09:00:00')");
            // 媒体用户（媒体部门，只有“查看发送失败的短信” 143）：接收的短信与短信帐户同发送成功、失败页一样要“手机短信管理”（136）
            site.Member("mtyh", 8, 13, 143);
            // A fresh client is used because this test logs in as the seeded member, not as admin.
            SiteClient c = new SiteClient(site);
            c.Login("mtyh", "pw1");
            c.Get("SMS/SmsReceive.aspx");
            // The decoded URL is included so the check passes whether the refusal is shown in the
            // page or carried in a redirect's query string.
            Assert.Contains("手机短信管理", HttpUtility.UrlDecode(c.Url) + c.Body);
            Assert.DoesNotContain("家长来信", c.Body);
            c.Get("SMS/sys_Account_perform.aspx");
            Assert.Contains("手机短信管理", HttpUtility.UrlDecode(c.Url) + c.Body);
            // The missing btnState control shows the account page's own form was not rendered.
            Assert.DoesNotContain("btnState", c.Body);
        }

        [Fact]
        public void Home_page_reminder_with_only_a_count_query_links_to_no_list()
        {
            // 首页提醒的链接看明细语句（ContentSql）：只有计数语句的提醒照样显示条数，但不链到没有语句可查的 User/Reminder.aspx
            SiteClient c = Admin();
            c.Get("Admin/PostReminder.aspx");
            c.Post(new Dictionary<string, string> { { "tbxTitle", "只计数" }, { "tbxMessage", "共{0}个用户" }, { "tbxCountSql$tbxHtmlEdit", "select count(*) from Users" },
                { "tbxContentSql$tbxHtmlEdit", "" }, { "ddlGroupAndUsers", "0" }, { "ddlAllow", "0" }, { "rblLockState", "1" }, { "btnSubmit", "提 交" } });
            object rid = site.Sql("select ReminderID from Reminder where Title = '只计数'");
            c.Get("frame/ReadMe.aspx");
            // The count is still shown, highlighted in red, although the reminder has no content
            // query.
            Assert.Contains("共<span style='color:red'>", c.Body);
            // rid is left as an object and concatenated as-is, so the string matches the
            // ReminderID the page would put into its link.
            Assert.DoesNotContain("Reminder.aspx?ReminderID=" + rid, c.Body);
        }

        [Fact]
        public void Setting_saved_under_the_lower_case_config_name_goes_into_the_sites_Web_config()
        {
            // 事件短信、微信设置等页写 "web.config"：应写回站点的 Web.config，不另建文件
            string dir = Path.Combine(Path.GetTempPath(), "cfg-" + Guid.NewGuid().ToString("N"));
            // The directory name comes from a new GUID in N format, so runs never share a
            // directory.
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "Web.config"), "<configuration><appSettings></appSettings></configuration>");
            // The path uses lower-case web.config while only Web.config exists. On a
            // case-sensitive file system a naive save would produce a second file.
            VELLEREN.WebConfig w = new VELLEREN.WebConfig(Path.Combine(dir, "web.config"));
            w.SetAppSettingsNode("smsEventMB", "1", "0");
            w.Save();
            // Exactly one file, the original Web.config, may be left in the directory after
            // saving.
            Assert.Equal(new[] { Path.Combine(dir, "Web.config") }, Directory.GetFiles(dir));
            Assert.Contains("smsEventMB", File.ReadAllText(Path.Combine(dir, "Web.config")));
        }

        [Fact]
        public void Reminder_defined_for_a_group_opens_with_its_query_for_a_member()
        {
            SiteClient c = Admin();
            c.Get("Admin/PostReminder.aspx");
            // Adding group 1 with ddlGroupAndUsers 0 yields the option value "0$1", which is then
            // stored in the reminder's GroupAndUsers column.
            c.Post(new Dictionary<string, string> { { "lbxGroupAndUsers", "1" }, { "ddlGroupAndUsers", "0" }, { "ddlAllow", "1" }, { "btnAdd", "< 加入" } });
            Assert.Contains("value=\"0$1\"", c.Body);
            c.Post(new Dictionary<string, string> { { "tbxTitle", "用户提醒" }, { "tbxMessage", "有用户" }, { "tbxCountSql$tbxHtmlEdit", "select count(*) from Users" },
                { "tbxContentSql$tbxHtmlEdit", "select UserName, TrueName from Users" }, { "ddlGroupAndUsers", "0" }, { "ddlAllow", "1" }, { "rblLockState", "1" }, { "btnSubmit", "提 交" } });

            long rid = (long)site.Sql("select ReminderID from Reminder where Title = '用户提醒'");
            Assert.Equal("0$1", site.Sql("select GroupAndUsers from Reminder where ReminderID = " + rid));
            c.Get("User/Reminder.aspx?ReminderID=" + rid);
            Assert.Contains("用户提醒", c.Body);
            // The admin, as a member of group 1, sees rows from the content query, which lists
            // users' names.
            Assert.Contains("系统管理员", c.Body);
        }

        [Fact]
        public void Reminder_list_exported_after_sorting_leaves_out_the_key_columns_it_hides()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (21830001, '提醒导出生', 1, '总校', 1, 1, '2026-12-03')");
            SiteClient c = Admin();
            c.Get("Admin/PostReminder.aspx");
            c.Post(new Dictionary<string, string> { { "tbxTitle", "导出提醒" }, { "tbxMessage", "有{0}人" }, { "tbxCountSql$tbxHtmlEdit", "select count(*) from Student" },
                { "tbxContentSql$tbxHtmlEdit", "select StudentID as 学号, StudentName as 姓名, StudentID as StudentKey0 from Student where StudentID = 21830001" },
                { "ddlGroupAndUsers", "0" }, { "ddlAllow", "0" }, { "rblLockState", "1" }, { "btnSubmit", "提 交" } });
            long rid = (long)site.Sql("select ReminderID from Reminder where Title = '导出提醒'");
            c.Get("User/Reminder.aspx?ReminderID=" + rid);
            // The sort postback runs first, so the export has to build its columns from the sorted
            // grid state and not from a fresh query.
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Sort$姓名" } });
            // 导出与表格一样不带隐藏的键列（StudentKey0 只供“学员控制面板”的链接）
            c.Post(new Dictionary<string, string> { { "btnExportExcel", "导出 Excel" } });
            // The export response replaces Body, so both checks read the exported content.
            Assert.Contains("提醒导出生", c.Body);
            Assert.DoesNotContain("StudentKey0", c.Body);
        }

        [Fact]
        public void Reminder_list_with_a_detail_key_shows_its_rows_with_the_detail_link()
        {
            site.Sql("insert into Student (StudentID, StudentName, SchoolID, SchoolName, StudentType, UserID, InsertTime) values (23540011, '提醒明细生', 1, '总校', 1, 1, '2026-12-03')");
            SiteClient c = Admin();
            c.Get("Admin/PostReminder.aspx");
            c.Post(new Dictionary<string, string> { { "tbxTitle", "明细提醒" }, { "tbxMessage", "有{0}人" }, { "tbxCountSql$tbxHtmlEdit", "select count(*) from Student" },
                { "tbxContentSql$tbxHtmlEdit", "select StudentName as 姓名, StudentID as ShowKey0 from Student where StudentID = 23540011" },
                { "ddlGroupAndUsers", "0" }, { "ddlAllow", "0" }, { "rblLockState", "1" }, { "btnSubmit", "提 交" } });
            long rid = (long)site.Sql("select ReminderID from Reminder where Title = '明细提醒'");
            // 提醒页的地址只带 ReminderID：“明细”链接按它生成
            c.Get("User/Reminder.aspx?ReminderID=" + rid);
            Assert.Contains("提醒明细生", c.Body);
            // The detail link carries the ShowKey0 value as a query parameter, HTML-encoded as
            // &amp; in the href.
            Assert.Contains("&amp;ShowKey0=23540011", c.Body);
        }

        [Fact]
        public void Reminder_list_exports_its_own_rows_after_another_reminder_is_opened()
        {
            SiteClient c = Admin();
            foreach (string t in new[] { "甲提醒", "乙提醒" })
            {
                c.Get("Admin/PostReminder.aspx");
                c.Post(new Dictionary<string, string> { { "tbxTitle", t }, { "tbxMessage", "有{0}人" }, { "tbxCountSql$tbxHtmlEdit", "select count(*) from Users" },
                    { "tbxContentSql$tbxHtmlEdit", "select '" + t + "行' as 内容 from Users where UserID = 1" }, { "ddlGroupAndUsers", "0" }, { "ddlAllow", "0" }, { "rblLockState", "1" }, { "btnSubmit", "提 交" } });
            }
            // 甲、乙两个提醒开在两个窗口（同一员工）：甲的导出仍是甲的结果
            c.Get("User/Reminder.aspx?ReminderID=" + site.Sql("select ReminderID from Reminder where Title = '甲提醒'"));
            // A second client opens reminder 乙 with the same account between c opening 甲 and
            // exporting it.
            Admin().Get("User/Reminder.aspx?ReminderID=" + site.Sql("select ReminderID from Reminder where Title = '乙提醒'"));
            // The export on c must still return 甲's rows, so the exported result cannot come from
            // state that a later page load for the same account overwrites.
            c.Post(new Dictionary<string, string> { { "btnExportExcel", "导出 Excel" } });
            Assert.Contains("甲提醒行", c.Body);
            Assert.DoesNotContain("乙提醒行", c.Body);
        }
    }
}
