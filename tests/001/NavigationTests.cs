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

        public NavigationTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void Administrator_finds_entries_under_every_department_and_each_entry_opens()
        {
            SiteClient c = new SiteClient(site);
            c.Login("admin", "admin");
            MatchCollection groups = Regex.Matches(c.Body, "openmenu\\(this,''\\)\">([^<]+)</a>\\s*<ul class=\"mt-menu_two\"[^>]*>(.*?)</ul></li>", RegexOptions.Singleline);
            Assert.Equal(9, groups.Count);
            SortedSet<string> urls = new SortedSet<string>();
            foreach (Match g in groups)
            {
                MatchCollection entries = Regex.Matches(g.Groups[2].Value, "openmenu\\(this, '\\.\\./([^']+)'\\)");
                Assert.True(entries.Count > 0, g.Groups[1].Value + " 下没有菜单项");
                foreach (Match e in entries) urls.Add(e.Groups[1].Value);
            }
            // 各部门的树指向同样的页面（考勤从课表选课，不直接打开要编号的点名页）
            foreach (string left in new[] { "Service", "Teacher", "Affairs", "Finance", "Storeroom", "Personnel", "SMS", "System" })
            {
                foreach (Match m in Regex.Matches(c.Get("frame/" + left + "Left.aspx"), "href=\"\\.\\./([^\"]+\\.aspx[^\"]*)\""))
                {
                    urls.Add(HttpUtility.HtmlDecode(m.Groups[1].Value));
                }
            }
            Assert.DoesNotContain("Class/Attend.aspx", urls);

            // 服务器错误时 Get 抛出；管理员有全部权限，也不应转到提示页
            foreach (string url in urls)
            {
                Assert.False(c.Get(url).Contains("id=\"labMessage\""), url + "：" + c.Body);
            }
        }

        [Fact]
        public void Consultants_tree_keeps_the_desk_node_and_drops_the_managers_node()
        {
            // 顾问组：权限组只有咨询报名（1），角色为顾问（1）与前台文员（2），没有顾问管理者（3）
            site.Sql("insert into Users (UserName, TrueName, Password, UserFace, SchoolID, SchoolName, LockState) values ('gwtree', '顾问树', '" + SiteClient.Md5("pw1") + "', '1.gif', 1, '总校', 1)");
            site.Sql("insert into UserGroup (UserGroupName, Purview, PurviewGroup, PurviewRole, UserCount, Remark, Orders) values ('顾问树组', '"
                + new System.Text.StringBuilder().Insert(0, "1|", 26) + "1', '1|0|0|0|0|0|0|0|0|0', '1|1|0|0|0|0|0|0|0|0|0|0|0|0|0|0', 1, '', 9)");
            site.Sql("insert into GroupUsers (UserGroupID, UserID, SchoolID) values ((select max(UserGroupID) from UserGroup), (select UserID from Users where UserName = 'gwtree'), 0)");
            SiteClient c = new SiteClient(site);
            // 树按角色删节点只在浏览器支持脚本时（Mono 的浏览器定义认 IE）
            c.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1)";
            c.Login("gwtree", "pw1");
            c.Get("frame/ServiceLeft.aspx");
            Assert.Contains("Register/PostStudent.aspx", c.Body);
            Assert.DoesNotContain("ConsultManage/StuAllot.aspx", c.Body);
        }
    }
}
