/*
 * Lists suppliers from the Provider table in a GridView and lets the user add, edit, delete and
 * reorder them. Each handler that changes data calls the matching Provider method. Only when that
 * call returns true does the handler remove the "caProvider" cache entry, rebind through Bind and,
 * for update and delete, write a system log entry. Bind creates a VirtualRecord and hands it
 * through bind to Pager.accRecord, then builds the pager literal from that same record. Rows are
 * listed in Orders order, and the Up/Do commands go through swq.Web.SetOrders.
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
using System.Data.SqlClient;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Commodity
{
    public class AddProvider : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected TextBox tbxProviderName;
        protected Button btnAdd;
        protected GridView GridView1;
        protected Literal litPagerButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both permission checks run on every request, postbacks included, before the grid is
            // bound or any event handler runs.
            this.CallPurviewGroup(PurviewGroup.仓库管理权限);
            this.CallPurview(Purviews.仓库_仓管_供应商管理);

            // The grid is bound here only on first load; on postbacks each handler that changes
            // the grid calls Bind itself.
            if (!this.IsPostBack)
            {
                Bind();
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Setting EditIndex alone does not redraw the grid; the rebind is what renders the row
            // at NewEditIndex in edit mode.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // Values are read by cell position and by control index inside each cell, so cells 1
            // to 4 must keep the name, contact, phone and address text boxes in this order or the
            // casts fail.
            GridViewRow theRow = GridView1.Rows[e.RowIndex];
            DropDownList ddlLockState = (DropDownList)theRow.FindControl("ddlLockState");
            int id = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            string ProviderName = ((TextBox)theRow.Cells[1].Controls[1]).Text.Trim();
            string ContactName = ((TextBox)theRow.Cells[2].Controls[1]).Text.Trim();
            // Only the phone text is passed through swq.Tools.ToDBC before saving; the other
            // fields are just trimmed.
            string UnitePhone = swq.Tools.ToDBC(((TextBox)theRow.Cells[3].Controls[1]).Text.Trim());
            string Address = ((TextBox)theRow.Cells[4].Controls[1]).Text.Trim();
            int LockState = int.Parse(ddlLockState.SelectedItem.Value);
            // If the update returns false, EditIndex is left as it is, the row stays in edit mode
            // with the user's input, and nothing is logged.
            bool lol = db.Provider.UpdateProviderTran(ProviderName, ContactName, UnitePhone, Address, LockState, id);
            if (lol)
            {
                // The cache entry is removed before the rebind and the log entry, and only after a
                // successful update.
                GridView1.EditIndex = -1;
                swq.Cache.RemoveCache("caProvider");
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
            // Only the Up and Do commands are handled. swq.Web.SetOrders gets the table name, key
            // column, grid and event, and the grid is rebound only when it returns true.
            if (e.CommandName == "Up" || e.CommandName == "Do")
            {
                if (swq.Web.SetOrders("Provider", "ProviderID", GridView1, e))
                {
                    Bind();
                }
            }
        }
        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Each data row's Up and Do buttons carry their row index as CommandArgument,
                // which reaches RowCommand inside e. Setting it in RowCreated gives the buttons
                // this value on postbacks as well as on data binding.
                LinkButton btnUp = (LinkButton)e.Row.FindControl("btnUp");
                LinkButton btnDo = (LinkButton)e.Row.FindControl("btnDo");
                btnUp.CommandArgument = e.Row.RowIndex.ToString();
                btnDo.CommandArgument = e.Row.RowIndex.ToString();
            }
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The key comes from DataKeys at the clicked row index, so the grid's DataKeyNames
            // must name the provider id column.
            int id = System.Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            bool lol = db.Provider.DeleteProviderTran(id);
            if (lol)
            {
                swq.Cache.RemoveCache("caProvider");
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        private void Bind()
        {
            VirtualRecord vr = new VirtualRecord();
            // The same vr object goes to bind and then to PagerButton, so the pager is built from
            // the record the query was run with.
            vr.PageSize = Pager.PageSize20;
            vr.AllShow = true;

            GridView1.DataSource = bind(vr);
            GridView1.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(vr);
        }
        private DataTable bind(VirtualRecord record)
        {
            // The connection is opened and disposed inside bind, so Pager.accRecord runs while it
            // is still open and the DataTable is returned from inside the using block.
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;

                // When swq.LockedVisible is false, only rows whose LockState is 1 are listed; rows
                // are always sorted by Orders ascending.
                string strSQL = "Select * from Provider " + (swq.LockedVisible ? "" : " where LockState = 1 ") + " order by Orders asc";
                cmd.CommandText = strSQL;

                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // The name is trimmed before the empty check, so a name of only spaces shows the
            // empty-name message instead of being inserted.
            if (tbxProviderName.Text.Trim() != "")
            {
                bool lol = db.Provider.InsertProviderTran(this.tbxProviderName.Text.Trim());
                if (lol)
                {
                    swq.Cache.RemoveCache("caProvider");
                    Bind();
                    tbxProviderName.Text = "";
                }
                // A failed insert returns here without a message and leaves the text box as typed.
                return;
            }
            Message.Show(Rs.Messages.名称不能空);
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }
    }
}
