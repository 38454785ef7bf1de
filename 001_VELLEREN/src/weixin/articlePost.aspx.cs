/*
 * Adds or edits one wx_Article record. Without ArticleID in the query, the form starts blank with
 * a default order number and the post inserts under the classid from the query; with ArticleID,
 * the stored row fills the form and the post updates it. Which permission group and purview are
 * called depends on the class: the query's classid for new articles and the stored ClassID for
 * existing ones. checkHtml and HtmlEncode serve the page markup, and text that looks like markup
 * passes through unchanged.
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
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.weixin
{
    public partial class articlePost : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {            
            JScript.RegPath();
            if (!IsPostBack)
            {                
                if (string.IsNullOrEmpty(Request.QueryString["ArticleID"]))
                {
                    // The default order is one past the highest ArticleID; e.g. a highest
                    // ArticleID of 41 fills the box with 42, and the user can still change it.
                    tbxOrders.Text = (db.GetMaxID("wx_Article", "ArticleID") + 1).ToString();
                    if (string.IsNullOrEmpty(Request.QueryString["classid"]))
                    {
                        CallPurviewGroup(PurviewGroup.媒体管理权限);
                        CallPurview(Purviews.媒体_媒体管理员_微信基础设置);
                    }
                    else
                    {
                        CallPurviewGroup(PurviewGroup.老师工作台权限);
                        CallPurview(Purviews.教师_教师_查看我的班级);
                    }
                }
                else
                {
                    DataTable dt = db.wx_Article.GetArticle(int.Parse(Request.QueryString["ArticleID"]));
                    tbxArticleName.Text = dt.Rows[0]["ArticleName"].ToString();
                    tbxImage1.Text = dt.Rows[0]["PicUrl"].ToString();
                    swq.Web.Selected(ddlAction, dt.Rows[0]["Action"]);
                    tbxUrl1.Text = dt.Rows[0]["GotoUrl"].ToString();
                    tbxSummarize.Text = dt.Rows[0]["Description"].ToString();
                    tbxContent.Text = dt.Rows[0]["Content"].ToString();
                    tbxOrders.Text = dt.Rows[0]["Orders"].ToString();

                    // The DBNull test must come first: || stops there, so the (int) cast never
                    // sees a null ClassID. A null or 0 ClassID takes the same branch as a new
                    // article without classid.
                    if (dt.Rows[0]["ClassID"] == Convert.DBNull || (int)dt.Rows[0]["ClassID"] == 0)
                    {
                        CallPurviewGroup(PurviewGroup.媒体管理权限);
                        CallPurview(Purviews.媒体_媒体管理员_微信基础设置);
                    }
                    else
                    {
                        CallPurviewGroup(PurviewGroup.老师工作台权限);
                        CallPurview(Purviews.教师_教师_查看我的班级);
                    }
                }
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message msg = new Message();
            if (tbxArticleName.Text.Trim() == "")
            {
                msg.Add(Rs.Messages.请输入主题);
            }
            // Only an empty or whitespace-only title adds a message; CallValidate decides whether
            // anything is written.
            if (msg.CallValidate())
            {
                if (string.IsNullOrEmpty(Request.QueryString["ArticleID"]))
                {
                    // A new record takes its class from the query string and its author from the
                    // current user; the timestamp is passed as a string from cDateTime.Now.
                    db.wx_Article.InsertArticleTran(tbxArticleName.Text, swq.Tools.GetInt(Request.QueryString["classid"]), tbxImage1.Text, int.Parse(ddlAction.SelectedValue), tbxUrl1.Text, tbxSummarize.Text, tbxContent.Text, cDateTime.Now.ToString(), UserInfo.UserID, swq.Tools.GetInt(tbxOrders.Text));
                    swq.Web.Goto("ArticleList.aspx");
                }
                else
                {
                    // The update call receives no class id, so the class is not among the values
                    // sent. Unlike insert, it writes an Update log entry and then calls Goto with
                    // no target.
                    db.wx_Article.UpdateArticleTran(tbxArticleName.Text, tbxImage1.Text, int.Parse(ddlAction.SelectedValue), tbxUrl1.Text, tbxSummarize.Text, tbxContent.Text, cDateTime.Now.ToString(), UserInfo.UserID, swq.Tools.GetInt(tbxOrders.Text), int.Parse(Request.QueryString["ArticleID"]));
                    swq.Web.InsertSysLog(UserEvent.Update);
                    swq.Web.Goto();
                }
            }

        }
        /// <summary>
        /// The pattern needs a character on each side of a tag: "a&lt;b&gt;c" matches, while
        /// "&lt;b&gt;x&lt;/b&gt;" does not, because nothing precedes its first '&lt;' or follows
        /// its last '&gt;'.
        /// </summary>
        public bool checkHtml(string htmlStr)
        {
            //定义HTML匹配正则表达式
            string pattern = ".<[^>]+>.";
            return Regex.IsMatch(htmlStr, pattern);
        }

        /// <summary>
        /// Null gives an empty string. Otherwise the text is returned as is when checkHtml matches,
        /// and is passed to swq.Tools.HtmlEncode when it does not.
        /// </summary>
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
