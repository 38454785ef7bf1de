/*
 * Sends a message to every recipient in a table that is kept in a data file. On first load the
 * file name comes from the partition-specific search session key or from attendance data. The name
 * is then kept in view state, so every postback, repeater delete and send rereads and rewrites the
 * same file. Page_Load decides whether the rows are students (a 学号 column) or plain clients whose
 * phone, ID and name columns the user maps. btnPost_Click validates the text and then posts
 * through the MsgTools helpers for students, or inserts sending rows for clients. The gangway
 * dropdown sets the App flag that Page_Load checks on later requests.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Rs = VELLEREN.SafeConverter;
using static VELLEREN.swq;
using System.Collections.Generic;
using System.Collections;

namespace VELLEREN.Mobile.SMS
{
    public class SendHighToStudent : m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm form1;
        protected VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected GridView GridView1;
        protected Repeater repBlock;
        protected HtmlTableRow trmobiletel;
        protected DropDownList ddlClientMobileTelField;
        protected HtmlTableRow trclientid;
        protected DropDownList ddlClientIDField;
        protected HtmlTableRow trclientname;
        protected DropDownList ddlClientNameField;
        protected TextBox tbxContent;
        protected HtmlTableRow trUserLevel;
        protected DropDownList ddlUserLevel;
        protected CompareValidator _ddlUserLevel;
        protected DropDownList ddlSmsTemplate;
        protected DropDownList ddlGangway;
        protected TextBox tbxDateAndTime;
        protected Button btnPost;
        protected HtmlGenericControl __mt_labBack;

        /// <summary>
        /// Stored in view state so it survives postbacks. It reads false until
        /// ddlGangway_SelectedIndexChanged sets it, and only gangway "3" makes it true.
        /// </summary>
        public bool App
        {
            get
            {
                return this.ViewState["App"] != null ? (bool)this.ViewState["App"] : false;
            }
            set { this.ViewState["App"] = value; }
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            CallPurview(Purviews.短信_短信用户_发送短信给学员);
            this.col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.jiaoliu;

            // The SMS configuration warnings are skipped only when the app-only gangway is in
            // effect. On the first request App is still false, because the gangway handler runs
            // later, so the warnings always run then.
            if (!App)
            {
                if (!swq.SMSState)
                {
                    Message.Show(Rs.Messages.未启用短信发送, true);
                }
                if (swq.smsSendMode == 1)
                {
                    if (string.IsNullOrEmpty(swq.smsServiceUrl))
                        Message.Show("您尚未设置短信的接口地址，请在[系统-基础参数-短信设置]里设置。", true);
                    if (string.IsNullOrEmpty(swq.smsAccount) || string.IsNullOrEmpty(swq.smsPassword))
                        Message.Show("您尚未设置短信的帐号或密码，请在[系统-基础参数-短信设置]里设置。注：帐号、密码为您在smsvendor.example上注册的会员帐号、密码。", true);
                }
            }
            swq.JScript.CheckLen(this.tbxContent);

            if (!IsPostBack)
            {
                swq.Web.Selected(this.ddlGangway, swq.smsGangway);
                // Called directly because a programmatic selection raises no change event. This
                // applies the default gangway's effect on App and on the user-level row.
                ddlGangway_SelectedIndexChanged(ddlGangway, new EventArgs());

                // The session entry is used once. It is cleared below, and view state carries the
                // file name from then on, so a refresh without postback no longer finds it.
                if (Session["Search" + swq.Partition] is string)
                {
                    string fileName = (string)Session["Search" + swq.Partition];
                    var ds = Data2File.Read(fileName);
                    if (ds == null) return;
                    var dt = ds.Tables[0];
                    // The ShowKey column is dropped and the file is rewritten, so the repeater,
                    // the column dropdowns and every later read of the file never see it.
                    if (dt.Columns.Contains("ShowKey"))
                    {
                        dt.Columns.Remove("ShowKey");
                        Data2File.Write(ds, fileName);
                    }
                    this.ViewState["fileName"] = fileName;
                    Session["Search" + swq.Partition] = null;

                    this.repBlock.DataSource = dt;
                    this.repBlock.DataBind();

                    // Index 0 is the placeholder and the column names follow it. btnPost_Click
                    // relies on this when it treats a SelectedIndex below 1 as "no column chosen".
                    ArrayList names = new ArrayList();
                    names.Add(Rs.Strings.请选择);
                    foreach (DataColumn dc in dt.Columns) names.Add(dc.ColumnName);


                    // A student ID column marks the rows as students. Recipients are then resolved
                    // from those IDs, so the three field-mapping rows are hidden.
                    if (names.Contains(Rs.Strings.学号))
                    {
                        this.ViewState["isstu"] = true;
                        this.trclientid.Visible = false;
                        this.trclientname.Visible = false;
                        this.trmobiletel.Visible = false;
                    }
                    else
                    {
                        this.ViewState["isstu"] = false;
                        this.trclientid.Visible = true;
                        this.trclientname.Visible = true;
                        this.trmobiletel.Visible = true;

                        this.ddlClientMobileTelField.DataSource = names;
                        this.ddlClientMobileTelField.DataBind();

                        // DataBind has already built the mobile dropdown's items, so that dropdown
                        // keeps the placeholder. The optional ID and name dropdowns get a blank
                        // first item, which btnPost_Click reads as "not mapped".
                        names[0] = " ";
                        this.ddlClientIDField.DataSource = names;
                        this.ddlClientIDField.DataBind();

                        this.ddlClientNameField.DataSource = names;
                        this.ddlClientNameField.DataBind();

                        swq.Web.Selected(ddlClientIDField, Rs.Strings.学号);
                    }
                }
                else
                {
                    System.Data.DataTable dt = null;
                    // Without a search file the page needs StuClassID, and only the "attend"
                    // action builds a recipient table. Any other action binds nothing.
                    if (!string.IsNullOrEmpty(Request["StuClassID"]))
                    {
                        switch (Request["action"])
                        {
                            case "attend":
                                // int.Parse throws if LessonTimeID is missing or not numeric.
                                dt = db.Attend.GetAttends(int.Parse(Request["LessonTimeID"]), Request["StuClassID"]);
                                if (dt.Columns.Contains(Rs.Strings.学号))
                                {
                                    this.ViewState["isstu"] = true;
                                    this.trclientid.Visible = false;
                                    this.trclientname.Visible = false;
                                    this.trmobiletel.Visible = false;

                                    this.ViewState["DataLevel"] = DataLevel.正式学员;
                                    // The name depends only on the user ID, so each user has one
                                    // attendance file, and a new load overwrites the previous one.
                                    string fileName = "ds_attend_" + UserInfo.UserID + ".tmp";
                                    this.ViewState["fileName"] = fileName;
                                    Data2File.Write(dt.DataSet, fileName);

                                    this.repBlock.DataSource = dt;
                                    this.repBlock.DataBind();
                                    // The braced placeholders in this default text must survive
                                    // the variable check in btnPost_Click against the table's
                                    // columns and the system variables.
                                    this.tbxContent.Text = "{姓名}同学，今天的家庭作业是{家庭作业}，您的剩余课时{剩余课时}，到期时间{到期时间}，课堂表现：{课堂表现}。";
                                }
                                break;
                        }
                    }
                    else
                    {
                        Message.Show("缺少参数！", true);
                    }
                }
                //模板
                DataTable dts = swq.Cache.Fill(db.SmsTemplate.GetSmsTemplate(), Rs.Strings.请选择);
                // The row whose SmsTemplateID is 0 is listed by name only. Every other template
                // shows its name plus a value that StrLen derives from its content, in
                // parentheses.
                foreach (DataRow dr in dts.Rows)
                {
                    if ((int)dr["SmsTemplateID"] == 0)
                    {
                        ddlSmsTemplate.Items.Add(new ListItem(dr["SmsTemplateName"].ToString(), dr["SmsTemplateID"].ToString()));
                    }
                    else
                    {
                        ddlSmsTemplate.Items.Add(new ListItem(dr["SmsTemplateName"].ToString() + "(" + swq.Tools.StrLen(dr["Content"].ToString(), 5) + ")", dr["SmsTemplateID"].ToString()));
                    }
                }

                // The send time defaults to now. btnPost_Click reads it back through
                // GetNowDateTime.
                this.tbxDateAndTime.Text = cDateTime.Now.ToString();
                this.SetNowDateTime(tbxDateAndTime.Text);
            }
            else
            {
                // Rebinding on every postback rebuilds the dynamic rows and delete links from
                // repBlock_ItemDataBound, which repBlock_ItemCommand needs in order to fire.
                var ds = Data2File.Read((string)this.ViewState["fileName"]);
                DataTable dt = ds.Tables[0];
                this.repBlock.DataSource = dt;
                this.repBlock.DataBind();
            }
        }
        protected void btnPost_Click(object sender, System.EventArgs e)
        {
            // Every validation message is collected in m. CallValidate then decides in one place
            // whether sending goes ahead.
            Message m = new Message(true);
            if (this.ddlUserLevel.SelectedValue == "0") m.Add("请选择类别！");

            if (this.tbxContent.Text.Trim() == "") m.Add(Rs.Messages.请输入内容);
            else
            {
                string s = swq.Tools.SMSIllegalChars(this.tbxContent.Text.Trim());
                if (!string.IsNullOrEmpty(s)) m.Add("内容中有禁用词语：" + s);
            }

            // The table is reread from the file, so rows already deleted through the repeater are
            // not sent.
            DataSet ds = Data2File.Read((string)this.ViewState["fileName"]);
            if (ds == null) { m.Add("数据源无效。"); m.CallValidate(); return; }
            DataTable dt = ds.Tables[0];
            if (dt == null) { m.Add("数据源无效。"); m.CallValidate(); return; }

            // Any variable reported by GetNotTemplateVars, checked against the table's columns and
            // the system variables, is wrapped in braces and listed with 、 as unsupported.
            List<string> mvs = swq.Tools.GetNotTemplateVars(tbxContent.Text.Trim(), dt.Columns, swq.Tools.GetSystemTemplateVars());
            if (mvs.Count > 0)
            {
                StringArr sa = new StringArr();
                sa.Quote = false;
                sa.SplitChar = '、';
                foreach (string s in mvs) sa.Items.Add("{" + s + "}");
                if (sa.Items.Count > 0) m.Add("内容中的变量" + sa.Ids + "不受支持。");
            }


            if (m.CallValidate())
            {
                if (swq.SMSState)
                {
                    Message m1 = new Message(true);
                    // Student path. Each student ID is cast to int below, so the column must be
                    // Int32.
                    if ((bool)ViewState["isstu"])
                    {
                        if (!(dt.Columns[Rs.Strings.学号].DataType == typeof(Int32))) m1.Add("学号列数据类型不准确。");
                        if (this.tbxContent.Text.Trim() == "") m1.Add(Rs.Messages.请输入内容);

                        if (m1.CallValidate())
                        {
                            StringID si = new StringID();
                            // Duplicate student IDs are skipped, so GetStudents receives each ID
                            // once.
                            foreach (DataRow dr in dt.Rows)
                                if (!si.Items.Contains((int)dr[Rs.Strings.学号])) si.Items.Add((int)dr[Rs.Strings.学号]);
                            System.Data.DataTable stu = db.SMSDataSet.GetStudents(si.Ids);
                            stu.PrimaryKey = new System.Data.DataColumn[] { stu.Columns["StudentID"] };

                            string contentsource = this.tbxContent.Text.Trim();
                            string dt0 = GetNowDateTime(tbxDateAndTime.Text);
                            int userlevel = int.Parse(this.ddlUserLevel.SelectedValue);
                            int ne = 0;
                            // Gangway 1 posts to the app and by SMS and adds both counts. Gangway
                            // 2 posts by SMS only, and gangway 3 posts to the app only. vSMS runs
                            // only before SMS posting. Any other value posts nothing and reports
                            // 0.
                            switch (int.Parse(ddlGangway.SelectedValue))
                            {
                                case 1:
                                    vSMS();
                                    ne += swq.MsgTools.PostApp(UserInfo, contentsource, dt0, userlevel, dt, stu);
                                    ne += swq.MsgTools.PostSMS(UserInfo, contentsource, dt0, userlevel, dt, stu);
                                    break;
                                case 2:
                                    vSMS();
                                    ne += swq.MsgTools.PostSMS(UserInfo, contentsource, dt0, userlevel, dt, stu);
                                    break;
                                case 3:
                                    ne += swq.MsgTools.PostApp(UserInfo, contentsource, dt0, userlevel, dt, stu);
                                    break;
                            }

                            // The "caExistSMS" cache entry is removed once messages are queued.
                            swq.Cache.RemoveCache("caExistSMS");
                            Message.Show(string.Format("成功提交{0}条短信进入待发队列。", ne), true);
                        }
                    }
                    else
                    {
                        // Client path. A mobile column is required, while the ID and name columns
                        // are optional and stay null when their blank first item is selected.
                        if (ddlClientMobileTelField.SelectedIndex < 1) m1.Add(Rs.Messages.请选择手机号列);
                        if (this.tbxContent.Text.Trim() == "") m1.Add(Rs.Messages.请输入内容);

                        string clientid = null, clientname = null, mobiletelfield;
                        if (ddlClientIDField.SelectedIndex > 0) clientid = ddlClientIDField.SelectedValue;
                        if (ddlClientNameField.SelectedIndex > 0) clientname = ddlClientNameField.SelectedValue;
                        mobiletelfield = ddlClientMobileTelField.SelectedValue;

                        if (m1.CallValidate())
                        {
                            // The data level defaults to 6 and is chosen from three random phone
                            // samples. If all three are positive and equal, that level is used. If
                            // they are positive but differ and one of them is 4, the level is 4.
                            // For example, 2,2,2 gives 2, 2,4,3 gives 4 and 2,3,3 gives 6. A zero
                            // stops the sampling and leaves 6.
                            int dataLevel = 6;
                            // Keeps the rows whose chosen column is neither empty nor null. The
                            // column name goes into the filter expression unquoted.
                            DataRow[] ng = dt.Select(string.Format("{0} <> '' and {0} is not null", mobiletelfield));

                            int userlevel = RandomDataLevel(ng, mobiletelfield);
                            if (userlevel > 0)
                            {
                                int nh = RandomDataLevel(ng, mobiletelfield);
                                if (nh > 0)
                                {
                                    int ni = RandomDataLevel(ng, mobiletelfield);
                                    if (ni > 0)
                                    {
                                        if (userlevel == nh && userlevel == ni)
                                        {
                                            dataLevel = userlevel;
                                        }
                                        else
                                        {
                                            if (userlevel == 4 || nh == 4 || ni == 4)
                                            {
                                                dataLevel = 4;
                                            }
                                        }
                                    }
                                }
                            }
                            int nc = 0;
                            // When DTemplate returns true, each row gets its own text from
                            // smsContent. Otherwise one identical text goes to the numbers in
                            // batches.
                            if (swq.Tools.DTemplate(tbxContent.Text.Trim()))
                            {
                                string sy = "";
                                // The school ID is taken from UserInfo when positive, otherwise
                                // from the Users table.
                                int schoolid = (UserInfo.SchoolID > 0) ? UserInfo.SchoolID : (int)db.GetValue("Users", "SchoolID", "UserID", UserInfo.UserID);
                                foreach (DataRow dr in dt.Rows)
                                {
                                    if (dr[mobiletelfield] is string && !string.IsNullOrEmpty((string)dr[mobiletelfield]))
                                    {
                                        string mobiletel = swq.Tools.GetPhone(dr[mobiletelfield].ToString().Trim());
                                        // sy holds the last number queued, so only consecutive
                                        // repeats are skipped. For example, numbers A, A, B, A
                                        // queue three messages.
                                        if (sy != mobiletel)
                                        {
                                            string scsc = smsContent(this.tbxContent.Text, dt.Columns, dr);
                                            // The client ID is 0 when unmapped or unparsable, and
                                            // the name is empty when unmapped. dt.Rows.Count is
                                            // passed as the total for every row.
                                            db.Sending.InsertSendingTran(clientid == null ? 0 : ToClientID(dr[clientid]), clientname == null ? "" : dr[clientname].ToString(),
                                                mobiletel, scsc, GetNowDateTime(tbxDateAndTime.Text), dataLevel, int.Parse(ddlUserLevel.SelectedValue),
                                                dt.Rows.Count, UserInfo.UserID, UserInfo.TrueName, schoolid);
                                            nc++;
                                            sy = mobiletel;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                StringArr su = new StringArr();
                                su.SplitChar = ',';
                                foreach (DataRow dr in dt.Rows)
                                {
                                    // DBNull becomes empty, and any other non-string value in this
                                    // column makes the cast throw.
                                    string mobiletel = dr[mobiletelfield] == System.DBNull.Value ? "" : (string)dr[mobiletelfield];
                                    mobiletel = swq.Tools.GetPhone(mobiletel.Trim());
                                    // Only numbers of 1 to 14 characters after GetPhone are kept.
                                    // They are deduplicated across the whole table, unlike the
                                    // personalized branch.
                                    if (mobiletel.Length > 0 && mobiletel.Length < 15)
                                    {
                                        if (!su.Items.Contains(mobiletel))
                                        {
                                            su.Items.Add(mobiletel);
                                        }
                                    }
                                }
                                // The numbers are split into batches of at most NumGroupCount. For
                                // example, with NumGroupCount 2, the numbers a, b, c become "a,b"
                                // and "c".
                                string[] sv = su.Ids.Split(',');
                                List<string> sw = new List<string>();
                                StringArr sx = new StringArr();
                                sx.SplitChar = ',';
                                foreach (string s5 in sv)
                                {
                                    if (sx.Items.Count < swq.NumGroupCount)
                                    {
                                        sx.Items.Add(s5);
                                    }
                                    else
                                    {
                                        sw.Add(sx.Ids);
                                        sx = new StringArr();
                                        sx.SplitChar = ',';
                                        sx.Items.Add(s5);
                                    }
                                }
                                // The last, partly filled batch is added after the loop.
                                sw.Add(sx.Ids);
                                foreach (string s5 in sw)
                                {
                                    // An empty batch string is skipped rather than inserted.
                                    if (s5.Length == 0) continue;
                                    int schoolid = (UserInfo.SchoolID > 0) ? UserInfo.SchoolID : (int)db.GetValue("Users", "SchoolID", "UserID", UserInfo.UserID);
                                    db.Sending.InsertSendingTran(0, "", s5, this.tbxContent.Text.Trim(), GetNowDateTime(tbxDateAndTime.Text)
                                        , dataLevel, int.Parse(ddlUserLevel.SelectedValue), dt.Rows.Count, UserInfo.UserID, UserInfo.TrueName, schoolid);
                                    // nc counts phone numbers, not inserted rows, so the message
                                    // reports recipients.
                                    nc += s5.Split(',').Length;
                                }
                            }

                            swq.Cache.RemoveCache("caExistSMS");
                            Message.Show(string.Format("成功提交{0}条短信进入待发队列。", nc), true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any value is turned into a string and parsed. DBNull, null or non-numeric text yields 0.
        /// </summary>
        private static int ToClientID(object value)
        {
            int n;
            return int.TryParse(Convert.ToString(value), out n) ? n : 0;
        }

        /// <summary>
        /// Repeats Page_Load's configuration warnings before SMS posting. Here the disabled-SMS
        /// message uses the one-argument Show.
        /// </summary>
        private void vSMS()
        {
            if (!swq.SMSState)
            {
                Message.Show(Rs.Messages.未启用短信发送);
            }
            if (swq.smsSendMode == 1)
            {
                if (string.IsNullOrEmpty(swq.smsServiceUrl))
                    Message.Show("您尚未设置短信的接口地址，请在[系统-基础参数-短信设置]里设置。", true);
                if (string.IsNullOrEmpty(swq.smsAccount) || string.IsNullOrEmpty(swq.smsPassword))
                    Message.Show("您尚未设置短信的帐号或密码，请在[系统-基础参数-短信设置]里设置。注：帐号、密码为您在smsvendor.example上注册的会员帐号、密码。", true);
            }
        }

        /// <summary>
        /// Picks one row uniformly at random and looks up the level of its phone value. It returns
        /// 0 for a null or empty array or an empty value.
        /// </summary>
        public int RandomDataLevel(DataRow[] drs, string mobileTelField)
        {
            if (drs != null && drs.Length > 0)
            {
                Random r = new Random();
                int n = r.Next(0, drs.Length);
                string sd = drs[n][mobileTelField].ToString();
                if (!string.IsNullOrEmpty(sd)) return db.Sending.GetPhoneDataLevel(sd);
                else return 0;
            }
            else return 0;
        }
        /// <summary>
        /// Every {ColumnName} is replaced with the row's value, and DateTime columns are formatted
        /// through GetClearTimeZone. The date and time placeholders are replaced afterwards and
        /// allow spaces inside the braces, so "{ 日期 }" becomes the short date. Because columns come
        /// first, a column with the same name wins. Null or empty content is returned unchanged.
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
                        content = content.Replace("{" + dc.ColumnName + "}", dr[dc.ColumnName].ToString());
                    }
                }
                content = System.Text.RegularExpressions.Regex.Replace(content, @"{ *日期时间 *}", cDateTime.Now.ToString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                content = System.Text.RegularExpressions.Regex.Replace(content, @"{ *日期 *}", cDateTime.Now.ToShortDateString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                content = System.Text.RegularExpressions.Regex.Replace(content, @"{ *时间 *}", cDateTime.Now.ToShortTimeString(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }

            return content;
        }
        /// <summary>
        /// Index 0 is the placeholder and is ignored. Otherwise the template's content and user
        /// level are copied into the form.
        /// </summary>
        protected void ddlSmsTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ddlSmsTemplate.SelectedIndex > 0)
            {
                DataTable dt = db.SmsTemplate.GetSmsTemplate(int.Parse(this.ddlSmsTemplate.SelectedValue));
                this.tbxContent.Text = dt.Rows[0]["Content"].ToString();
                swq.Web.Selected(this.ddlUserLevel, dt.Rows[0]["UserLevel"]);
            }
        }
        /// <summary>
        /// AcceptChanges turns the delete into a physical removal before the write, so the file no
        /// longer holds the row.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            DataSet ds = Data2File.Read((string)this.ViewState["fileName"]);
            DataTable dt = ds.Tables[0];
            dt.Rows[e.RowIndex].Delete();
            dt.AcceptChanges();
            Data2File.Write(dt.DataSet, (string)this.ViewState["fileName"]);

            this.GridView1.DataSource = dt;
            this.GridView1.DataBind();
        }
        /// <summary>
        /// Returns -1 until a value is stored.
        /// </summary>
        public int id
        {
            get
            {
                return System.Convert.ToInt32(this.ViewState["id"] ?? "-1");
            }
            set
            {
                this.ViewState["id"] = value;
            }
        }
        /// <summary>
        /// ItemIndex lines up with the table row because the repeater is always bound to this
        /// file's table in the same order.
        /// </summary>
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                DataSet ds = Data2File.Read((string)this.ViewState["fileName"]);
                DataTable dt = ds.Tables[0];
                dt.Rows[e.Item.ItemIndex].Delete();
                dt.AcceptChanges();
                Data2File.Write(dt.DataSet, (string)this.ViewState["fileName"]);

                this.repBlock.DataSource = dt;
                this.repBlock.DataBind();
            }
        }
        /// <summary>
        /// Adds a two-cell row with name and value for each column, then a "Delete" link that
        /// routes to repBlock_ItemCommand. The item template must contain the panel "plItem" and
        /// the table "tab".
        /// </summary>
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView dr = (DataRowView)e.Item.DataItem;
                Panel panel = (Panel)e.Item.FindControl("plItem");

                HtmlTable table = (HtmlTable)panel.FindControl("tab");
                DataTable dt = (DataTable)repBlock.DataSource;
                foreach (DataColumn dc in dt.Columns)
                {
                    HtmlTableRow tr = new HtmlTableRow();
                    HtmlTableCell td1 = new HtmlTableCell();
                    td1.InnerText = dc.ColumnName + "：";
                    tr.Cells.Add(td1);
                    HtmlTableCell td2 = new HtmlTableCell();
                    td2.InnerText = dr[dc.ColumnName].ToString();
                    tr.Cells.Add(td2);
                    table.Rows.Add(tr);
                }

                HtmlTableRow tr2 = new HtmlTableRow();
                HtmlTableCell td = new HtmlTableCell();
                td.ColSpan = 2;
                HtmlGenericControl wtd = new HtmlGenericControl();
                wtd.Attributes.Add("class", "btn btn-success");
                LinkButton lb = new LinkButton();
                lb.CommandName = "Delete";
                lb.Text = "删除";
                lb.ID = "lbnDelete";
                wtd.Controls.Add(lb);
                td.Controls.Add(wtd);
                tr2.Cells.Add(td);
                table.Rows.Add(tr2);

            }
        }
        /// <summary>
        /// Gangway 3 forces user level "1" and hides it, so the "0" check in btnPost_Click passes.
        /// Other gangways reset the level to "0", so the user must choose one.
        /// </summary>
        protected void ddlGangway_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ddlGangway.SelectedValue == "3")
            {
                this.App = true;
                this.ddlUserLevel.SelectedValue = "1";
                this.ddlUserLevel.Enabled = false;
                this.trUserLevel.Visible = false;
            }
            else
            {
                this.App = false;
                this.ddlUserLevel.SelectedValue = "0";
                this.ddlUserLevel.Enabled = true;
                this.trUserLevel.Visible = true;
            }
        }
    }
}
