using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 财务菜单的页面经 HTTP 访问启动的站点：收款账户的添加与修改（Finance/Account）。
    /// </summary>
    public class AffairsPagesTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;

        public AffairsPagesTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void Account_is_added_then_edited_with_remark_and_lock_state()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            c.Get("Finance/Account.aspx");
            c.Post(new Dictionary<string, string> { { "tbxAccountName", "对公账户" }, { "btnAdd", "添 加" } });
            Assert.Contains("对公账户", c.Body);
            long id = (long)site.Sql("select AccountID from Account where AccountName = '对公账户'");

            // 进入该行的编辑状态（编辑列在名称之前，行号为名称之前的编辑链接数减一），改名、写备注并锁定
            int row = Regex.Matches(c.Body.Substring(0, c.Body.IndexOf("对公账户")), "Edit\\$\\d+").Count - 1;
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", "GridView1" }, { "__EVENTARGUMENT", "Edit$" + row } });
            Match edit = Regex.Match(c.Body, "__doPostBack\\(&#39;(GridView1\\$ctl\\d+)\\$(ctl\\d+)&#39;,&#39;&#39;\\)\">Update<");
            Assert.True(edit.Success);
            string prefix = edit.Groups[1].Value;
            MatchCollection boxes = Regex.Matches(c.Body, "type=\"text\" [^>]*name=\"(" + Regex.Escape(prefix) + "\\$ctl\\d+)\"");
            Assert.Equal(2, boxes.Count);
            c.Post(new Dictionary<string, string> { { "__EVENTTARGET", prefix + "$" + edit.Groups[2].Value }, { "__EVENTARGUMENT", "" }, { boxes[0].Groups[1].Value, "对公账户2" }, { boxes[1].Groups[1].Value, "工行" }, { prefix + "$ddlLockState", "0" } });
            Assert.Equal("对公账户2|工行|0", site.Sql("select AccountName || '|' || Remark || '|' || LockState from Account where AccountID = " + id));
        }
    }
}
