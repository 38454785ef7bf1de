/*
 * Displays one article, chosen on the first request by the ArticleID query value. It first checks
 * that the article exists and, when it is tied to a class, that the student is in that class. The
 * content is written into litContent, and an article whose Action is "1" sends the browser to its
 * GotoUrl instead. HtmlEncode passes text that contains markup through unchanged and encodes plain
 * text.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;

namespace VELLEREN.Mobile.Student
{
    public class articleShow : autoStudentInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Literal litContent;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        public articleShow() { }
        protected void Page_Load(object sender, EventArgs e)
        {
            // 在此处放置用户代码以初始化页面
            if (!IsPostBack)
            {
                // A missing or empty ArticleID leaves the page blank, and a non-numeric one makes
                // int.Parse throw.
                if (string.IsNullOrEmpty(Request.QueryString["ArticleID"]))
                {
                }
                else
                {
                    DataTable dtAr = db.wx_Article.GetArticle(int.Parse(Request.QueryString["ArticleID"]));
                    if (dtAr == null || dtAr.Rows.Count == 0)
                    {
                        Message.Show("非法访问。", true);
                        return;
                    }
                    this.Title = dtAr.Rows[0]["ArticleName"].ToString();
                    string Action = dtAr.Rows[0]["Action"].ToString();
                    litContent.Text = dtAr.Rows[0]["Content"].ToString();
                    //限学员所属班级查询
                    if (dtAr.Rows[0]["ClassID"] != DBNull.Value && (int)dtAr.Rows[0]["ClassID"] > 0)
                    {
                        // A ClassID that is null or not above zero leaves the article open to
                        // every student; otherwise the student's class list must contain that id.
                        DataTable dtblStuClasses = db.StuClass.GetClasses(StuInfo.StudentID);
                        DataRow[] drows = dtblStuClasses.Select("ClassID=" + dtAr.Rows[0]["ClassID"]);
                        if (drows.Length == 0)
                        {
                            Message.Show("非法访问。", true);
                            return;
                        }
                    }
                    // The redirect comes after the class check, so a link article still requires
                    // class membership.
                    if (Action == "1")
                    {
                        Response.Redirect(dtAr.Rows[0]["GotoUrl"].ToString());
                    }
                }
            }

        }
        public bool checkHtml(string htmlStr)
        {
            // The pattern needs a character on each side of a tag. "a<b>c" matches, but "<b>x</b>"
            // does not, because nothing precedes the first tag and nothing follows the last one.
            string MatchVule = @".<[^>]+>.";
            return System.Text.RegularExpressions.Regex.IsMatch(htmlStr, MatchVule);
        }
        public string HtmlEncode(object code)
        {
            // A null value gives an empty string. Text judged to contain markup is returned as it
            // is, and everything else goes through swq.Tools.HtmlEncode.
            if (code == null) return "";
            else
            {
                string s = code.ToString();
                if (checkHtml(s))
                {
                    return s;
                }
                else return swq.Tools.HtmlEncode(s);
            }
        }
    }
}
