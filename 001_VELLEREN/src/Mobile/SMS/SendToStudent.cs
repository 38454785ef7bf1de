/*
 * Mobile page that queues a text or app message for a list of recipients. On first load it builds
 * the list from a StudentID, StuClassID or PotentialID query value, or from a search saved in
 * Session. It writes the list to a per-user temp file and shows it in GridView1. Later postbacks
 * and row deletions read and rewrite that file, so the grid and the send step work on the same
 * trimmed list. ViewState["DataLevel"] records whether the rows are DataLevel.正式学员 or
 * DataLevel.潜在学员, and btnPost_Click validates the content before passing the list to swq.MsgTools
 * through the chosen gateway.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.SMS
{
    public class SendToStudent : m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm form1;
        protected VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected GridView GridView1;
        protected DropDownList ddlGangway;
        protected TextBox tbxContent;
        protected HtmlTableRow trUserLevel;
        protected DropDownList ddlUserLevel;
        protected CompareValidator _ddlUserLevel;
        protected DropDownList ddlSmsTemplate;
        protected TextBox tbxDateAndTime;
        protected Button btnPost;
        protected HtmlGenericControl __mt_labBack;

        /// <summary>
        /// Kept in ViewState and false until set. ddlGangway_SelectedIndexChanged sets it to true
        /// only for gateway "3".
        /// </summary>
        public bool App
        {
            get { return ViewState["App"] != null && (bool)ViewState["App"]; }
            set { ViewState["App"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurview(Purviews.短信_短信用户_发送短信给学员);
            col_Header1.SelectedModule = User_Col.Module.jiaoliu;

            swq.JScript.CheckLen(tbxContent);

            if (!IsPostBack)
            {
                swq.Web.Selected(ddlGangway, swq.smsGangway);
                // The handler is called by hand once so that App, ddlUserLevel and trUserLevel
                // match the preselected gateway before the first render.
                ddlGangway_SelectedIndexChanged(ddlGangway, new EventArgs());

                DataTable dt = null;

                // The three query keys are checked in order and each match overwrites dt, so when
                // several are given PotentialID wins, then StuClassID.
                if (!string.IsNullOrEmpty(Request["StudentID"]))
                {
                    dt = db.SMSDataSet.GetStudents(Request["StudentID"]);
                    ViewState["DataLevel"] = DataLevel.正式学员;
                }
                if (!string.IsNullOrEmpty(Request["StuClassID"]))
                {
                    dt = db.Student.GetClassStudents(Request["StuClassID"]);
                    ViewState["DataLevel"] = DataLevel.正式学员;
                }
                if (!string.IsNullOrEmpty(Request["PotentialID"]))
                {
                    dt = db.Potential.GetPotentials(Request["PotentialID"]);
                    ViewState["DataLevel"] = DataLevel.潜在学员;
                }
                if (dt == null)
                {
                    // Fallback when no query key is given: the session value is passed to
                    // Data2File.ReadFile to get the query. The value is then cleared, so a later
                    // load without parameters ends in the missing-parameter message.
                    if (Session["Search" + swq.Partition] != null)
                    {
                        string SearchParas = (string)Session["Search" + swq.Partition];
                        string Query = Data2File.ReadFile(SearchParas);
                        dt = db.SMSDataSet.GetStudents(Query);
                        Session["Search" + swq.Partition] = null;
                        ViewState["DataLevel"] = DataLevel.正式学员;
                    }
                    else
                    {
                        Message.Show("缺少参数！", true);
                    }
                }

                if (dt != null)
                {
                    // The temp file is where the list is kept between requests; postbacks, row
                    // deletes and btnPost_Click all read it back through data_temp_filename.
                    Data2File.Write(dt.DataSet, data_temp_filename);
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                }

                // The row whose SmsTemplateID is 0 is listed by name only; every other template
                // gets its name followed by swq.Tools.StrLen(Content, 5) in brackets.
                DataTable smst = swq.Cache.Fill(db.SmsTemplate.GetSmsTemplate(), Rs.Strings.请选择);
                foreach (DataRow item in smst.Rows)
                {
                    if ((int)item["SmsTemplateID"] == 0)
                    {
                        ddlSmsTemplate.Items.Add(new ListItem(item["SmsTemplateName"].ToString(), item["SmsTemplateID"].ToString()));
                    }
                    else
                    {
                        ddlSmsTemplate.Items.Add(new ListItem(item["SmsTemplateName"].ToString() + "(" + swq.Tools.StrLen(item["Content"].ToString(), 5) + ")", item["SmsTemplateID"].ToString()));
                    }
                }

                tbxDateAndTime.Text = cDateTime.Now.ToString();
                SetNowDateTime(tbxDateAndTime.Text);
            }
            else
            {
                // On postback the grid is rebound from the temp file rather than the query, so
                // rows removed in GridView1_RowDeleting stay removed.
                GridView1.DataSource = Data2File.Read(data_temp_filename).Tables[0];
                GridView1.DataBind();
            }

            //如果是潜在学员，则设置为短信通道
            if ((DataLevel)ViewState["DataLevel"] == DataLevel.潜在学员)
            {
                // This runs on every request, after the gateway handler. It pins potential
                // students to gateway "2", the SMS-only branch of btnPost_Click, and locks the
                // list.
                ddlGangway.SelectedValue = "2";
                ddlGangway.Enabled = false;
            }
        }
        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message msg = new Message(true);
            msg.Mobile = true;

            // "0" is the unselected category that ddlGangway_SelectedIndexChanged sets for every
            // gateway except "3".
            if (ddlUserLevel.SelectedValue == "0")
            {
                msg.Add("请选择类别！");
            }
            if (tbxContent.Text.Trim() == "")
            {
                msg.Add(Rs.Messages.请输入内容);
            }
            else
            {
                string ill = swq.Tools.SMSIllegalChars(tbxContent.Text.Trim());
                if (!string.IsNullOrEmpty(ill))
                {
                    msg.Add("内容中有禁用词语：" + ill);
                }
            }
            DataSet dsDataSet = Data2File.Read(data_temp_filename);
            if (dsDataSet == null)
            {
                msg.Add("数据源无效。");
            }
            DataTable dt = dsDataSet.Tables[0];
            if (dt == null)
                msg.Add("数据源无效。");


            // Collects placeholder names in the content that are neither columns of the recipient
            // table nor system variables. They are listed unquoted as {name} joined by '、'; for
            // example, unknown Foo and Bar give {Foo}、{Bar}.
            List<string> ls = swq.Tools.GetNotTemplateVars(tbxContent.Text.Trim(), dt.Columns, swq.Tools.GetSystemTemplateVars());
            if (ls.Count > 0)
            {
                StringArr sa = new StringArr();
                sa.Quote = false;
                sa.SplitChar = '、';
                foreach (string s in ls)
                {
                    sa.Items.Add("{" + s + "}");
                }
                if (sa.Items.Count > 0)
                {
                    msg.Add("内容中的变量" + sa.Ids + "不受支持。");
                }
            }

            if (msg.CallValidate())
            {
                string Content = tbxContent.Text.Trim();
                string DateAndTime = GetNowDateTime(tbxDateAndTime.Text);
                // Falls back to DataLevel.正式学员 when ViewState holds no level.
                DataLevel DataLevel = ViewState["DataLevel"] == null ? DataLevel.正式学员 : (DataLevel)ViewState["DataLevel"];
                int UserLevel = int.Parse(ddlUserLevel.SelectedValue);

                int Count = 0;
                // Gateway 1 queues through both PostApp and PostSMS and adds the two counts.
                // Gateway 2 is SMS only, and gateway 3 is app only and skips the vSMS settings
                // check. Any other value queues nothing and reports 0.
                switch (int.Parse(ddlGangway.SelectedValue))
                {
                    case 1:
                        vSMS();
                        Count += swq.MsgTools.PostApp(UserInfo, Content, DateAndTime, DataLevel, UserLevel, dt);
                        Count += swq.MsgTools.PostSMS(UserInfo, Content, DateAndTime, DataLevel, UserLevel, dt);
                        break;
                    case 2:
                        vSMS();
                        Count += swq.MsgTools.PostSMS(UserInfo, Content, DateAndTime, DataLevel, UserLevel, dt);
                        break;
                    case 3:
                        Count += swq.MsgTools.PostApp(UserInfo, Content, DateAndTime, DataLevel, UserLevel, dt);
                        break;
                }

                swq.Cache.RemoveCache("caExistSMS");
                Message.Show(string.Format("成功提交{0}条消息进入待发队列。", Count), true);
            }
        }
        /// <summary>
        /// Shows a message when SMS sending is off or, when smsSendMode is 1, when the service URL,
        /// account or password is empty. It is called before each PostSMS branch.
        /// </summary>
        void vSMS()
        {
            if (!swq.SMSState)
            {
                Message.Show(Rs.Messages.未启用短信发送);
            }
            if (swq.smsSendMode == 1)
            {
                if (string.IsNullOrEmpty(swq.smsServiceUrl))
                {
                    Message.Show("您尚未设置短信的接口地址，请在[系统-基础参数-短信设置]里设置。", true);
                }
                if (string.IsNullOrEmpty(swq.smsAccount) || string.IsNullOrEmpty(swq.smsPassword))
                {
                    Message.Show("您尚未设置短信的帐号或密码，请在[系统-基础参数-短信设置]里设置。注：帐号、密码为您在quametia.com上注册的会员帐号、密码。", true);
                }
            }
        }
        protected void ddlSmsTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is the first list entry, so only later entries load a template; the
            // template's Content and UserLevel replace the current text and category.
            if (ddlSmsTemplate.SelectedIndex > 0)
            {
                DataTable dt = db.SmsTemplate.GetSmsTemplate(int.Parse(ddlSmsTemplate.SelectedValue));
                tbxContent.Text = dt.Rows[0]["Content"].ToString();
                swq.Web.Selected(ddlUserLevel, dt.Rows[0]["UserLevel"]);
            }
        }
        /// <summary>
        /// Deletes by grid row index from the temp-file table, which matches because the grid is
        /// bound to that same table in the same order. AcceptChanges drops the deleted row before
        /// the table is written back and rebound.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            DataSet ds = Data2File.Read(data_temp_filename);
            DataTable dt = ds.Tables[0];
            dt.Rows[e.RowIndex].Delete();
            dt.AcceptChanges();
            Data2File.Write(dt.DataSet, data_temp_filename);
            GridView1.DataSource = dt;
            GridView1.DataBind();
        }

        /// <summary>
        /// One file per user ID; for example, user 42 gets ds_sts_42.tmp, so two send pages open
        /// for the same user share one list.
        /// </summary>
        public string data_temp_filename
        {
            get { return string.Format("ds_sts_{0}.tmp", UserInfo.UserID); }
        }
        /// <summary>
        /// Gateway "3" forces category "1" and hides its row. Any other gateway resets the category
        /// to "0", which btnPost_Click rejects until a category is picked.
        /// </summary>
        protected void ddlGangway_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlGangway.SelectedValue == "3")
            {
                App = true;
                ddlUserLevel.SelectedValue = "1";
                ddlUserLevel.Enabled = false;
                trUserLevel.Visible = false;
            }
            else
            {
                App = false;
                ddlUserLevel.SelectedValue = "0";
                ddlUserLevel.Enabled = true;
                trUserLevel.Visible = true;
            }
        }
    }
}
