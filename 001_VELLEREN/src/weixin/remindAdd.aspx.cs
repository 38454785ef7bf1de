/*
 * Edits one stored reminder template, identified by the remindID query value, as a first line, a
 * remark and five keyword slots. Each slot holds code text, a color and a chosen variable name.
 * The variable names come from the help text that GetFieldRemark returns for the ID, which Bind
 * splits into drop-down items. On first load the page fills those lists and, when an ID is given,
 * reads the saved row back into the controls. Posting joins each slot into a "$"-separated string
 * and writes all slots in one update call. A keyword drop-down change copies its choice, wrapped
 * in braces, into that slot's code box.
 */
using System;
using System.Web.UI.WebControls;

namespace VELLEREN.weixin
{
    public class remindPost : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label labRemind;
        protected System.Web.UI.WebControls.TextBox tbxFirst;
        protected System.Web.UI.WebControls.TextBox tbxFirstColor;
        protected System.Web.UI.WebControls.Label labFirst;
        protected System.Web.UI.WebControls.Label labCoder;
        protected System.Web.UI.WebControls.DropDownList ddlKeyword1;
        protected System.Web.UI.WebControls.TextBox tbxKeyword1Coder;
        protected System.Web.UI.WebControls.TextBox tbxKeyword1Color;
        protected System.Web.UI.WebControls.DropDownList ddlKeyword2;
        protected System.Web.UI.WebControls.TextBox tbxKeyword2Coder;
        protected System.Web.UI.WebControls.TextBox tbxKeyword2Color;
        protected System.Web.UI.WebControls.DropDownList ddlKeyword3;
        protected System.Web.UI.WebControls.TextBox tbxKeyword3Coder;
        protected System.Web.UI.WebControls.TextBox tbxKeyword3Color;
        protected System.Web.UI.WebControls.DropDownList ddlKeyword4;
        protected System.Web.UI.WebControls.TextBox tbxKeyword4Coder;
        protected System.Web.UI.WebControls.TextBox tbxKeyword4Color;
        protected System.Web.UI.WebControls.DropDownList ddlKeyword5;
        protected System.Web.UI.WebControls.TextBox tbxKeyword5Coder;
        protected System.Web.UI.WebControls.TextBox tbxKeyword5Color;
        protected System.Web.UI.WebControls.TextBox tbxRemark;
        protected System.Web.UI.WebControls.TextBox tbxRemarkColor;
        protected System.Web.UI.WebControls.Label labRemark;
        protected System.Web.UI.HtmlControls.HtmlTableRow trArticle;
        protected System.Web.UI.WebControls.DropDownList ddlArticle;
        protected System.Web.UI.WebControls.Button btnPost;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, before any control is filled.
            swq.JScript.RegPath();
            // The controls are filled only on the first GET, so the user's edits survive the
            // postbacks raised by the keyword drop-downs and the post button.
            if (!IsPostBack)
            {
                // The article list is bound before the saved reminder is read, so that the saved
                // ArticleID can be selected further down.
                ddlArticle.DataSource = swq.Cache.Fill(db.wx_Article.GetArticle(0, UserInfo.UserID), " ");
                ddlArticle.DataTextField = "ArticleName";
                ddlArticle.DataValueField = "ArticleID";
                ddlArticle.DataBind();

                // With no remindID, Bind gets an ID of 0 and the keyword lists hold only the blank
                // item and an empty item.
                if (string.IsNullOrEmpty(Request.QueryString["remindID"]))
                {
                    Bind();
                }
                else
                {
                    {
                        // Bind must come before the swq.Web.Selected calls below, because those
                        // look for the saved word among the items it adds.
                        Bind();
                        // int.Parse throws if remindID is not an integer, and dt.Rows[0] throws if
                        // the query returns no rows.
                        System.Data.DataTable dt = db.wx_Remind.GetRemind(int.Parse(Request.QueryString["remindID"]));
                        labRemind.Text = dt.Rows[0]["RemindName"].ToString();

                        //firstData
                        wxTools.Keyword fd = wxTools.GetKeyword(dt.Rows[0]["firstDATA"]);
                        wxTools.Keyword remarkData = wxTools.GetKeyword(dt.Rows[0]["remarkDATA"]);

                        tbxFirst.Text = fd.Coder;
                        tbxFirstColor.Text = fd.Color;
                        // ColorTranslator.FromHtml throws on text it cannot read as an HTML color,
                        // so a malformed saved color stops the page load.
                        tbxFirstColor.BackColor = System.Drawing.ColorTranslator.FromHtml(fd.Color);

                        tbxRemark.Text = remarkData.Coder;
                        tbxRemarkColor.Text = remarkData.Color;
                        tbxRemarkColor.BackColor = System.Drawing.ColorTranslator.FromHtml(remarkData.Color);


                        // The five keyword columns are read the same way as firstDATA and
                        // remarkDATA, each into its Coder, Color and Word parts.
                        wxTools.Keyword kw1 = wxTools.GetKeyword(dt.Rows[0]["Keyword1"]);
                        wxTools.Keyword kw2 = wxTools.GetKeyword(dt.Rows[0]["Keyword2"]);
                        wxTools.Keyword kw3 = wxTools.GetKeyword(dt.Rows[0]["Keyword3"]);
                        wxTools.Keyword kw4 = wxTools.GetKeyword(dt.Rows[0]["Keyword4"]);
                        wxTools.Keyword kw5 = wxTools.GetKeyword(dt.Rows[0]["Keyword5"]);

                        tbxKeyword1Coder.Text = kw1.Coder;
                        tbxKeyword2Coder.Text = kw2.Coder;
                        tbxKeyword3Coder.Text = kw3.Coder;
                        tbxKeyword4Coder.Text = kw4.Coder;
                        tbxKeyword5Coder.Text = kw5.Coder;

                        tbxKeyword1Color.Text = kw1.Color;
                        tbxKeyword2Color.Text = kw2.Color;
                        tbxKeyword3Color.Text = kw3.Color;
                        tbxKeyword4Color.Text = kw4.Color;
                        tbxKeyword5Color.Text = kw5.Color;

                        // Restores each saved variable name as the drop-down selection, which is
                        // only possible for names that Bind put into the list.
                        swq.Web.Selected(ddlKeyword1, kw1.Word);
                        swq.Web.Selected(ddlKeyword2, kw2.Word);
                        swq.Web.Selected(ddlKeyword3, kw3.Word);
                        swq.Web.Selected(ddlKeyword4, kw4.Word);
                        swq.Web.Selected(ddlKeyword5, kw5.Word);

                        tbxKeyword1Color.BackColor = System.Drawing.ColorTranslator.FromHtml(kw1.Color);
                        tbxKeyword2Color.BackColor = System.Drawing.ColorTranslator.FromHtml(kw2.Color);
                        tbxKeyword3Color.BackColor = System.Drawing.ColorTranslator.FromHtml(kw3.Color);
                        tbxKeyword4Color.BackColor = System.Drawing.ColorTranslator.FromHtml(kw4.Color);
                        tbxKeyword5Color.BackColor = System.Drawing.ColorTranslator.FromHtml(kw5.Color);

                        // The three labels all show the same raw help text from GetFieldRemark,
                        // unlike the split form that Bind uses for the lists.
                        labRemark.Text = GetFieldRemark(int.Parse(Request.QueryString["remindID"]));
                        labFirst.Text = labRemark.Text;
                        labCoder.Text = labRemark.Text;

                        swq.Web.Selected(ddlArticle, dt.Rows[0]["ArticleID"]);
                        // For IDs 7, 13 and 14 the article row is hidden, but ddlArticle still
                        // carries its selected value into the save.
                        switch (int.Parse(Request.QueryString["remindID"]))
                        {
                            case 7:
                            case 13:
                            case 14:
                                trArticle.Visible = false;
                                break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Turns the help text for the current ID into one variable name per item. It removes the
        /// prefix and suffix, turns the "}、{" and "}，{" joints into ";", drops spaces, then splits.
        /// For example, "支持的变量{A}、{B}。" becomes "A;B", and " ;A;B" gives the items " ", "A" and
        /// "B".
        /// </summary>
        private void Bind()
        {
            int rid;
            // TryParse leaves rid at 0 for a missing or non-numeric ID, so GetFieldRemark returns
            // "" and the split yields only " " and "".
            int.TryParse(Request.QueryString["remindID"], out rid);
            string tmp = GetFieldRemark(rid);

            // The keyword placeholders that follow a full-width comma are removed first, so they
            // never become items of their own.
            tmp = tmp.Replace("，{keyword1}", "");
            tmp = tmp.Replace("，{keyword2}", "");
            tmp = tmp.Replace("，{keyword3}", "");
            tmp = tmp.Replace("，{keyword4}", "");
            tmp = tmp.Replace("}，{ ", ";");
            tmp = tmp.Replace("}，{", ";");
            tmp = tmp.Replace("}、{", ";");
            tmp = tmp.Replace("支持的变量{", "");
            tmp = tmp.Replace("}。", "");
            // Spaces are removed last, so the spaced form of ID 15, such as "{ A}", ends up the
            // same as the unspaced forms.
            tmp = tmp.Replace(" ", "");

            // The leading " ;" makes the first item a single space, which gives each list an entry
            // that is not a real variable.
            string[] t = (" ;" + tmp).Split(';');
            foreach (string ss in t)
            {
                // Every drop-down receives the same items in the same order, so any variable can
                // be chosen for any slot.
                ddlKeyword1.Items.Add(ss);
                ddlKeyword2.Items.Add(ss);
                ddlKeyword3.Items.Add(ss);
                ddlKeyword4.Items.Add(ss);
                ddlKeyword5.Items.Add(ss);
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message msg = new Message();
            // Nothing is saved unless CallValidate returns true.
            if (msg.CallValidate())
            {
                // Saving happens only when a remindID is present. Without one the click does
                // nothing.
                if (string.IsNullOrEmpty(Request.QueryString["remindID"]))
                {
                }
                else
                {
                    // Each argument is joined as code text, "$", color, "$", then a third part.
                    // For the keywords the third part is the selected variable, and for the remark
                    // it is a fixed label. Trim removes outer spaces from each part before it is
                    // joined. For example, "{A}", "#FF0000" and "A" are stored as "{A}$#FF0000$A".
                    db.wx_Remind.UpdateRemindTran(
                        tbxFirst.Text.Trim() + "$" + tbxFirstColor.Text.Trim() + "$" ?? "",
                        tbxRemark.Text.Trim() + "$" + tbxRemarkColor.Text.Trim() + "$备注",
                        tbxKeyword1Coder.Text.Trim() + "$" + tbxKeyword1Color.Text.Trim() + "$" +
                        ddlKeyword1.SelectedValue.Trim(),
                        tbxKeyword2Coder.Text.Trim() + "$" + tbxKeyword2Color.Text.Trim() + "$" +
                        ddlKeyword2.SelectedValue.Trim(),
                        tbxKeyword3Coder.Text.Trim() + "$" + tbxKeyword3Color.Text.Trim() + "$" +
                        ddlKeyword3.SelectedValue.Trim(),
                        tbxKeyword4Coder.Text.Trim() + "$" + tbxKeyword4Color.Text.Trim() + "$" +
                        ddlKeyword4.SelectedValue.Trim(),
                        tbxKeyword5Coder.Text.Trim() + "$" + tbxKeyword5Color.Text.Trim() + "$" +
                        ddlKeyword5.SelectedValue.Trim(), "", int.Parse(ddlArticle.SelectedValue),
                        int.Parse(Request.QueryString["RemindID"]));
                    // After the update, the cached entry named caWXRemind is dropped, the change
                    // is logged as an update and the browser is redirected.
                    swq.Cache.RemoveCache("caWXRemind");
                    swq.Web.InsertSysLog(UserEvent.Update);
                    swq.Web.Goto();
                }
            }
        }


        /// <summary>
        /// Maps a reminder ID to the help text that lists its variables. Most IDs load this text
        /// through WXDataField.Load for a data type. IDs 1, 101, 102, 103 and 2 all use the Attend
        /// type, IDs 10 and 12 return the same literal text, and ID 15 returns a spaced form of
        /// that text. Any other ID returns "".
        /// </summary>
        public string GetFieldRemark(int rid)
        {
            switch (rid)
            {
                case 1:
                case 101:
                case 102:
                case 103:
                    WXDataField attend1 = new WXDataField();
                    attend1.Load(WXDataField.DataType.Attend, 0);
                    return attend1.FiledRemark;

                case 2:
                    WXDataField attend = new WXDataField();
                    attend.Load(WXDataField.DataType.Attend, 0);
                    return attend.FiledRemark;

                case 3:
                    WXDataField student = new WXDataField();
                    student.Load(WXDataField.DataType.Student, 0);
                    return student.FiledRemark;

                case 4:
                    WXDataField classremind = new WXDataField();
                    classremind.Load(WXDataField.DataType.StuClass, 0);
                    return classremind.FiledRemark;

                case 5:
                    WXDataField pay = new WXDataField();
                    pay.Load(WXDataField.DataType.Payment, 0);
                    return pay.FiledRemark;

                case 6:
                    WXDataField bill = new WXDataField();
                    bill.Load(WXDataField.DataType.Bill, 0);
                    return bill.FiledRemark;

                case 7:
                    WXDataField homework = new WXDataField();
                    homework.Load(WXDataField.DataType.HomeWork, 0);
                    return homework.FiledRemark;

                case 8:
                    WXDataField holiday = new WXDataField();
                    holiday.Load(WXDataField.DataType.Holiday, 0);
                    return holiday.FiledRemark;

                case 9:
                    WXDataField change_remind = new WXDataField();
                    change_remind.Load(WXDataField.DataType.ChangeLesson, 0);
                    return change_remind.FiledRemark;

                case 10:
                    return "支持的变量{学号}、{姓名}、{别名}、{称呼}、{校区}、{可用金额}、{信用金额}、{消费金额}。";

                case 11:
                    WXDataField classReminder = new WXDataField();
                    // Only this case calls Load with a third argument of 0.
                    classReminder.Load(WXDataField.DataType.ClassReminder, 0, 0);
                    return classReminder.FiledRemark;

                case 12:
                    return "支持的变量{学号}、{姓名}、{别名}、{称呼}、{校区}、{可用金额}、{信用金额}、{消费金额}。";

                case 13:
                    WXDataField ClassPerformance = new WXDataField();
                    ClassPerformance.Load(WXDataField.DataType.ClassPerformance, 0);
                    return ClassPerformance.FiledRemark;

                case 14:
                    WXDataField our_homework = new WXDataField();
                    our_homework.Load(WXDataField.DataType.WorksDisplay, 0);
                    return our_homework.FiledRemark;

                case 15:
                    return "支持的变量{ 学号}、{ 姓名}、{ 别名}、{ 称呼}、{ 校区}、{ 可用金额}、{ 信用金额}、{ 消费金额}。";
            }

            return "";
        }

        /// <summary>
        /// Rebuilds the keyword lists for the current remindID by calling Bind again.
        /// </summary>
        protected void ddlMsgType_SelectedIndexChanged(object sender, EventArgs e)
        {
            Bind();
        }

        /// <summary>
        /// One handler serves all five keyword drop-downs and picks the matching code box by the
        /// sender's ID. A choice of "A" writes "{A}", and the blank item writes "{ }".
        /// </summary>
        protected void ddlKeyword1_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddl = (DropDownList) sender;
            switch (ddl.ID)
            {
                case "ddlKeyword1":
                    tbxKeyword1Coder.Text = "{" + ddl.SelectedValue + "}";
                    break;
                case "ddlKeyword2":
                    tbxKeyword2Coder.Text = "{" + ddl.SelectedValue + "}";
                    break;
                case "ddlKeyword3":
                    tbxKeyword3Coder.Text = "{" + ddl.SelectedValue + "}";
                    break;
                case "ddlKeyword4":
                    tbxKeyword4Coder.Text = "{" + ddl.SelectedValue + "}";
                    break;
                case "ddlKeyword5":
                    tbxKeyword5Coder.Text = "{" + ddl.SelectedValue + "}";
                    break;
            }
        }
    }
}
