/*
 * Renders the reply text for one keyword rule. With a KeywordID in the query, it loads the rule
 * and shows either the rule's own Content or the Content of the article it links to; without one,
 * the literal is left as it is. The page class passes true to its base constructor.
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
    public partial class replyShow : VELLEREN.Web.UI.Page
    {
        public replyShow()
            : base(true)
        {
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (string.IsNullOrEmpty(Request.QueryString["KeywordID"]))
                {
                }
                else
                {
                    DataTable dt = db.wx_Keyword.GetKeyword(int.Parse(Request.QueryString["KeywordID"]));
                    int action = (int)dt.Rows[0]["Action"];
                    int articleid = (int)dt.Rows[0]["ArticleID"];

                    // Action 0 shows the rule's own text. Any other value shows the linked article
                    // instead; e.g. Action 1 with ArticleID 7 shows Rows[0].Content of article 7.
                    if (action == 0)
                        litContent.Text = dt.Rows[0]["Content"].ToString();
                    else
                        litContent.Text = db.wx_Article.GetArticle(articleid).Rows[0]["Content"].ToString();
                }
            }
        }
        /// <summary>
        /// A match needs a character before the tag's '&lt;' and another after its '&gt;', so text
        /// that both starts and ends with a tag is not treated as markup.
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
