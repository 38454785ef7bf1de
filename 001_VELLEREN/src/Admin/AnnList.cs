/*
 * Lists announcements from the Ann table, newest first, in a paged grid, and lets an authorized
 * user delete one or clear them. Page_Load checks the permission group and permission. On the
 * first request Bind sets up a 20-row VirtualRecord, bind runs the query through Pager.accRecord,
 * and the grid and pager buttons are filled. Both delete handlers call db.Ann, rebind the grid and
 * write a system log entry.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Data.OleDb;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace VELLEREN.Admin
{
    public partial class AnnList : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.媒体管理权限);
            CallPurview(Purviews.媒体_媒体管理员_系统公告管理);
            swq.JScript.regWin();
            // Grid data is bound only on the first request; postbacks keep it from view state
            // until a handler calls Bind again.
            if (!IsPostBack)
            {
                Bind();
                this.DataBind();
            }
        }
        #region GridView的操作
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = false;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        private DataTable bind(VirtualRecord record)
        {
            // The DataTable is returned inside the using block, so the connection closes as soon
            // as Pager.accRecord has produced it.
            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();

                OleDbCommand cm = new OleDbCommand();
                cm.Connection = cn;

                cm.CommandText = "Select * from Ann order by DateAndTime desc";

                DataTable dt = Pager.accRecord(cm, record);
                return dt;
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int AnnID = Convert.ToInt32(this.GridView1.DataKeys[e.RowIndex].Value);
            db.Ann.DeleteAnnTran(AnnID);
            // Rebinding after the delete keeps the grid and pager in step with the table.
            Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }
        #endregion
        protected void btnClear_Click(object sender, EventArgs e)
        {
            db.Ann.DeleteAnnTran();
            Bind();
            swq.Web.InsertSysLog(UserEvent.Delete);
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }
    }
}
