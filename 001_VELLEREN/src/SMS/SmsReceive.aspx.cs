/*
 * Shows received SMS rows twenty per page, each with its user's TrueName or '系统'. Users can delete
 * one row, delete all rows, or download new messages. btnDownSMS_Click reads messages from an sms
 * object, stores each through db.SMSReceive and collects their SMSID values. It passes those IDs
 * to ReadAfter, from the catch block as well, so IDs stored before an exception are still passed.
 * Bind runs after both success and a caught failure.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using VELLEREN.smsInterface;
using System.Data.OleDb;

namespace VELLEREN.SMS
{
    public class sys_SmsReceive : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Button btnDownSMS;
        protected System.Web.UI.WebControls.Button btnClear;
        protected System.Web.UI.WebControls.Label labMsg;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.Literal litPagerButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurview(Purviews.媒体_媒体管理员_手机短信管理);
            swq.JScript.regWin();
            if (!IsPostBack)
            {
                Bind();
            }
            // This runs on every request: receive mode 0 hides the download button.
            if (swq.smsReceiveMode == 0) btnDownSMS.Visible = false;
        }
        #region 加载数据
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = true;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }


        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();
                OleDbCommand cm = new OleDbCommand();
                cm.Connection = cn;
                // Rows with UserID 0 or null get the fixed name '系统'. Rows matching a Users row
                // get that user's TrueName. A UserID with no matching user appears in neither
                // part. Union also drops exact duplicate rows.
                cm.CommandText = @"
                Select * from
                (Select SmsReceive.*,'系统' as TrueName from SmsReceive where SmsReceive.UserID = 0 or SmsReceive.UserID is null
                Union 
                Select SmsReceive.*,Users.TrueName from SmsReceive,Users where SmsReceive.UserID = Users.UserID)
                as tb
                order by RepTime desc";

                DataTable dt = Pager.accRecord(cm, record);
                return dt;
            }
        }

        #endregion
        #region 数据绑定时
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {

            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
            }
        }
        #endregion
        #region 行删除
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int ID = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            db.SMSReceive.DeleteSmsReceiveTran(ID);
            Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }
        #endregion
        #region 下载短信
        protected void btnDownSMS_Click(object sender, EventArgs e)
        {
            labMsg.Text = "";

            StringID sids = new StringID();
            try
            {
                //取得短信参数。
                if (swq.SMSState && (swq.smsSendMode == 1 || swq.smsSendMode == 2))
                {
                    if (swq.smsSendMode == 1)
                    {
                        if (string.IsNullOrEmpty(swq.smsServiceUrl)) return;
                        if (string.IsNullOrEmpty(swq.smsAccount)) return;
                        if (string.IsNullOrEmpty(swq.smsPassword)) return;
                    }

                    sms s = new sms();
                    if (swq.smsSendMode == 1)
                    {
                        // Url is set only in mode 1; in mode 2 the sms object is used as
                        // constructed.
                        s.Url = swq.smsServiceUrl;
                    }

                    DataTable dt = s.Reading(swq.smsAccount, swq.smsPassword, 0, 0);
                    if (dt != null && dt.Rows.Count > 0)
                    {

                        foreach (DataRow dr in dt.Rows)
                        {
                            // ClientID and UserID are unboxed as int. Any exception here goes to
                            // the catch, where only the IDs added so far are passed to ReadAfter.
                            db.SMSReceive.InsertSmsReceiveTran(dr["strMobile"].ToString(), dr["Msg"].ToString(), dr["RepTime"].ToString(), (int)dr["ClientID"], (int)dr["UserID"]);
                            sids.Items.Add((int)dr["SMSID"]);
                        }
                    }
                    // ReadAfter is called even when no rows were read.
                    s.ReadAfter(swq.smsAccount, swq.smsPassword, sids.Ids);
                    s.Dispose();
                    labMsg.Text = "成功下载" + sids.Items.Count + "条短信。";
                }
            }
            catch (Exception ex)
            {
                if (sids.Items.Count == 0)
                {
                    labMsg.Text = "发生异常：" + ex.Message;
                }
                else
                {
                    labMsg.Text = "成功下载" + sids.Items.Count + "条短信时，发生异常：" + ex.Message;
                }

                // This ReadAfter attempt sets Url from swq.smsServiceUrl whatever the mode, and
                // any error it raises is ignored.
                try
                {
                    sms s = new sms();
                    s.Url = swq.smsServiceUrl;
                    s.ReadAfter(swq.smsAccount, swq.smsPassword, sids.Ids);
                    s.Dispose();
                }
                catch { }
            }
            Bind();
        }
        #endregion
        #region 清空下载的短信
        protected void btnClear_Click(object sender, EventArgs e)
        {
            db.SMSReceive.DeleteSmsReceivesTran();
            Bind();
        }
        #endregion
    }
}
