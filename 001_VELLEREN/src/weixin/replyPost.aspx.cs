/*
 * Adds or edits one wx_Keyword reply rule, which holds a keyword name, an Action, its own text
 * Content and a linked article chosen from a dropdown. Without KeywordID the form starts blank and
 * the post inserts; with it, the stored rule fills the form and the post updates it. A rule whose
 * KeywordID is 100 or less keeps its keyword name box disabled.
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
    public partial class replyPost : autoUserInfo
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.媒体管理权限);
            CallPurview(Purviews.媒体_媒体管理员_微信基础设置);
            JScript.RegPath();
            if (!IsPostBack)
            {
                // The article list is bound before the edit branch so that swq.Web.Selected can
                // find the stored ArticleID among its items. Its data source is what
                // swq.Cache.Fill returns for GetArticle(0, 0) and " ".
                ddlArticle.DataSource = swq.Cache.Fill(db.wx_Article.GetArticle(0, 0), " ");
                ddlArticle.DataBind();

                if (string.IsNullOrEmpty(Request.QueryString["KeywordID"]))
                {
                }
                else
                {
                    DataTable dt = db.wx_Keyword.GetKeyword(int.Parse(Request.QueryString["KeywordID"]));
                    tbxKeywordName.Text = dt.Rows[0]["KeywordName"].ToString();
                    swq.Web.Selected(ddlAction, dt.Rows[0]["Action"]);
                    swq.Web.Selected(ddlArticle, dt.Rows[0]["ArticleID"]);
                    tbxContent.Text = dt.Rows[0]["Content"].ToString();

                    //主页面内置的不可修改
                    if ((int)dt.Rows[0]["KeywordID"] <= 100)
                    {
                        tbxKeywordName.Enabled = false;
                    }
                }
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message msg = new Message();
            if (tbxKeywordName.Text.Trim() == "")
            {
                msg.Add(Rs.Messages.请输入主题);
            }
            // Name and content are both required, whatever Action is selected. Each empty field
            // adds its own message before CallValidate gates the save.
            if (tbxContent.Text.Trim() == "")
            {
                msg.Add(Rs.Messages.请输入内容);
            }
            if (msg.CallValidate())
            {
                if (string.IsNullOrEmpty(Request.QueryString["KeywordID"]))
                {
                    // Action and the article dropdown value are both read with int.Parse, which
                    // throws if the selected item's value is not numeric. Insert then goes to
                    // replyList.aspx without a log entry.
                    db.wx_Keyword.InsertKeywordTran(tbxKeywordName.Text, int.Parse(ddlAction.SelectedValue), int.Parse(ddlArticle.SelectedValue), tbxContent.Text, cDateTime.Now.ToString(), UserInfo.UserID);
                    swq.Web.Goto("replyList.aspx");
                }
                else
                {
                    // Update sends the same fields plus the KeywordID from the query, logs an
                    // Update event and returns with Goto().
                    db.wx_Keyword.UpdateKeywordTran(tbxKeywordName.Text, int.Parse(ddlAction.SelectedValue), int.Parse(ddlArticle.SelectedValue.ToString()), tbxContent.Text, cDateTime.Now.ToString(), UserInfo.UserID, int.Parse(Request.QueryString["KeywordID"]));
                    swq.Web.InsertSysLog(UserEvent.Update);
                    swq.Web.Goto();
                }
            }

        }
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
