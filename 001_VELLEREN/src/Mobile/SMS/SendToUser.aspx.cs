/*
 * Sends a message to staff, either to the users ticked in cblUsers or to phone numbers typed into
 * tbxTargetNos. btnGoto_Click validates the targets, category and content, then routes the ticked
 * users by the ddlGangway value to PostApp, PostSMS or both, and groups the typed numbers into
 * queue rows itself. Every path writes rows through db.Sending, db.LocalMsg or db.App, using the
 * time from tbxDateAndTime and the current user's school. The handler adds up what was queued for
 * the final notice, and RandomDataLevel samples typed numbers to choose the level sent with them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.SMS
{
    public partial class SendToUser : m.autoUserInfo
    {
        /// <summary>
        /// Shared by all requests, so RandomDataLevel locks it around Next because Random is not
        /// thread-safe.
        /// </summary>
        private static readonly Random rd = new Random();

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurview(Purviews.短信_短信用户_发送短信给员工);
            tbxDateAndTime.Enabled = true;

            col_Header1.SelectedModule = User_Col.Module.jiaoliu;
            swq.JScript.CheckLen(tbxContent);
            if (!IsPostBack)
            {
                // After the configured gangway is preselected, its change handler is called
                // directly so the user level row matches it on first display.
                swq.Web.Selected(ddlGangway, swq.smsGangway);
                ddlGangway_SelectedIndexChanged(ddlGangway, new EventArgs());
                cblUsers.DataSource = swq.Cache.FillSchoolUsers(UserInfo, "", "");
                cblUsers.DataBind();
                DataTable dt = swq.Cache.Fill(db.SmsTemplate.GetSmsTemplate(), Rs.Strings.请选择);
                // The template with id 0 is listed by name alone. Every other template gets a
                // short preview from StrLen(content, 5) in brackets.
                foreach (DataRow dr in dt.Rows)
                {
                    if ((int)dr["SmsTemplateID"] == 0)
                    {
                        ddlSmsTemplate.Items.Add(new System.Web.UI.WebControls.ListItem(dr["SmsTemplateName"].ToString(),
                            dr["SmsTemplateID"].ToString()));
                    }
                    else
                    {
                        ddlSmsTemplate.Items.Add(new System.Web.UI.WebControls.ListItem(dr["SmsTemplateName"].ToString() + "(" +
                            swq.Tools.StrLen(dr["Content"].ToString(), 5) + ")", dr["SmsTemplateID"].ToString()));
                    }
                }
                // The time box starts at cDateTime.Now, and SetNowDateTime receives that text.
                // GetNowDateTime reads the box again for every queued row.
                tbxDateAndTime.Text = cDateTime.Now.ToString();
                SetNowDateTime(tbxDateAndTime.Text);

            }
        }

        protected void btnGoto_Click(object sender, EventArgs e)
        {
            Message Msg = new Message(true);
            Msg.Mobile = true;
            // Typed numbers alone are enough; a ticked user is required only when no numbers are
            // typed.
            if (tbxTargetNos.Text.Trim() == "")
            {
                if (cblUsers.SelectedItem == null)
                {
                    Msg.Add(Rs.Messages.请选择发送对象); ;
                }
            }
            // A level of 0 fails validation. Gangway 3 forces the level to 1, so it always passes
            // this check.
            if (ddlUserLevel.SelectedValue == "0")
            {
                Msg.Add("请选择类别！");
            }
            if (tbxContent.Text.Trim() == "")
            {
                Msg.Add(Rs.Messages.请输入内容);
            }
            else
            {
                // Any non-empty result from SMSIllegalChars is appended to the message and blocks
                // the send.
                string badWord = swq.Tools.SMSIllegalChars(tbxContent.Text.Trim());
                if (!string.IsNullOrEmpty(badWord)) Msg.Add("内容中有禁用词语：" + badWord);
            }
            // Variables in the content that are not system template variables are listed, each in
            // braces and joined with 、, such as {abc}、{def}. Any such variable blocks the send.
            List<string> variables = swq.Tools.GetNotTemplateVars(tbxContent.Text.Trim(), null,
                            swq.Tools.GetSystemTemplateVars());
            if (variables.Count > 0)
            {
                StringArr vars = new StringArr();
                vars.Quote = false;
                vars.SplitChar = '、';
                foreach (string name in variables)
                {
                    vars.Items.Add("{" + name + "}");
                }
                if (vars.Items.Count > 0)
                {
                    Msg.Add("内容中的变量" + vars.Ids + "不受支持。");
                }
            }
            if (Msg.CallValidate())
            {
                // Collects the ids of every ticked user; cbxAll can tick them all on an earlier
                // postback.
                StringID sid = new StringID();
                int SendCount = 0;
                for (int i = 0; i < cblUsers.Items.Count; i++)
                {
                    if (cblUsers.Items[i].Selected == true)
                    {
                        sid.Items.Add(Convert.ToInt32(cblUsers.Items[i].Value));
                    }
                }
                // SelectedItem is the first ticked item, so null means no user was ticked. Gangway
                // 1 posts to both app and SMS and counts both, 2 posts only SMS, 3 only app, and
                // any other value sends nothing to users.
                if (cblUsers.SelectedItem != null)
                {
                    switch (int.Parse(ddlGangway.SelectedValue))
                    {
                        case 1: SendCount += PostApp(sid);
                            SendCount += PostSMS(sid);
                            break;
                        case 2: SendCount += PostSMS(sid); 
                            break;
                        case 3: SendCount += PostApp(sid); 
                            break;
                    }
                }
                if (tbxTargetNos.Text.Trim() != "")
                {
                    // Spaces are stripped and blank lines collapsed, then the text is split on
                    // ASCII or full-width semicolons and commas and on line breaks.
                    string str = tbxTargetNos.Text.Trim();
                    str = Regex.Replace(str, " +", "");
                    str = Regex.Replace(str, @"\r\n[\s]*\r\n", "\r\n", RegexOptions.Singleline);
                    string[] phones = Regex.Split(str, ";|,|；|，|\r\n");
                    StringArr sa = new StringArr();
                    sa.SplitChar = ',';
                    foreach (string s in phones)
                    {
                        // A number is kept only if GetPhone returns it non-empty and shorter than
                        // 15 characters, and each number is kept once.
                        string p = swq.Tools.GetPhone(s.Trim());
                        if (p != "" && p.Length < 15)
                        {
                            if (!sa.Items.Contains(p)) sa.Items.Add(p);
                        }
                    }
                    phones = sa.Ids.Split(',');
                    // The count is taken after deduplication and is also sent with every row as
                    // the batch total.
                    SendCount += phones.Length;
                    // Three random numbers are sampled for their data level, and 5 stays unless
                    // all three samples are positive. Matching samples set that level, so 3,3,3
                    // gives 3. Otherwise any sample of 4 gives 4, as in 3,4,2, and anything else
                    // keeps 5, as in 3,2,1. A 0 from any sample stops the sampling and keeps 5.
                    int phoneLevel = 5;
                    int rand1 = RandomDataLevel(phones);
                    if (rand1 > 0)
                    {
                        int rand2 = RandomDataLevel(phones);
                        if (rand2 > 0)
                        {
                            int rand3 = RandomDataLevel(phones);
                            if (rand3 > 0)
                            {
                                if (rand1 == rand2 && rand1 == rand3)
                                {
                                    phoneLevel = rand1;
                                }
                                else
                                {
                                    // This test is true whenever any of the three samples is 4.
                                    if (!(rand1 != 4 && rand2 != 4) || rand3 == 4)
                                    {
                                        phoneLevel = 4;
                                    }
                                }
                            }
                        }
                    }
                    // When DTemplate holds for the content, each number gets its own row;
                    // otherwise the numbers are packed into comma-joined rows.
                    if (swq.Tools.DTemplate(tbxContent.Text.Trim()))
                    {
                        foreach (string str111 in phones)
                        {
                            // The school is the user's own when it is positive; otherwise it is
                            // read from the Users table by user id.
                            db.Sending.InsertSendingTran(0, "", str111.Trim(), tbxContent.Text, GetNowDateTime(tbxDateAndTime.Text),
                                phoneLevel, int.Parse(ddlUserLevel.SelectedValue), phones.Length, this.UserInfo.UserID, this.UserInfo.TrueName,
                                (UserInfo.SchoolID > 0 ? UserInfo.SchoolID : (int)VELLEREN.db.GetValue("Users", "SchoolID", "UserID", UserInfo.UserID)));
                        }
                    }
                    else
                    {
                        List<string> targetNosList = new List<string>();
                        StringArr targetIdSA = new StringArr();
                        targetIdSA.SplitChar = ',';
                        
                        // Numbers fill a group until it holds NumGroupCount items, then that group
                        // is saved and a new one started, and the last group is added after the
                        // loop. With NumGroupCount at 100, 250 numbers give rows of 100, 100 and
                        // 50.
                        foreach (var p in phones)
                        {
                            if (targetIdSA.Items.Count < swq.NumGroupCount)
                            {
                                targetIdSA.Items.Add(p);
                            }
                            else
                            {
                                targetNosList.Add(targetIdSA.Ids);
                                targetIdSA = new StringArr();
                                targetIdSA.SplitChar = ',';
                                targetIdSA.Items.Add(p);
                            }                            
                        }
                        targetNosList.Add(targetIdSA.Ids);
                        foreach (string s in targetNosList)
                        {
                            db.Sending.InsertSendingTran(0, "", s, tbxContent.Text, GetNowDateTime(tbxDateAndTime.Text),
                                phoneLevel, int.Parse(ddlUserLevel.SelectedValue), phones.Length, this.UserInfo.UserID, this.UserInfo.TrueName,
                                (UserInfo.SchoolID > 0 ? UserInfo.SchoolID : (int)VELLEREN.db.GetValue("Users", "SchoolID", "UserID", UserInfo.UserID)));
                        }
                    }

                }
                // The caExistSMS cache entry is dropped only when something was queued.
                if (SendCount > 0)
                {
                    swq.Cache.RemoveCache("caExistSMS");
                    Message.Show("成功提交到队列" + SendCount + "条。", true);
                }
                else
                {
                    Message.Show("未找到任何有效信息。", true);
                }
            }
        }

        /// <summary>
        /// Queues one app message for each user row returned for the ids, with content personalised
        /// by smsContent from that user's id, name, phone and school name. Each row is written
        /// through both InsertAppSendingTran and InsertLocalMsgTran and adds one to the count.
        /// </summary>
        private int PostApp(StringID sid)
        {
            int sendCount = 0;
            DataTable dt = db.Users.GetUsersMobileTel(sid.Ids);
            int SchoolID = (UserInfo.SchoolID > 0 ? UserInfo.SchoolID : (int)VELLEREN.db.GetValue("Users", "SchoolID", "UserID", UserInfo.UserID));
            foreach (DataRow dr in dt.Rows)
            {
                int uid = (int)dr["UserID"];
                string phone = swq.Tools.GetPhone(dr["MobileTel"].ToString().Trim());
                // SchoolName is optional in the result; without that column the school name is
                // empty.
                string schoolName = dt.Columns.Contains("SchoolName") ? dr["SchoolName"].ToString() : "";
                string content = swq.Tools.smsContent(tbxContent.Text, (int)dr["UserID"],
                    (string)dr["TrueName"], phone, schoolName);
                db.LocalMsg.InsertAppSendingTran((int)dr["UserID"],
                    (string)dr["TrueName"], 3, phone,
                    content, GetNowDateTime(tbxDateAndTime.Text), 2,
                    int.Parse(ddlUserLevel.SelectedValue), dt.Rows.Count,
                    this.UserInfo.UserID, this.UserInfo.TrueName, 3, SchoolID, 0);
                db.App.InsertLocalMsgTran((int)dr["UserID"],
                (string)dr["TrueName"], 3, UserInfo.UserID, UserInfo.TrueName, 3, cDateTime.Now.ToString(),content);

                sendCount++;
            }
            return sendCount;
        }

        private int PostSMS(StringID sid)
        {
            int sendCount = 0;
            DataTable dt = db.Users.GetUsersMobileTel(sid.Ids);
            // When DTemplate holds, each user with a non-empty MobileTel string gets a
            // personalised row. Otherwise the numbers are filtered and deduplicated like typed
            // ones and sent with the raw content in groups of NumGroupCount.
            if (swq.Tools.DTemplate(tbxContent.Text.Trim()))
            {
                int SchoolID = (UserInfo.SchoolID > 0 ? UserInfo.SchoolID : (int)VELLEREN.db.GetValue("Users", "SchoolID", "UserID", UserInfo.UserID));
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["MobileTel"] != DBNull.Value && dr["MobileTel"] is string && !string.IsNullOrEmpty((string)dr["MobileTel"]))
                    {
                        string phone = swq.Tools.GetPhone(dr["MobileTel"].ToString().Trim());
                        string schoolName = dt.Columns.Contains("SchoolName") ? dr["SchoolName"].ToString() : "";
                        string content = swq.Tools.smsContent(tbxContent.Text, (int)dr["UserID"],
                            (string)dr["TrueName"], phone, schoolName);
                        db.Sending.InsertSendingTran((int)dr["UserID"],
                            (string)dr["TrueName"], phone,
                            content, GetNowDateTime(tbxDateAndTime.Text), 2,
                            int.Parse(ddlUserLevel.SelectedValue), dt.Rows.Count,
                            this.UserInfo.UserID, this.UserInfo.TrueName, SchoolID);

                        sendCount++;
                    }
                }
            }
            else
            {
                StringArr phoneArr = new StringArr();
                phoneArr.SplitChar = ',';
                foreach (DataRow dr in dt.Rows)
                {
                    string phone = dr["MobileTel"] == DBNull.Value ? "" : (string)dr["MobileTel"];
                    phone = swq.Tools.GetPhone(phone.Trim());
                    if (phone.Length > 0 && phone.Length < 15)
                    {
                        if (!phoneArr.Items.Contains(phone)) phoneArr.Items.Add(phone);
                    }
                }
                // With no usable number, 0 is returned before any row is written.
                if (phoneArr.Items.Count == 0) return sendCount;
                string[] phones = phoneArr.Ids.Split(',');
                List<string> phonesList = new List<string>();
                StringArr targetIdSA = new StringArr();
                targetIdSA.SplitChar = ',';
                foreach (var p in phones)
                {
                    if (targetIdSA.Items.Count < swq.NumGroupCount)
                    {
                        targetIdSA.Items.Add(p);
                    }
                    else
                    {
                        phonesList.Add(targetIdSA.Ids);
                        targetIdSA = new StringArr();
                        targetIdSA.SplitChar = ',';
                        targetIdSA.Items.Add(p);
                    }                            
                }
                phonesList.Add(targetIdSA.Ids);
                foreach (string s in phonesList)
                {
                    // The school is looked up again for each group, using the same fallback as the
                    // other paths.
                    int SchoolID = (UserInfo.SchoolID > 0 ? UserInfo.SchoolID : (int)VELLEREN.db.GetValue("Users", "SchoolID", "UserID", UserInfo.UserID));
                    db.Sending.InsertSendingTran(0, "", s, tbxContent.Text, GetNowDateTime(tbxDateAndTime.Text),
                        2, int.Parse(ddlUserLevel.SelectedValue), dt.Rows.Count,
                        this.UserInfo.UserID, this.UserInfo.TrueName, 
                        SchoolID);
                    // Each group adds the number of phones it holds, so 250 numbers count as 250
                    // however they are grouped.
                    sendCount += s.Split(',').Length;
                }
            }
            return sendCount;
        }
        protected void ddlSmsTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {

            // Index 0 is the placeholder and leaves the content untouched. A real template
            // replaces the content and selects its stored user level.
            if (ddlSmsTemplate.SelectedIndex > 0)
            {
                DataTable dt = db.SmsTemplate.GetSmsTemplate(int.Parse(ddlSmsTemplate.SelectedValue));
                tbxContent.Text = dt.Rows[0]["Content"].ToString();
                swq.Web.Selected(ddlUserLevel, dt.Rows[0]["UserLevel"]);
            }
        }
        /// <summary>
        /// Returns the data level of one randomly chosen target, or 0 for a null or empty array or
        /// an empty chosen element. Next(0, Length) picks an index from 0 to Length − 1.
        /// </summary>
        public int RandomDataLevel(string[] targets)
        {
            if (targets == null || targets.Length == 0) return 0;
            int idx;
            lock (rd)
            {
                idx = rd.Next(0, targets.Length);
            }
            string t = targets[idx];
            if (!string.IsNullOrEmpty(t)) return VELLEREN.db.Sending.GetPhoneDataLevel(t);
            else return 0;
        }

        /// <summary>
        /// Ticks or unticks every user to match cbxAll.
        /// </summary>
        protected void cbxAll_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < cblUsers.Items.Count; i++)
            {
                cblUsers.Items[i].Selected = cbxAll.Checked;
            }
        }

        /// <summary>
        /// Gangway 3 fixes the level at 1 and hides and disables its row. Any other gangway resets
        /// the level to 0, so a new choice is needed before validation passes.
        /// </summary>
        protected void ddlGangway_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ddlGangway.SelectedValue == "3")
            {//APP专用
                ddlUserLevel.SelectedValue = "1";
                ddlUserLevel.Enabled = false;
                trUserLevel.Visible = false;
            }
            else
            {                                
                ddlUserLevel.SelectedValue = "0";
                ddlUserLevel.Enabled = true;
                trUserLevel.Visible = true;
            }
        }
}
}
