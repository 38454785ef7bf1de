/*
 * Queues an SMS or app message for every row of a recipient table. Page_Load loads the table from
 * a file named in a session entry or, for action=attend, from db.Attend.GetAttends. It saves the
 * table through Data2File under the name kept in ViewState["fileName"] and sets ViewState["isstu"]
 * when a Rs.Strings.学号 column exists. Postbacks and row deletes reload the table from that file.
 * btnPost_Click sends student tables through swq.MsgTools. For other tables it inserts into
 * db.Sending, one row per phone when the text has template variables and grouped phone lists when
 * it does not.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;

using System.Text.RegularExpressions;
using VELLEREN.smsInterface;
using System.Data.SqlClient;
using System.Data.OleDb;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.SMS
{
    public class SendHighToStudent : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected GridView GridView1;
        protected System.Web.UI.HtmlControls.HtmlTableRow trmobiletel;
        protected DropDownList ddlClientMobileTelField;
        protected System.Web.UI.HtmlControls.HtmlTableRow trclientid;
        protected DropDownList ddlClientIDField;
        protected System.Web.UI.HtmlControls.HtmlTableRow trclientname;
        protected DropDownList ddlClientNameField;
        protected TextBox tbxContent;
        protected DropDownList ddlUserLevel;
        protected CompareValidator _ddlUserLevel;

        protected DropDownList ddlSmsTemplate;
        protected DropDownList ddlGangway;
        protected System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected System.Web.UI.WebControls.Button btnPost;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The purview check runs on every request, before the recipient table is loaded.
            CallPurview(Purviews.短信_短信用户_发送短信给学员);
            swq.JScript.CheckLen(tbxContent);
            if (!IsPostBack)
            {
                // The session value is used only when it is a string, and it is cleared below. A
                // later load without a new search therefore takes the query-string branch.
                if (Session["Search" + swq.Partition] is string)
                {
                    string fileName = (string)Session["Search" + swq.Partition];
                    DataSet ds = Data2File.Read(fileName);
                    // Returning here leaves Page_Load entirely, so the template list, the send
                    // time and the channel lock below are not set up.
                    if (ds == null) return;
                    DataTable dt = ds.Tables[0];
                    // ShowKey is removed and the file is rewritten, so postback reads and the
                    // column lists built below both leave it out.
                    if (dt.Columns.Contains("ShowKey"))
                    {
                        dt.Columns.Remove("ShowKey");
                        Data2File.Write(ds, fileName);
                    }

                    ViewState["fileName"] = fileName;
                    Session["Search" + swq.Partition] = null;
                    GridView1.DataSource = dt;
                    GridView1.DataBind();

                    // al starts with a placeholder, so index 0 of each column dropdown means no
                    // choice; btnPost_Click tests SelectedIndex against this.
                    ArrayList al = new ArrayList();
                    al.Add(Rs.Strings.请选择);
                    foreach (DataColumn dc in dt.Columns)
                    {
                        al.Add(dc.ColumnName);
                    }
                    // A Rs.Strings.学号 column marks a student table. The three column-picker rows
                    // are hidden because the student path finds recipients by that column.
                    if (al.Contains(Rs.Strings.学号))
                    {
                        ViewState["isstu"] = true;
                        trclientid.Visible = false;
                        trclientname.Visible = false;
                        trmobiletel.Visible = false;
                    }
                    else
                    {
                        ViewState["isstu"] = false;
                        trclientid.Visible = true;
                        trclientname.Visible = true;
                        trmobiletel.Visible = true;

                        ddlClientMobileTelField.DataSource = al;
                        ddlClientMobileTelField.DataBind();
                        // The ID and name lists get a blank first entry because those columns are
                        // optional. This change must come after the phone list is bound, since all
                        // three lists share al.
                        al[0] = " ";
                        ddlClientIDField.DataSource = al;
                        ddlClientIDField.DataBind();
                        ddlClientNameField.DataSource = al;
                        ddlClientNameField.DataBind();
                        swq.Web.Selected(ddlClientIDField, Rs.Strings.学号);
                    }
                }
                else
                {
                    DataTable dt = null;
                    // Without a search file, StuClassID is required. Only action=attend loads
                    // data; any other action shows nothing.
                    if (!string.IsNullOrEmpty(Request["StuClassID"]))
                    {
                        switch (Request["action"])
                        {
                            case "attend":
                                // int.Parse throws if LessonTimeID is missing or not numeric.
                                dt = db.Attend.GetAttends(int.Parse(Request["LessonTimeID"]), Request["StuClassID"]);
                                if (dt.Columns.Contains(Rs.Strings.学号))
                                {
                                    ViewState["isstu"] = true;
                                    trclientid.Visible = false;
                                    trclientname.Visible = false;
                                    trmobiletel.Visible = false;
                                    ViewState["DataLevel"] = DataLevel.正式学员;
                                    // The file name depends only on the user ID, so a later
                                    // attendance load by the same user overwrites it.
                                    string fileName = "ds_attend_" + UserInfo.UserID + ".tmp";
                                    ViewState["fileName"] = fileName;
                                    // The table's DataSet is written so that postbacks can read
                                    // the table back as ds.Tables[0].
                                    Data2File.Write(dt.DataSet, fileName);
                                    GridView1.DataSource = dt;
                                    GridView1.DataBind();
                                    // The default text uses {…} variables. btnPost_Click rejects
                                    // any variable that is neither a column of the table nor
                                    // returned by swq.Tools.GetSystemTemplateVars.
                                    tbxContent.Text = "{姓名}同学，今天的家庭作业是{家庭作业}，您的剩余课时{剩余课时}，到期时间{到期时间}，课堂表现：{课堂表现}。";
                                }
                                break;
                        }


                    }
                    else
                    {
                        Message.Show("缺少参数！");
                    }
                }
                //短信模板。
                DataTable dt1 = swq.Cache.Fill(db.SmsTemplate.GetSmsTemplate(), Rs.Strings.请选择);
                foreach (DataRow dr in dt1.Rows)
                {
                    // Templates with ID 0 show only their name. The others get their name plus a
                    // short Content preview from swq.Tools.StrLen(…, 5).
                    if ((int)dr["SmsTemplateID"] == 0)
                    {
                        ddlSmsTemplate.Items.Add(new ListItem(dr["SmsTemplateName"].ToString(), dr["SmsTemplateID"].ToString()));
                    }
                    else
                    {
                        ddlSmsTemplate.Items.Add(new ListItem(dr["SmsTemplateName"].ToString() + "(" + swq.Tools.StrLen(dr["Content"].ToString(), 5) + ")", dr["SmsTemplateID"].ToString()));
                    }
                }

                // The current time fills the send-time box; btnPost_Click reads the send time back
                // through GetNowDateTime with the box's text.
                tbxDateAndTime.Text = cDateTime.Now.ToString();
                SetNowDateTime(tbxDateAndTime.Text);
                swq.Web.Selected(ddlGangway, swq.smsGangway);
            }
            else
            {
                // Only the file name is kept in ViewState, so the grid is rebuilt from the stored
                // file on every postback.
                DataSet ds = Data2File.Read((string)ViewState["fileName"]);
                DataTable dt = ds.Tables[0];
                GridView1.DataSource = dt;
                GridView1.DataBind();
            }
            // This runs on every request. Non-student tables are fixed to channel value 2, which
            // btnPost_Click handles as SMS only.
            if (!(bool)ViewState["isstu"])
            {
                ddlGangway.SelectedValue = "2";
                ddlGangway.Enabled = false;
            }
        }

        /// <summary>
        /// Shared checks collect in message and decide whether anything is sent; a second Message,
        /// si, then holds the checks for the chosen path.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message message = new Message();
            // Value 0 is the unselected category; the same dropdown value is later parsed as the
            // user level.
            if (ddlUserLevel.SelectedValue == "0")
            {
                message.Add("请选择类别！");
            }

            if (tbxContent.Text.Trim() == "")
            {
                message.Add(Rs.Messages.请输入内容);
            }
            else
            {
                // SMSIllegalChars returns the banned words it finds, and any non-empty result
                // blocks sending.
                string illegalCharacters = swq.Tools.SMSIllegalChars(tbxContent.Text.Trim());
                if (!string.IsNullOrEmpty(illegalCharacters))
                {
                    message.Add("内容中有禁用词语：" + illegalCharacters);
                }
            }

            DataSet ds = Data2File.Read((string)ViewState["fileName"]);
            if (ds == null)
            {
                message.Add("数据源无效。");
            }
            // Tables.Count is checked so that an empty DataSet gives the same message instead of
            // an index error.
            DataTable dt = (ds == null || ds.Tables.Count == 0) ? null : ds.Tables[0];
            if (dt == null)
            {
                message.Add("数据源无效。");
            }

            // With no table the variable check is skipped. Otherwise every name that
            // GetNotTemplateVars returns is listed back as {name}, joined with '、'.
            List<string> notDataFieldVars = (dt == null) ? new List<string>() : swq.Tools.GetNotTemplateVars(tbxContent.Text.Trim(), dt.Columns, swq.Tools.GetSystemTemplateVars());
            if (notDataFieldVars.Count > 0)
            {
                StringArr problemvars = new StringArr();
                problemvars.Quote = false;
                problemvars.SplitChar = '、';
                foreach (string nf in notDataFieldVars)
                {
                    problemvars.Items.Add("{" + nf + "}");
                }
                if (problemvars.Items.Count > 0)
                {
                    message.Add("内容中的变量" + problemvars.Ids + "不受支持。");
                }
            }


            if (message.CallValidate())
            {
                Message si = new Message();
                /**************成批**********/
                if ((bool)ViewState["isstu"])
                {
                    // The student ID column must be Int32 because the loop below unboxes each
                    // value with (int).
                    if (!(ds.Tables[0].Columns[Rs.Strings.学号].DataType == typeof(System.Int32)))
                    {
                        si.Add("学号列数据类型不准确。");
                    }
                    if (tbxContent.Text.Trim() == "")
                    {
                        si.Add(Rs.Messages.请输入内容);
                    }
                    if (si.CallValidate())
                    {
                        StringID studentIDs = new StringID();
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            // Repeated student IDs are added once, so rows with IDs 5, 7, 5 give
                            // Items 5 and 7.
                            if (!studentIDs.Items.Contains((int)dr[Rs.Strings.学号])) studentIDs.Items.Add((int)dr[Rs.Strings.学号]);
                        }

                        DataTable dt1 = db.SMSDataSet.GetStudents(studentIDs.Ids);
                        // StudentID is made the key of the looked-up student rows before both
                        // tables go to swq.MsgTools.
                        dt1.PrimaryKey = new DataColumn[] { dt1.Columns["StudentID"] };

                        { //短信
                            string msgcontent = tbxContent.Text.Trim();
                            string beginTime = GetNowDateTime(tbxDateAndTime.Text);
                            int userlevel = int.Parse(ddlUserLevel.SelectedValue);
                            int num = 0;

                            // Channel 1 posts to the app and by SMS and adds both counts, 2 posts
                            // SMS only, and 3 posts to the app only. vSMS runs only where SMS is
                            // sent. Any other value sends nothing and reports 0.
                            switch (int.Parse(ddlGangway.SelectedValue))
                            {
                                case 1:
                                    // 短信、软件。
                                    vSMS();
                                    num += swq.MsgTools.PostApp(UserInfo, msgcontent, beginTime, userlevel, ds.Tables[0], dt1);
                                    num += swq.MsgTools.PostSMS(UserInfo, msgcontent, beginTime, userlevel, ds.Tables[0], dt1); break;
                                case 2:
                                    // 短信
                                    vSMS();
                                    num += swq.MsgTools.PostSMS(UserInfo, msgcontent, beginTime, userlevel, ds.Tables[0], dt1); break;
                                case 3:
                                    // 软件。
                                    num += swq.MsgTools.PostApp(UserInfo, msgcontent, beginTime, userlevel, ds.Tables[0], dt1);
                                    break;
                            }
                            swq.Cache.RemoveCache("caExistSMS");
                            Message.Show(string.Format("成功提交{0}条短信进入待发队列。", num));
                        }
                    }
                }
                else
                {
                    vSMS();
                    // Index 0 is the placeholder, so a phone column is required. The ID and name
                    // columns are optional and stay null when index 0 is selected.
                    if (ddlClientMobileTelField.SelectedIndex < 1)
                    {
                        si.Add(Rs.Messages.请选择手机号列);
                    }
                    if (tbxContent.Text.Trim() == "")
                    {
                        si.Add(Rs.Messages.请输入内容);
                    }
                    string clientIDField = null;
                    string clientNameField = null;
                    string clientMobileTelField = null;
                    if (ddlClientIDField.SelectedIndex > 0)
                    {
                        clientIDField = ddlClientIDField.SelectedValue;
                    }
                    if (ddlClientNameField.SelectedIndex > 0)
                    {
                        clientNameField = ddlClientNameField.SelectedValue;
                    }
                    clientMobileTelField = ddlClientMobileTelField.SelectedValue;

                    if (si.CallValidate())
                    {
                        // The data level starts at DataLevel.潜在学员 and changes only through the
                        // three random samples below.
                        int datalevel = (int)DataLevel.潜在学员;
                        // Keeps rows whose phone column is neither empty nor null; the chosen
                        // column name goes into the filter expression as is.
                        DataRow[] drs = dt.Select(string.Format("{0} <> '' and {0} is not null", clientMobileTelField));
                        // Three samples are taken. If all three return the same positive level,
                        // that level is used. If they differ and one is DataLevel.正式学员, that level
                        // is used. If any sample returns 0, the default stays. Samples 3, 3, 3
                        // give 3.
                        int drem = RandomDataLevel(drs, clientMobileTelField);
                        if (drem > 0)
                        {
                            int drep = RandomDataLevel(drs, clientMobileTelField);
                            if (drep > 0)
                            {
                                int drer = RandomDataLevel(drs, clientMobileTelField);
                                if (drer > 0)
                                {
                                    if (drem == drep && drem == drer)
                                    {
                                        datalevel = drem;
                                    }
                                    else
                                    {
                                        if ((drem == (int)DataLevel.正式学员) || (drep == (int)DataLevel.正式学员) || (drer == (int)DataLevel.正式学员))
                                        {
                                            datalevel = (int)DataLevel.正式学员;
                                        }
                                    }
                                }
                            }
                        }
                        int records = 0; ;
                        // DTemplate picks the path: a personalised message per row when it returns
                        // true, otherwise one shared text sent to groups of numbers.
                        if (swq.Tools.DTemplate(tbxContent.Text.Trim()))
                        {
                            //替换模板。
                            string phone = "";
                            //查询所属学校。
                            int schoolID = (UserInfo.SchoolID > 0) ? UserInfo.SchoolID : (int)db.GetValue("Users", "SchoolID", "UserID", UserInfo.UserID);
                            foreach (DataRow dr in dt.Rows)
                            {
                                // Only string phone values are used, so rows whose phone is DBNull
                                // or another type are skipped.
                                if (dr[clientMobileTelField] is string && !string.IsNullOrEmpty((string)dr[clientMobileTelField]))
                                {
                                    string p1 = swq.Tools.GetPhone(dr[clientMobileTelField].ToString().Trim());
                                    // phone holds the last number inserted, so only consecutive
                                    // repeats are skipped: numbers A, A, B, A give three inserts.
                                    if (phone != p1)
                                    {
                                        string content = smsContent(tbxContent.Text, dt.Columns, dr);
                                        int clientID = 0;
                                        // clientID stays 0 when no ID column is chosen or when the
                                        // value does not parse.
                                        if (clientIDField != null) int.TryParse(dr[clientIDField].ToString(), out clientID);
                                        // dt.Rows.Count is the table's full row count, not the
                                        // number of messages inserted.
                                        db.Sending.InsertSendingTran(clientID,
                                                (clientNameField == null) ? "" : dr[clientNameField].ToString(),
                                                p1,
                                                content,
                                                GetNowDateTime(tbxDateAndTime.Text),
                                                datalevel, int.Parse(ddlUserLevel.SelectedValue),
                                                dt.Rows.Count,
                                                UserInfo.UserID,
                                                UserInfo.TrueName, schoolID);
                                        records++;
                                        phone = p1;
                                    }
                                }
                            }
                        }
                        else
                        {
                            StringArr sas = new StringArr();
                            sas.SplitChar = ',';
                            foreach (DataRow dr in dt.Rows)
                            {
                                // A DBNull phone becomes an empty string, which fails the length
                                // test below.
                                string p = dr[clientMobileTelField] == DBNull.Value ? "" : (string)dr[clientMobileTelField];
                                p = swq.Tools.GetPhone(p.Trim());
                                // A number is kept when it is 1 to 14 characters long after
                                // GetPhone, and each number is kept once.
                                if (p.Length > 0 && p.Length < 15)
                                {
                                    if (!sas.Items.Contains(p))
                                    {
                                        sas.Items.Add(p);
                                    }
                                }
                            }

                            // The unique numbers are split out again and packed into comma-joined
                            // groups of at most swq.NumGroupCount. With a group size of 2, numbers
                            // a, b and c give "a,b" and "c".
                            string[] ps = sas.Ids.Split(',');
                            List<string> sass = new List<string>();
                            StringArr sa = new StringArr();
                            sa.SplitChar = ',';
                            foreach (string p in ps)
                            {
                                if (sa.Items.Count < swq.NumGroupCount)
                                {
                                    sa.Items.Add(p);
                                }
                                else
                                {
                                    sass.Add(sa.Ids);
                                    sa = new StringArr();
                                    sa.SplitChar = ',';
                                    sa.Items.Add(p);
                                }
                            }
                            // The last, possibly partial, group is added after the loop.
                            sass.Add(sa.Ids);

                            foreach (string phone in sass)
                            {
                                //查询所属学校。
                                int schoolID = (UserInfo.SchoolID > 0) ? UserInfo.SchoolID : (int)db.GetValue("Users", "SchoolID", "UserID", UserInfo.UserID);

                                db.Sending.InsertSendingTran(0,
                                   "", phone, tbxContent.Text.Trim(), GetNowDateTime(tbxDateAndTime.Text),
                                    datalevel,
                                    int.Parse(ddlUserLevel.SelectedValue),
                                    dt.Rows.Count,
                                    UserInfo.UserID,
                                    UserInfo.TrueName, schoolID);
                                // records counts numbers, not inserts, so group "a,b" adds 2.
                                records += phone.Split(',').Length;
                            }
                        }
                        swq.Cache.RemoveCache("caExistSMS");
                        Message.Show(string.Format("成功提交{0}条短信进入待发队列。", records));
                    }
                }
                /*********************end***********/
            }
        }

        #region 短信参数检查
        /// <summary>
        /// Shows a message when the SMS feature is off. When swq.smsSendMode is 1 it also checks
        /// for the service URL, account and password. It returns nothing, so its callers go on
        /// after it.
        /// </summary>
        private void vSMS()
        {
            if (!swq.SMSState)
            {
                Message.Show("您尚未启动短信功能，请在[系统-基础参数-短信]里设置。");
            }
            if (swq.smsSendMode == 1)
            {
                if (string.IsNullOrEmpty(swq.smsServiceUrl))
                {
                    Message.Show("您尚未设置短信的接口地址。");
                }
                if (string.IsNullOrEmpty(swq.smsAccount) || string.IsNullOrEmpty(swq.smsPassword))
                {
                    Message.Show("您尚未设置短信的帐号或密码，请在[系统-基础参数-常规-云讯帐号、云讯密码]里设置。注：帐号、密码为您在yunxun.example上注册的会员帐号、密码。");
                }
            }
        }
        #endregion

        /*******短信模板*******/
        protected void ddlSmsTemplate_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Index 0 is the placeholder. Any other choice copies the template's Content into the
            // text box and selects its UserLevel.
            if (ddlSmsTemplate.SelectedIndex > 0)
            {
                DataTable dt = db.SmsTemplate.GetSmsTemplate(int.Parse(ddlSmsTemplate.SelectedValue));
                tbxContent.Text = dt.Rows[0]["Content"].ToString();
                swq.Web.Selected(ddlUserLevel, dt.Rows[0]["UserLevel"]);
            }
        }



        /// <summary>
        /// Deletes the clicked row from the stored table and writes the table back. AcceptChanges
        /// removes the row, so the file and the rebound grid no longer hold it and later rows move
        /// up one index.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            DataSet ds = Data2File.Read((string)ViewState["fileName"]);
            DataTable dt = ds.Tables[0];
            dt.Rows[e.RowIndex].Delete();
            dt.AcceptChanges();
            Data2File.Write(dt.DataSet, (string)ViewState["fileName"]);
            GridView1.DataSource = dt;
            GridView1.DataBind();
        }
        #region 随机抽取学员。
        /// <summary>
        /// Picks one row at an index from 0 to Length-1 and returns db.Sending.GetPhoneDataLevel
        /// for its phone. Returns 0 when there are no rows or the phone is empty.
        /// </summary>
        public int RandomDataLevel(DataRow[] drs, string mobileTelField)
        {
            if (drs == null || drs.Length == 0) return 0;
            Random rd = new Random();
            int index = rd.Next(0, drs.Length);
            string phone = drs[index][mobileTelField].ToString();
            if (!string.IsNullOrEmpty(phone))
                return db.Sending.GetPhoneDataLevel(phone);
            else
                return 0;
        }
        #endregion
        #region 短信内容模板替换
        /// <summary>
        /// Replaces each {ColumnName} with the row's value, using GetClearTimeZone for DateTime
        /// columns and formatDecimal for all others. Then it replaces the date and time variables,
        /// allowing spaces inside the braces. With column Name holding "A", "Hi {Name}" becomes "Hi
        /// A".
        /// </summary>
        public string smsContent(string content, DataColumnCollection dcs, DataRow dr)
        {
            if (!string.IsNullOrEmpty(content))
            {
                foreach (DataColumn dc in dcs)
                {
                    if (dc.DataType.Name == "DateTime")
                    {
                        content = content.Replace("{" + dc.ColumnName + "}", swq.Tools.GetClearTimeZone(dr[dc.ColumnName]));
                    }
                    else
                    {
                        content = content.Replace("{" + dc.ColumnName + "}", formatDecimal(dr[dc.ColumnName]).ToString());
                    }
                }
                content = Regex.Replace(content, "{ *日期时间 *}", cDateTime.Now.ToString(), RegexOptions.IgnoreCase);
                content = Regex.Replace(content, "{ *日期 *}", cDateTime.Now.ToShortDateString(), RegexOptions.IgnoreCase);
                content = Regex.Replace(content, "{ *时间 *}", cDateTime.Now.ToShortTimeString(), RegexOptions.IgnoreCase);

            }
            return content;
        }

        /// <summary>
        /// Decimals are shown with at most four decimal places and no trailing zeros: 12.5000 gives
        /// "12.5", 3.0 gives "3" and 1.23456 gives "1.2346". Other values pass through unchanged.
        /// </summary>
        private object formatDecimal(object value)
        {
            if (value is decimal)
            {
                return ((decimal)value).ToString("0.####");
            }
            else
            {
                return value;
            }
        }
        #endregion

    }
}
