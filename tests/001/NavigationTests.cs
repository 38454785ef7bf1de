/*
 * Tests the site's navigation over HTTP, with one fixture-hosted site shared by every test in the
 * class. Each test creates users through the fixture, logs in with SiteClient, and pulls links out
 * of the returned HTML with regular expressions. It then requests each linked page and treats a
 * page holding the labMessage element as a refusal. Login must come first, because both the menu
 * and the trees are read from the pages of the signed-in session.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 侧边菜单（frame/UserLoginInfo，Menu 表）与各部门的树（frame/*Left.aspx），经 HTTP 访问启动的站点。
    /// </summary>
    public class NavigationTests : IClassFixture<SiteFixture>
    {
        private readonly SiteFixture site;

        /// <summary>
        /// xUnit passes in the single SiteFixture instance it creates for this class.
        /// </summary>
        public NavigationTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void Administrator_finds_entries_under_every_department_and_each_entry_opens()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            // Group 1 captures a department name and group 2 its inner list. Singleline lets the
            // lazy .*? cross newlines, and it stops at the first closing </ul></li>.
            MatchCollection groups = Regex.Matches(c.Body, "openmenu\\(this,''\\)\">([^<]+)</a>\\s*<ul class=\"mt-menu_two\"[^>]*>(.*?)</ul></li>", RegexOptions.Singleline);
            // The administrator's menu is expected to show nine department groups.
            Assert.Equal(9, groups.Count);
            // The sorted set drops URLs that appear in both the menu and a tree, so each page is
            // requested only once.
            SortedSet<string> urls = new SortedSet<string>();
            foreach (Match g in groups)
            {
                // Captures the path after ../ inside each entry's openmenu call.
                MatchCollection entries = Regex.Matches(g.Groups[2].Value, "openmenu\\(this, '\\.\\./([^']+)'\\)");
                Assert.True(entries.Count > 0, g.Groups[1].Value + " 下没有菜单项");
                foreach (Match e in entries) urls.Add(e.Groups[1].Value);
            }
            // 各部门的树指向同样的页面（考勤从课表选课，不直接打开要编号的点名页）
            foreach (string left in new[] { "Service", "Teacher", "Affairs", "Finance", "Storeroom", "Personnel", "SMS", "System" })
            {
                // Only hrefs naming an .aspx page are kept, together with any query string.
                foreach (Match m in Regex.Matches(c.Get("frame/" + left + "Left.aspx"), "href=\"\\.\\./([^\"]+\\.aspx[^\"]*)\""))
                {
                    // Decoding turns &amp; in a query string back into & before the URL is
                    // requested.
                    urls.Add(HttpUtility.HtmlDecode(m.Groups[1].Value));
                }
            }
            Assert.DoesNotContain("Class/Attend.aspx", urls);

            // 服务器错误时 Get 抛出；管理员有全部权限，也不应转到提示页
            foreach (string url in urls)
            {
                // After Get, Body holds that page, so a failure reports the page's content.
                Assert.False(c.Get(url).Contains("id=\"labMessage\""), url + "：" + c.Body);
            }
        }

        [Fact]
        public void A_user_holding_only_an_entrys_right_finds_the_entry_and_opens_it()
        {
            // 每个菜单项：用户组只有其部门与其 PurviewID（0 时只有部门）
            string[] rows = ((string)site.Sql("select group_concat(Url || ' ' || PurviewGroupID || ' ' || PurviewID, '|') from Menu where parentid > 0")).Split('|');
            for (int i = 0; i < rows.Length; i++)
            {
                string[] f = rows[i].Split(' ');
                // A distinct name per row keeps the users apart, and role 0 gives the user no
                // role.
                site.Member("menu" + i, int.Parse(f[1]), 0, int.Parse(f[2]));
                SiteClient c = new SiteClient(site);
                c.Login("menu" + i, "pw1");
                // The login page lists entries as quoted ../ paths inside openmenu calls.
                Assert.True(c.Body.Contains("'../" + f[0] + "'"), f[0] + " 不在菜单中");
                Assert.False(c.Get(f[0]).Contains("id=\"labMessage\""), f[0] + "：" + c.Body);
            }
        }

        [Fact]
        public void A_role_finds_in_its_department_tree_the_entries_its_rights_open()
        {
            // 部门树按角色留下节点（咨询报名：前台文员 2、顾问管理者 3；媒体：媒体用户 13、媒体管理员 14）
            var cases = new[]
            {
                new { Tree = "Service", Group = 1, Role = 2, Right = 14, Url = "Register/PostStudent.aspx" },
                new { Tree = "Service", Group = 1, Role = 3, Right = 38, Url = "ConsultManage/StuAllot.aspx" },
                new { Tree = "SMS", Group = 8, Role = 13, Right = 124, Url = "weixin/msglist.aspx?type=1" },
                new { Tree = "SMS", Group = 8, Role = 13, Right = 126, Url = "SMS/sys_Sending_perform.aspx" },
                new { Tree = "SMS", Group = 8, Role = 14, Right = 136, Url = "SMS/sys_Success_perform.aspx" }
            };
            foreach (var k in cases)
            {
                // Each case uses a different right, so deriving the user name from it keeps the
                // names unique.
                site.Member("tree" + k.Right, k.Group, k.Role, k.Right);
                // 部门树只在浏览器能执行脚本时按角色删节点
                SiteClient c = new SiteClient(site) { UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 5.1; en-US; rv:1.9.0.1) Gecko/2008070208 Firefox/3.0.1" };
                c.Login("tree" + k.Right, "pw1");
                Assert.Contains("href=\"../" + k.Url + "\"", c.Get("frame/" + k.Tree + "Left.aspx"));
                Assert.DoesNotContain("id=\"labMessage\"", c.Get(k.Url));
            }
        }

        [Fact]
        public void Academic_staff_open_the_class_list_from_the_class_node_of_their_tree()
        {
            // 教务（录入排课）：教务树的“班级”打开教务的班级列表，不是只给前台的报名班级
            site.Member("jwbj", 3, 0, 87);
            // 收起的“班级管理”之下的节点只在浏览器能执行脚本时输出
            SiteClient c = new SiteClient(site) { UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 5.1; en-US; rv:1.9.0.1) Gecko/2008070208 Firefox/3.0.1" };
            c.Login("jwbj", "pw1");
            // If no link has the text 班级, Groups[1].Value is empty and the next assertion fails.
            string url = Regex.Match(c.Get("frame/AffairsLeft.aspx"), "href=\"\\.\\./([^\"]+)\"[^>]*><span[^>]*>班级<").Groups[1].Value;
            Assert.NotEqual("", url);
            Assert.DoesNotContain("id=\"labMessage\"", c.Get(url));
        }
    }
}
