/*
 * Lets a user with the finance rights list, add, edit, reorder and delete rows of the Account
 * table in GridView1. Each change that succeeds clears the "caAccount" cache entry and calls Bind,
 * so the grid reloads from the database sorted by Orders. Editing follows the GridView EditIndex
 * pattern: set the index, then rebind. Updates and deletes also write a system log entry.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data;
using System.Web.Configuration;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Finance
{
    public partial class Account : autoUserInfo
    {


        /// <summary>
        /// The two permission calls run on every request, postbacks included. The grid is bound
        /// here only on first load. On postback the grid comes back from view state, and each
        /// handler rebinds after it changes something.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.财务管理权限);
            CallPurview(Purviews.财务_财务_帐户设置);
            if (!IsPostBack)
            {
                Bind();
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Setting EditIndex alone does not redraw the grid. The rebind is what makes the
            // chosen row render with its edit controls.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // The new values are read by position. Cells 1 and 2 must each hold a TextBox as their
            // first control, so moving columns in the markup breaks these casts. Lock state comes
            // from the ddlLockState template control, and int.Parse throws if its value is not
            // numeric.
            GridViewRow row = GridView1.Rows[e.RowIndex];
            DropDownList _ddlLockState = (DropDownList)row.FindControl("ddlLockState");
            int ID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            bool result = db.Account.UpdateAccountTran(
                ((TextBox)row.Cells[1].Controls[0]).Text,
                ((TextBox)row.Cells[2].Controls[0]).Text,
                int.Parse(_ddlLockState.SelectedItem.Value),
                ID
            );
            // If the update returns false, the row stays in edit mode, the cache is kept and
            // nothing is logged.
            if (result)
            {
                GridView1.EditIndex = -1;
                swq.Cache.RemoveCache("caAccount");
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
            // Only the "Up" and "Do" commands are handled. Their row index arrives through the
            // CommandArgument that RowCreated sets. SetOrders gets the table name, the key column
            // and the grid.
            if (e.CommandName == "Up" || e.CommandName == "Do")
            {
                if (swq.Web.SetOrders("Account", "AccountID", GridView1, e))
                {
                    Bind();
                }
            }
        }

        /// <summary>
        /// RowCreated runs for every row each time rows are built, including when they are rebuilt
        /// from view state. So btnUp and btnDo carry their row index by the time RowCommand fires.
        /// Both buttons must exist in every data row, or the assignment throws.
        /// </summary>
        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                LinkButton btnUp = ((LinkButton)e.Row.FindControl("btnUp"));
                LinkButton btnDo = ((LinkButton)e.Row.FindControl("btnDo"));
                btnUp.CommandArgument = e.Row.RowIndex.ToString();
                btnDo.CommandArgument = e.Row.RowIndex.ToString();
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int ID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            if (db.Account.DeleteAccountTran(ID))
            {
                swq.Cache.RemoveCache("caAccount");
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        private void Bind()
        {
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 20;
            // The same VirtualRecord is passed to Pager.accRecord to load the data and then to
            // Pager.PagerButton to render the pager text.
            vr.AllShow = true;

            GridView1.DataSource = bind(vr);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(vr);
        }

        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection cn = new OleDbConnection(db.ConnectionString))
            {
                cn.Open();

                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cn;

                // When swq.LockedVisible is false, only rows with LockState = 1 are listed;
                // otherwise every row is listed. Ascending Orders is the listing order that Up and
                // Do act on.
                cmd.CommandText = "Select * from Account "
                    + (swq.LockedVisible ? "" : " where Account.LockState = " + 1 + " ")
                    + " order by Orders asc";

                DataTable accRecord = Pager.accRecord(cmd, record);
                return accRecord;
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // Only the exact empty string is rejected, so a name of spaces passes. The new account
            // is inserted with "" as its second value.
            if (tbxAccountName.Text != "")
            {
                bool result = db.Account.InsertAccountTran(tbxAccountName.Text, "");
                if (result)
                {
                    swq.Cache.RemoveCache("caAccount");
                    Bind();
                    tbxAccountName.Text = "";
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
            }
        }

    }
}
