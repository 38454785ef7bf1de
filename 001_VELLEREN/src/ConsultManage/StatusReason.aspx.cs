/*
 * Maintains the list of status reasons, each tied to a status. Page_Load checks permissions and,
 * on first load, fills the status list with a "共享" first item and binds the grid. Adding, updating
 * and deleting pass data to db.StatusReason, and only when that returns true is the
 * "caStatusReason" cache entry removed and the grid rebound. The Up and Do commands reorder rows
 * through swq.Web.SetOrders, using the row index that GridView1_RowCreated puts into each button's
 * CommandArgument.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using VELLEREN;
using VELLEREN.UserCol;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.ConsultManage
{
    public class StatusReason : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected TextBox tbxStatusReasonName;
        protected DropDownList ddlStatus;
        protected Button btnAdd;
        protected HyperLink hlkUp;
        protected GridView GridView1;
        protected Literal litPagerButton;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            // Both checks run on every request; the lists are filled only on the first load and
            // are kept across postbacks.
            CallPurview(Purviews.客服_顾问管理者_客户状态设置);

            if (!IsPostBack)
            {
                ddlStatus.DataSource = swq.Cache.Fill(swq.Cache.GetStatus(), "共享");
                ddlStatus.DataTextField = "StatusName";
                ddlStatus.DataValueField = "StatusID";
                ddlStatus.DataBind();
                Bind();
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Rebinding with the new EditIndex makes GridView1_RowDataBound fill that row's status
            // list.
            GridView1.EditIndex = e.NewEditIndex;
            this.Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            DropDownList ddlStatus = (DropDownList)row.FindControl("ddlStatus");
            DropDownList ddlLockState = (DropDownList)row.FindControl("ddlLockState");
            int ResultID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // The name comes from the first control in cell 1, cast to TextBox. Status and lock
            // state come from the row's drop-downs, and both are parsed as ints.
            bool flag = VELLEREN.db.StatusReason.UpdateStatusReasonTran(((TextBox)row.Cells[1].Controls[0]).Text, int.Parse(ddlStatus.SelectedItem.Value), int.Parse(ddlLockState.SelectedItem.Value), ResultID);
            if (flag)
            {
                // EditIndex is reset and the cache entry removed before Bind, so the rebind
                // renders read-only rows; the log entry is written last.
                this.GridView1.EditIndex = -1;
                swq.Cache.RemoveCache("caStatusReason");
                Bind();
                swq.Web.InsertSysLog(UserEvent.Update);
            }
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }
        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "Up" || e.CommandName == "Do")
            {
                // SetOrders is given the table name, the key column, the grid and the command
                // event. The grid is rebound only when it returns true.
                if (swq.Web.SetOrders("StatusReason", "StatusReasonID", GridView1, e))
                {
                    Bind();
                }
            }
        }
        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // RowCreated also runs when rows are rebuilt from view state on postback, so each Up
            // and Do button carries its row index when the command is raised.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                LinkButton btnUp = (LinkButton)e.Row.FindControl("btnUp");
                LinkButton btnDo = (LinkButton)e.Row.FindControl("btnDo");
                btnUp.CommandArgument = e.Row.RowIndex.ToString();
                btnDo.CommandArgument = e.Row.RowIndex.ToString();
            }
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int ResultID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            if (VELLEREN.db.StatusReason.DeleteStatusReasonTran(ResultID))
            {
                swq.Cache.RemoveCache("caStatusReason");
                this.Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }


        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            // The record is set to show all rows, with a page size of 20.
            record.AllShow = true;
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
                // When swq.LockedVisible is false, only rows with LockState = 1 are listed. Rows
                // are always ordered by Orders.
                cmd.CommandText = "Select * from StatusReason " + (swq.LockedVisible ? "" : " where StatusReason.LockState = 1 ") + " order by Orders asc";
                DataTable table = Pager.accRecord(cmd, record);
                return table;
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // Only an empty name is rejected with Rs.Messages.名称不能空; a name made only of spaces
            // passes this check.
            if (tbxStatusReasonName.Text != "")
            {
                bool flag = VELLEREN.db.StatusReason.InsertStatusReasonTran(tbxStatusReasonName.Text, int.Parse(this.ddlStatus.SelectedValue));
                if (flag)
                {
                    swq.Cache.RemoveCache("caStatusReason");
                    Bind();
                    tbxStatusReasonName.Text = "";
                }
            }
            else
            {
                Message.Show(Rs.Messages.名称不能空);
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                int StatusID = (int)drv["StatusID"];

                // An edited alternating row has RowState Edit | Alternate, so both values must be
                // tested to find the edit row.
                if (e.Row.RowState == DataControlRowState.Edit || e.Row.RowState == (DataControlRowState.Edit | DataControlRowState.Alternate))
                {
                    DropDownList ddlStatus = (DropDownList)e.Row.FindControl("ddlStatus");
                    ddlStatus.DataSource = swq.Cache.Fill(swq.Cache.GetStatus(), "共享");
                    ddlStatus.DataTextField = "StatusName";
                    ddlStatus.DataValueField = "StatusID";
                    ddlStatus.DataBind();
                    // The row's stored StatusID is selected after the list is filled from cache.
                    swq.Web.Selected(ddlStatus, StatusID);
                }
            }
        }

        public string GetStatusName(int StatusID)
        {
            DataTable table = swq.Cache.Fill(swq.Cache.GetStatus(), "共享");
            // Rows.Find needs a primary key on the table swq.Cache.Fill returns; an id with no
            // match yields "".
            DataRow dr = table.Rows.Find(StatusID);
            if (dr != null) return dr["StatusName"].ToString();
            return "";
        }
    }
}
