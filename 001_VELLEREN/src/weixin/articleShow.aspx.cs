/*
 * Shows one article to a visitor. The ArticleID query value selects the row, the page title
 * becomes the article name, and the stored Content goes into the literal. An article whose Action
 * is 1 sends the browser to its GotoUrl instead, and a missing row shows a message and stops.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text.RegularExpressions;
using static VELLEREN.swq;
using VELLEREN;

namespace VELLEREN.weixin
{
    public partial class articleShow :m.staticUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // int.Parse throws when ArticleID is absent or not a number, so that case never
                // reaches the empty-table check below.
                DataTable dt = db.wx_Article.GetArticle(int.Parse(Request.QueryString["ArticleID"]));
                if (dt == null || dt.Rows.Count == 0)
                {
                    Message.Show("非法访问。", true);
                    return;
                }
                Title = dt.Rows[0]["ArticleName"].ToString();
                string chu = dt.Rows[0]["Action"].ToString();
                if (chu == "1")
                {
                    // Response.Redirect with one argument ends the response, so litContent is not
                    // set for link-type articles.
                    Response.Redirect(dt.Rows[0]["GotoUrl"].ToString());
                }
                litContent.Text = dt.Rows[0]["Content"].ToString();
            }
        }

        /// <summary>
        /// A string counts as markup only when it has a character before a tag's '&lt;' and another
        /// after its '&gt;', the same test the editor pages use.
        /// </summary>
        public bool checkHtml(string htmlStr)
        {
            //定义HTML匹配正则表达式
            string pattern = ".<[^>]+>.";
            return Regex.IsMatch(htmlStr, pattern);
        }

        public string HtmlEncode(object code)
        {
            if (code == null)
                return "";
            string val = code.ToString();
            if (checkHtml(val))
            {
                return val;
            }
            else
                return swq.Tools.HtmlEncode(val);
        }
    }
}
