/*
 * Shows the current user's received messages, newest first, 20 per page, chosen by the "page"
 * query value. The download button reads new messages from the SMS web service. It stores each one
 * locally and passes the collected SMSIDs to ReadAfter. The clear and per-row delete commands
 * remove records, and every action ends by rebinding the list.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;
using System.Data.OleDb;

namespace VELLEREN.Mobile.SMS
{
    public class SmsReceive : m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm Form1;
        protected VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected Label labMsg;
        protected Repeater repBlock;
        protected Literal litPagerButton;
        protected Button btnClear;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            this.col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.jiaoliu;
            swq.JScript.regWin();
            if (!IsPostBack)
            {
                this.Bind();
            }
        }

        private void Bind()
        {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 20;
            // The query page is 1-based and the record index 0-based. A missing value gives the
            // first page, and non-numeric text throws.
            vr.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            vr.AllShow = true;
            vr.Mobile = true;
            repBlock.DataSource = bind(vr);
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(vr);
        }
        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection connection = new OleDbConnection(db.ConnectionString))
            {
                connection.Open();
                OleDbCommand c = new OleDbCommand();
                c.Connection = connection;
                // Only the current user's rows are selected, ordered by RepTime descending.
                // Pager.accRecord applies the paging record.
                c.CommandText = "Select * from SmsReceive where UserID = " + UserInfo.UserID + " order by SmsReceive.RepTime desc";

                System.Data.DataTable myData = Pager.accRecord(c, record);

                return myData;
            }
        }
        protected void btnDownSMS_Click(object sender, System.EventArgs e)
        {
            labMsg.Text = "";
            StringID si = new StringID();
            try
            {
                // Runs only with SMS enabled and send mode 1 or 2. In mode 1 a missing URL,
                // account or password returns early, which also skips the rebind at the end.
                if (swq.SMSState && (swq.smsSendMode == 1 || swq.smsSendMode == 2))
                {
                    if (swq.smsSendMode == 1)
                    {
                        if (string.IsNullOrEmpty(swq.smsServiceUrl)) return;
                        if (string.IsNullOrEmpty(swq.smsAccount)) return;
                        if (string.IsNullOrEmpty(swq.smsPassword)) return;
                    }

                    VELLEREN.smsInterface.sms ws = new VELLEREN.smsInterface.sms();
                    // The URL is overridden only in mode 1. Mode 2 uses the proxy's own address.
                    if (swq.smsSendMode == 1)
                    {
                        ws.Url = swq.smsServiceUrl;
                    }
                    DataTable dt = ws.Reading(swq.smsAccount, swq.smsPassword, 0, UserInfo.UserID);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Each downloaded message is stored, and its SMSID is collected for
                            // ReadAfter.
                            db.SMSReceive.InsertSmsReceiveTran(dr["strMobile"].ToString(), dr["Msg"].ToString(), dr["RepTime"].ToString(), (int)dr["ClientID"], (int)dr["UserID"]);
                            si.Items.Add((int)dr["SMSID"]);
                        }
                    }

                    ws.ReadAfter(swq.smsAccount, swq.smsPassword, si.Ids);
                    ws.Dispose();
                    labMsg.Text = "成功下载" + si.Items.Count + "条短信。";
                }
            }
            catch (Exception ex)
            {
                // The message reports how many messages were stored before the failure. ReadAfter
                // is then retried with the IDs collected so far, and a second failure is ignored.
                if (si.Items.Count == 0)
                {
                    labMsg.Text = "发生异常：" + ex.Message;
                }
                else
                {
                    labMsg.Text = "成功下载" + si.Items.Count + "条短信时，发生异常：" + ex.Message;
                }
                try
                {

                    VELLEREN.smsInterface.sms ws1 = new VELLEREN.smsInterface.sms();
                    ws1.Url = swq.smsServiceUrl;
                    ws1.ReadAfter(swq.smsAccount, swq.smsPassword, si.Ids);
                    ws1.Dispose();
                }
                catch { }
            }
            this.Bind();
        }
        protected void btnClear_Click(object sender, EventArgs e)
        {
            db.SMSReceive.DeleteSmsReceivesTran(UserInfo.UserID);
            this.Bind();
        }
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
        }
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                // CommandArgument carries the record ID. The delete is logged after the list is
                // rebound.
                int sid = System.Convert.ToInt32(e.CommandArgument);
                db.SMSReceive.DeleteSmsReceiveTran(sid);
                this.Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }
    }
}
