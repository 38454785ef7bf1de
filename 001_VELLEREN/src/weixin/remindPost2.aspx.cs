/*
 * Edits one stored reminder template, named by the remindID query value. On the first request, the
 * page fills the article list and builds the five keyword dropdowns from that reminder's
 * supported-variable text. When a remindID is present, it also splits each stored "word$color"
 * value to fill the text boxes, colors and selections. Posting joins the same fields back into
 * "word$color" strings, saves them, clears the "caWXRemind" cache entry, logs the update and
 * redirects. Bind must run before the stored keyword words are applied, because those words are
 * matched against the items Bind adds.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VELLEREN.weixin 
{
    public partial class remindPost2 : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, unlike the binding below.
            swq.JScript.RegPath();

            // Filling only on the first request matters because Bind appends items; running it on
            // a postback would add the keyword list a second time.
            if (!IsPostBack)
            {
                ddlArticle.DataSource = swq.Cache.Fill(db.wx_Article.GetArticle(0, UserInfo.UserID), " ");
                ddlArticle.DataTextField = "ArticleName";
                ddlArticle.DataValueField = "ArticleID";
                ddlArticle.DataBind();

                // Both branches call Bind. Without a remindID, Bind uses id 0, GetFieldRemark
                // returns "", and each keyword list gets just the two items " " and "".
                if (string.IsNullOrEmpty(Request.QueryString["remindID"]))
                {
                   Bind();
                }
                else
                {
                    Bind();
                    System.Data.DataTable dt = db.wx_Remind.GetRemind(int.Parse(Request.QueryString["remindID"]));
                    labRemind.Text = dt.Rows[0]["RemindName"].ToString();

                    // The text and each keyword column hold "word$color"; GetKeyword returns empty
                    // strings when a value has no '$'.
                    Keyword fk = GetKeyword(dt.Rows[0]["firstDATA"]);
                    Keyword rk = GetKeyword(dt.Rows[0]["remarkDATA"]);
                    tbxFirst.Text = fk.Word;
                    tbxFirstColor.Text = fk.Color;
                    // An empty color string from GetKeyword gives Color.Empty from FromHtml, so
                    // the box keeps its default background.
                    tbxFirstColor.BackColor = System.Drawing.ColorTranslator.FromHtml(fk.Color);
                    tbxRemark.Text = rk.Word;
                    tbxRemarkColor.Text = rk.Color;
                    tbxRemarkColor.BackColor = System.Drawing.ColorTranslator.FromHtml(rk.Color);

                    Keyword k1 = GetKeyword(dt.Rows[0]["Keyword1"]);
                    Keyword k2 = GetKeyword(dt.Rows[0]["Keyword2"]);
                    Keyword k3 = GetKeyword(dt.Rows[0]["Keyword3"]);
                    Keyword k4 = GetKeyword(dt.Rows[0]["Keyword4"]);
                    Keyword k5 = GetKeyword(dt.Rows[0]["Keyword5"]);

                    // The words stored here are checked against the placeholder names Bind added
                    // above.
                    swq.Web.Selected(ddlKeyword1, k1.Word);
                    swq.Web.Selected(ddlKeyword2, k2.Word);
                    swq.Web.Selected(ddlKeyword3, k3.Word);
                    swq.Web.Selected(ddlKeyword4, k4.Word);
                    swq.Web.Selected(ddlKeyword5, k5.Word);

                    tbxKeyword1Color.Text = k1.Color;
                    tbxKeyword2Color.Text = k2.Color;
                    tbxKeyword3Color.Text = k3.Color;
                    tbxKeyword4Color.Text = k4.Color;
                    tbxKeyword5Color.Text = k5.Color;

                    tbxKeyword1Color.BackColor = System.Drawing.ColorTranslator.FromHtml(k1.Color);
                    tbxKeyword2Color.BackColor = System.Drawing.ColorTranslator.FromHtml(k2.Color);
                    tbxKeyword3Color.BackColor = System.Drawing.ColorTranslator.FromHtml(k3.Color);
                    tbxKeyword4Color.BackColor = System.Drawing.ColorTranslator.FromHtml(k4.Color);
                    tbxKeyword5Color.BackColor = System.Drawing.ColorTranslator.FromHtml(k5.Color);

                    // The first-line hint and the remark hint show the same supported-variable
                    // text.
                    labRemark.Text = GetFieldRemark(int.Parse(Request.QueryString["remindID"]));
                    labFirst.Text = labRemark.Text;
                    swq.Web.Selected(ddlArticle, dt.Rows[0]["ArticleID"]);

                    // Any other id keeps the article row visible.
                    switch (int.Parse(Request.QueryString["remindID"]))
                    {
                        case 7:
                        case 13:
                        case 14:
                            //作业提醒还有课堂表现没有文章，使用默认模板内容
                            trArticle.Visible = false;
                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Splits on every '$' but keeps only the first two parts: "Hi$#FF0000" gives Word "Hi" and
        /// Color "#FF0000", while "a$b$c" gives Color "b". Null, DBNull or text without '$' yields
        /// two empty strings.
        /// </summary>
        public Keyword GetKeyword(object value)
        {
            Keyword k = new Keyword();
            if (value != DBNull.Value && value != null && value.ToString().Contains("$"))
            {
                string[] arr = value.ToString().Split('$');
                k.Word = arr[0].Trim();
                k.Color = arr[1].Trim();
            }
            return k;
        }

        /// <summary>
        /// Both fields start as "", so callers can assign them to Text or pass them to FromHtml
        /// without null checks.
        /// </summary>
        public class Keyword
        {
            public string Word = "";
            public string Color = "";
        }

        private void Bind()
        {
            // A missing remindID maps to 0, which has no case in GetFieldRemark and so yields "".
            int rid = string.IsNullOrEmpty(Request.QueryString["remindID"]) ? 0 : int.Parse(Request.QueryString["remindID"]);
            string str = GetFieldRemark(rid);

            // Drops the keyword1–keyword4 placeholders so they are not offered as choices. Only
            // placeholders written after a full-width or ideographic comma match.
            str = str.Replace("、{keyword1}", "").Replace("、{ keyword1}", "");
            // Each keyword needs both spellings because case 15's text puts a space after the
            // opening brace.
            str = str.Replace("、{keyword2}", "").Replace("、{ keyword2}", "");
            str = str.Replace("、{keyword3}", "").Replace("、{ keyword3}", "");
            str = str.Replace("、{keyword4}", "").Replace("、{ keyword4}", "");
            // Comma-led keyword placeholders are removed here only for keyword1–keyword4.
            str = str.Replace("，{keyword1}", "");
            str = str.Replace("，{keyword2}", "");
            str = str.Replace("，{keyword3}", "");
            str = str.Replace("，{keyword4}", "");

            // Turns the full-width and ideographic separators between braces into ';' so the text
            // can be split. The variant with a space runs first, so its space is not left behind.
            str = str.Replace("}、{ ", ";");
            // Example: "prefix{A}、{B}、{keyword1}。" loses "、{keyword1}" above, then becomes
            // "prefix{A;B}。" here, and "A;B" after the next two replacements.
            str = str.Replace("}、{", ";");
            str = str.Replace("}，{ ", ";");
            str = str.Replace("}，{", ";");

            // If a remark text uses another prefix or ending, those characters stay in the first
            // or last item.
            str = str.Replace("支持的变量{", "");
            str = str.Replace("}。", "");
            // Removes every space, including the one inside names such as "{ 学号}" from case 15, so
            // both spellings give the same item.
            str = str.Replace(" ", "");

            // The leading " ;" makes a blank first item, so a keyword can be left unset. On
            // posting, its SelectedValue trims to "", and the stored value becomes "$color".
            string[] arr = (" ;" + str).Split(';');
            foreach (string temp in arr)
            {
                ddlKeyword1.Items.Add(temp);
                ddlKeyword2.Items.Add(temp);
                ddlKeyword3.Items.Add(temp);
                ddlKeyword4.Items.Add(temp);
                ddlKeyword5.Items.Add(temp);
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message m = new Message();
            // Stops before anything is saved when validation fails.
            if (!m.CallValidate())
            {
                return;
            }   

            // Without a remindID nothing is saved and no redirect happens.
            if (string.IsNullOrEmpty(Request.QueryString["remindID"]))
            {
                
            }
            else
            {
                // Every value is written as "word$color", the form GetKeyword reads back. A '$'
                // typed into a word or color would move the split on the next load.
                db.wx_Remind.UpdateRemindTran(tbxFirst.Text.Trim() + "$" + tbxFirstColor.Text.Trim(),
                    tbxRemark.Text.Trim() + "$" + tbxRemarkColor.Text.Trim(),
                    ddlKeyword1.SelectedValue.Trim() + "$" + tbxKeyword1Color.Text.Trim(),
                    ddlKeyword2.SelectedValue.Trim() + "$" + tbxKeyword2Color.Text.Trim(),
                    ddlKeyword3.SelectedValue.Trim() + "$" + tbxKeyword3Color.Text.Trim(),
                    ddlKeyword4.SelectedValue.Trim() + "$" + tbxKeyword4Color.Text.Trim(),
                    ddlKeyword5.SelectedValue.Trim() + "$" + tbxKeyword5Color.Text.Trim(),
                    "",
                    int.Parse(ddlArticle.SelectedValue),
                    int.Parse(Request.QueryString["RemindID"]));

                // The cache entry is removed after the update, so a later read does not return the
                // old template.
                swq.Cache.RemoveCache("caWXRemind");
                swq.Web.InsertSysLog(UserEvent.Update);
                swq.Web.Goto();
            }
        }


        /// <summary>
        /// Maps a reminder id to the help text that lists its supported variables. Ids 1, 2 and
        /// 101–103 all load the Attend field set. Ids 10, 12 and 15 return fixed text, and any
        /// unlisted id returns "".
        /// </summary>
        public string GetFieldRemark(int rid)
        {
            switch (rid)
            {
                case 1://点到提醒
                case 101://到校提醒
                case 102://考勤异常提醒
                case 103://静校开关机提醒提醒
                    WXDataField mWXDataField1 = new WXDataField();
                    // Each case builds a fresh WXDataField, loads one data type with 0L, and
                    // returns its FiledRemark.
                    mWXDataField1.Load(WXDataField.DataType.Attend, 0L);
                    return mWXDataField1.FiledRemark;
                     
                case 2://课堂报班后确认提醒
                    WXDataField mWXDataField2 = new WXDataField();
                    mWXDataField2.Load(WXDataField.DataType.Attend, 0L);
                    return mWXDataField2.FiledRemark;

                case 3://新生提醒
                    WXDataField mWXDataField3 = new WXDataField();
                    mWXDataField3.Load(WXDataField.DataType.Student, 0L);
                    return mWXDataField3.FiledRemark;

                case 4://排课提醒
                    WXDataField mWXDataField4 = new WXDataField();
                    mWXDataField4.Load(WXDataField.DataType.StuClass, 0L);
                    return mWXDataField4.FiledRemark;

                case 5://收款提醒
                    WXDataField mWXDataField5 = new WXDataField();
                    mWXDataField5.Load(WXDataField.DataType.Payment, 0L);
                    return mWXDataField5.FiledRemark;

                case 6://消费提醒，欠费提醒
                    WXDataField mWXDataField6 = new WXDataField();
                    mWXDataField6.Load(WXDataField.DataType.Bill, 0L);
                    return mWXDataField6.FiledRemark;

                case 7://作业提醒
                    WXDataField mWXDataField7 = new WXDataField();
                    mWXDataField7.Load(WXDataField.DataType.HomeWork, 0L);
                    return mWXDataField7.FiledRemark;

                case 8://假期缴费提醒
                    WXDataField mWXDataField8 = new WXDataField();
                    mWXDataField8.Load(WXDataField.DataType.Holiday, 0L);
                    return mWXDataField8.FiledRemark;

                case 9://调课停课提醒
                    WXDataField mWXDataField9 = new WXDataField();
                    mWXDataField9.Load(WXDataField.DataType.ChangeLesson, 0L);
                    return mWXDataField9.FiledRemark;

                case 10://报班成功提醒
                    // Lists keyword1–keyword4, which Bind strips, so only the named variables
                    // remain as choices.
                    return "支持的变量{学号}、{姓名}、{别名}、{称呼}、{校区}、{可用金额}、{信用金额}、{消费金额}、{keyword1}、{keyword2}、{keyword3}、{keyword4}。";

                case 11://考试成绩提醒
                    WXDataField mWXDataField10 = new WXDataField();
                    mWXDataField10.Load(WXDataField.DataType.ClassReminder, 0L);
                    return mWXDataField10.FiledRemark;

                case 12://课时预警提醒
                    return "支持的变量{学号}、{姓名}、{别名}、{称呼}、{校区}、{可用金额}、{信用金额}、{消费金额}、{keyword1}、{keyword2}。";

                case 13://课堂表现提醒
                    WXDataField mWXDataField11 = new WXDataField();
                    mWXDataField11.Load(WXDataField.DataType.ClassPerformance, 0L);
                    return mWXDataField11.FiledRemark;

                case 14://课堂评价提醒
                    WXDataField mWXDataField12 = new WXDataField();
                    mWXDataField12.Load(WXDataField.DataType.WorksDisplay, 0L);
                    return mWXDataField12.FiledRemark;

                case 15://测试题约课提醒
                    // The space after each brace is removed later by Bind, which handles both
                    // spellings.
                    return "支持的变量{ 学号}、{ 姓名}、{ 别名}、{ 称呼}、{ 校区}、{ 可用金额}、{ 信用金额}、{ 消费金额}、{ keyword1}、{ keyword2}、{ keyword3}。";
                    

            }

            return "";
        }

        /// <summary>
        /// Calls Bind, whose items depend only on the query string's remindID, not on the changed
        /// selection.
        /// </summary>
        protected void ddlMsgType_SelectedIndexChanged(object sender, EventArgs e)
        {
            Bind();
        }
    }

}
