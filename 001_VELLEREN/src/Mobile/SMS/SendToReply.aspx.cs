/*
 * Lets a user reply by SMS to a message that was received earlier. On first load, Page_Load reads
 * the received record named by the SMSID query value and fills the template list. It keeps the
 * client ID, the raw mobile number and the App flag in ViewState, so the send click can use them
 * on postback. Picking a template fills the content box and category. btnGoto_Click checks the
 * input, then inserts one sending record through db.Sending.InsertSendingTran.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.SMS
{
    /// <summary>
    /// The fields are the page's server controls, which ASP.NET binds to the markup by ID.
    /// </summary>
    public class SendToReply : m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm FormPost;
        protected VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected Label labClientName;
        protected Label labMobile;
        protected TextBox tbxContent;
        protected DropDownList ddlUserLevel;
        protected CompareValidator _ddlUserLevel;
        protected DropDownList ddlSmsTemplate;
        protected TextBox tbxDateAndTime;
        protected Button btnGoto;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            CallPurview(Purviews.短信_短信用户_发送短信给学员);
            this.tbxDateAndTime.Enabled = true;
            this.col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.jiaoliu;

            if (!swq.SMSState)
            {
                Message.Show(Rs.Messages.未启用短信发送, true);
            }
            // Send mode 1 needs a service URL, an account and a password, so each one is checked
            // here.
            if (swq.smsSendMode == 1)
            {
                if (string.IsNullOrEmpty(swq.smsServiceUrl))
                    Message.Show("您尚未设置短信的接口地址，请在[系统-基础参数-短信设置]里设置。", true);
                if (string.IsNullOrEmpty(swq.smsAccount) || string.IsNullOrEmpty(swq.smsPassword))
                    Message.Show("您尚未设置短信的帐号或密码，请在[系统-基础参数-短信设置]里设置。注：帐号、密码为您在smsvendor.example上注册的会员帐号、密码。", true);
            }
            swq.JScript.CheckLen(this.tbxContent);


            if (!IsPostBack)
            {
                // int.Parse throws if SMSID is missing or not numeric. If no row matches, the
                // labels and ViewState stay empty.
                DataTable dtfinder = db.SMSReceive.GetSmsReceive(int.Parse(Request.QueryString["SMSID"]));
                if (dtfinder.Rows.Count > 0)
                {
                    this.labClientName.Text = dtfinder.Rows[0]["ClientName"].ToString();
                    this.labMobile.Text = this.PrivacyTelNumber(dtfinder.Rows[0]["Mobile"].ToString(), 2);
                    this.ViewState["ClientID"] = dtfinder.Rows[0]["ClientID"].ToString();
                    // 页面只显示隐藏中间几位的号码，发送用原号码
                    this.ViewState["Mobile"] = dtfinder.Rows[0]["Mobile"].ToString();
                    // The App flag falls back to 0 when the column value can't be read as an int,
                    // and the send click uses it to decide whether to send.
                    this.ViewState["App"] = swq.Data.GetInt32(dtfinder.Rows[0]["App"], 0);
                }

                //模板
                DataTable dt = swq.Cache.Fill(db.SmsTemplate.GetSmsTemplate(), Rs.Strings.请选择);
                foreach (DataRow dr in dt.Rows)
                {
                    // The row with ID 0 gets its bare name. Every other template name is followed
                    // by the result of StrLen on its content with 5, in parentheses.
                    if ((int)dr["SmsTemplateID"] == 0)
                    {
                        ddlSmsTemplate.Items.Add(new ListItem(dr["SmsTemplateName"].ToString(), dr["SmsTemplateID"].ToString()));
                    }
                    else
                    {
                        ddlSmsTemplate.Items.Add(new ListItem(dr["SmsTemplateName"].ToString() + "(" + swq.Tools.StrLen(dr["Content"].ToString(), 5) + ")", dr["SmsTemplateID"].ToString()));
                    }
                }
                // The current time is the default send time. GetNowDateTime turns the box's text
                // back into the time when sending.
                this.tbxDateAndTime.Text = cDateTime.Now.ToString();
                this.SetNowDateTime(tbxDateAndTime.Text);
            }
        }

        protected void btnGoto_Click(object sender, System.EventArgs e)
        {
            Message m = new Message(true);
            // A value of "0" means no category was chosen.
            if (this.ddlUserLevel.SelectedValue == "0") m.Add("请选择类别！");
            if (this.tbxContent.Text.Trim() == "") m.Add(Rs.Messages.请输入内容);
            else
            {
                string s = swq.Tools.SMSIllegalChars(this.tbxContent.Text.Trim());
                if (!string.IsNullOrEmpty(s)) m.Add("内容中有禁用词语：" + s);
            }

            // The content may not contain template variables. For example, variables a and b are
            // reported as {a}、{b}, without quotes.
            List<string> mvs = swq.Tools.GetTemplateVars(tbxContent.Text.Trim());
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
                int app = swq.Data.GetInt32(this.ViewState["App"], 0);
                // With App 0, a record is inserted only if a mobile number was shown; App 1
                // inserts even without one. The label's text survives postback in its view state.
                if ((app == 0 && this.labMobile.Text.Trim() != "") || app == 1)
                {
                    // If the session has no school (SchoolID 0 or less), the school is looked up
                    // from the Users table by user ID.
                    int schoolid = (UserInfo.SchoolID > 0) ? UserInfo.SchoolID : (int)db.GetValue("Users", "SchoolID", "UserID", UserInfo.UserID);
                    db.Sending.InsertSendingTran(int.Parse(this.ViewState["ClientID"].ToString()), this.labClientName.Text, (string)this.ViewState["Mobile"], this.tbxContent.Text, this.GetNowDateTime(tbxDateAndTime.Text)
                        , 7, int.Parse(this.ddlUserLevel.SelectedValue), 1, UserInfo.UserID, UserInfo.TrueName, schoolid, app, 0);
                }

                // Clearing "caExistSMS" makes later readers rebuild that cache and see the new
                // record.
                swq.Cache.RemoveCache("caExistSMS");
                Message.Show(Rs.Messages.发送成功, true);
            }
        }
        protected void ddlSmsTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is the first entry of the list, so choosing it leaves the content unchanged.
            // The code reads Rows[0] without checking, so the template must still exist.
            if (this.ddlSmsTemplate.SelectedIndex > 0)
            {
                DataTable dt = db.SmsTemplate.GetSmsTemplate(int.Parse(this.ddlSmsTemplate.SelectedValue));
                this.tbxContent.Text = dt.Rows[0]["Content"].ToString();
                swq.Web.Selected(this.ddlUserLevel, dt.Rows[0]["UserLevel"]);
            }
        }
    }
}
