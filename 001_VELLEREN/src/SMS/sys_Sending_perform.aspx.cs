/*
 * Shows the SMS messages still waiting to be sent, fifty per page, inside update panels with a
 * timer that rebinds the grid on each tick. The query is built from optional conditions: a UserID
 * filter that Bind never triggers because it passes 0, and an App filter controlled by cbxShowApp.
 * Rows are sorted by Errors descending, then smsID ascending. Clearing the queue also removes the
 * caExistSMS cache entry.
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
    public class sys_Sending : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected ScriptManager ScriptManager1;
        protected UpdatePanel UpdatePanel1;
        protected System.Web.UI.Timer Timer1;
        protected GridView GridView1;
        protected Button btnClear;
        protected CheckBox cbxShowApp;
        protected CheckBox cbxAutoRefresh;
        protected UpdatePanel UpdatePanel2;
        protected Literal litPagerButton;

        #region Events
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurview(Purviews.媒体_媒体用户_查看正在发送微信);
            if (!IsPostBack)
            {
                Bind();

                // The checkbox copies the timer's starting Enabled value only on first load. After
                // that, cbxAutoRefresh_CheckedChanged drives the timer.
                cbxAutoRefresh.Checked = Timer1.Enabled;
            }
        }



        #endregion

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 50;
            record.AllShow = false;
            GridView1.DataSource = bind(record, 0);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        private DataTable bind(VirtualRecord record, int UserID)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;

                string where = null;
                // Each condition is preceded by swq.Data.And(where). The UserID value is sent as a
                // parameter rather than written into the text.
                if (UserID > 0)
                {
                    where += swq.Data.And(where) + "UserID = @UserID";
                    cmd.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                }
                // Unchecked keeps only rows whose App is 0 or null. Checked adds no App condition,
                // so every row shows.
                if (!cbxShowApp.Checked)
                {
                    where += swq.Data.And(where) + "(App = 0 or App is null)";
                }

                where = "Select  * from Sending "
                    + (string.IsNullOrEmpty(where) ? "" : " where " + where)
                    + " order by Errors desc,smsID asc";
                // With no conditions no where clause is added. The where variable is reused to
                // hold the whole statement.
                cmd.CommandText = where;
                DataTable dt = Pager.accRecord(cmd, record);

                return dt;
            }
        }

        /// <summary>
        /// Each tick reruns the full query and rebuilds the pager.
        /// </summary>
        protected void Timer1_Tick(object sender, EventArgs e)
        {
            Bind();
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            db.Sending.DeleteSendingTran();

            // The cache entry is dropped after the delete so that its next use does not read the
            // old value.
            swq.Cache.RemoveCache("caExistSMS");

            Bind();
        }
        protected void cbxAutoRefresh_CheckedChanged(object sender, EventArgs e)
        {
            // Timer1.Enabled always ends equal to cbxAutoRefresh.Checked.
            if (cbxAutoRefresh.Checked)
            {
                Timer1.Enabled = true;
            }
            else
            {
                Timer1.Enabled = false;
            }
        }
    }
}
