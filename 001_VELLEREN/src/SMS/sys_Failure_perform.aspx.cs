/*
 * Lists SMS log rows whose Result is 0, twenty per page and newest first. It lets a user with the
 * 手机短信管理 permission delete them one at a time or all at once, or queue them again. Every action
 * ends with Bind, which reruns the paged query and rebuilds the pager buttons, so the grid shows
 * the table after the change. Retrying also removes the caExistSMS cache entry and writes a system
 * log line.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.OleDb;

using VELLEREN.UserCol;

namespace VELLEREN.SMS
{
    public class sys_Failure : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected Button btnClear;
        protected Button btnRetry;
        protected GridView GridView1;
        protected Literal litPagerButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurview(Purviews.媒体_媒体管理员_手机短信管理);
            if (!IsPostBack)
            {
                Bind();
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // DataKeys holds values only for the fields named in the grid's DataKeyNames. The
            // value at the clicked row index is the id that gets deleted.
            int iD = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            db.SendLog.DeleteSendLogTran(iD);
            Bind();
        }

        private void Bind()
        {
            // The same record object goes to accRecord and then to PagerButton, so the pager is
            // built from whatever the query stored in it.
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = false;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;

                cmd.CommandText = "Select  * from SendLog where Result = 0 order by smsID desc";
                DataTable dt = Pager.accRecord(cmd, record);

                return dt;
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }            
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            // The argument 0 is the same Result value this page lists; the success page passes 1.
            db.SendLog.DeleteSendLogsTran(0);
            Bind();
        }
        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // Only the Re command acts. Its CommandArgument must convert to an integer id, or
            // Convert.ToInt32 throws.
            if (e.CommandName == "Re")
            {
                db.SendLog.RetryTran(Convert.ToInt32(e.CommandArgument));

                // The caExistSMS entry is dropped after the retry so that its next use does not
                // read the old value.
                swq.Cache.RemoveCache("caExistSMS");

                Bind();

                swq.Web.InsertSysLog(string.Format("员工{0}，激活一条失败短信。", UserInfo.TrueName), UserEvent.Update);
            }
        }

        protected void btnRetry_Click(object sender, EventArgs e)
        {
            // Uses the same argument 0 as the clear button, then follows the single-row retry
            // steps of cache removal, rebind and log.
            db.SendLog.RetrysTran(0);

            swq.Cache.RemoveCache("caExistSMS");

            Bind();

            swq.Web.InsertSysLog(string.Format("员工{0}，批量激活失败短信。", UserInfo.TrueName), UserEvent.Update);
        }

    }
}
