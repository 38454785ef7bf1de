/*
 * Maintains the Unit list: a paged grid where units can be added, renamed, given a lock state,
 * reordered and deleted. Every change goes through a db.Unit transaction call or
 * swq.Web.SetOrders. Only on success does the page reload the grid, so a failed change leaves the
 * display as it was. Edit mode is driven by GridView1.EditIndex, which must be set before Bind
 * re-renders the rows.
 */
namespace VELLEREN.Commodity
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using swq = VELLEREN.swq;

    public class Unit : autoUserInfo
    {
        protected Button btnAdd;
        protected HtmlLink linkStyle;
        protected Literal litPagerButton;
        protected GridView GridView1;
        protected HtmlForm Form1;
        protected TextBox tbxUnitName;

        /// <summary>
        /// Builds the query text and lets Pager.accRecord run it on the open connection, using the
        /// paging state in record. The connection is disposed when the using block ends, after
        /// accRecord has returned its DataTable. When swq.LockedVisible is false, only rows with
        /// LockState = 1 are listed, and rows always come in ascending Orders.
        /// </summary>
        private DataTable bind(VirtualRecord record)
        {
            DataTable accRecord;
            using (OleDbConnection cnn = new OleDbConnection(db.ConnectionString))
            {
                cnn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cnn;
                cmd.CommandText = "Select * from Unit " + (swq.LockedVisible ? "" : " where LockState = 1 ") + " order by Orders asc";
                accRecord = Pager.accRecord(cmd, record);
            }
            return accRecord;
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = true;
            this.GridView1.DataSource = this.bind(record);
            this.GridView1.DataBind();
            this.litPagerButton.Text = Pager.PagerButton(record);
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // An empty name is ignored without any message. The text box keeps its content when
            // the insert fails and is cleared only after success.
            if (this.tbxUnitName.Text != "")
            {
                bool flag = db.Unit.InsertUnitTran(this.tbxUnitName.Text);
                if (flag)
                {
                    // The "caUnit" cache entry is removed after every successful insert, update
                    // and delete. Any new write path should do the same.
                    swq.Cache.RemoveCache("caUnit");
                    this.Bind();
                    this.tbxUnitName.Text = "";
                }
            }
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            this.GridView1.EditIndex = -1;
            this.Bind();
        }

        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // Only the Up and Do commands reorder. SetOrders gets the table and key column names
            // along with the grid and the event, and the grid is reloaded only when it returns
            // true.
            if ((e.CommandName == "Up") || (e.CommandName == "Do"))
            {
                if (swq.Web.SetOrders("Unit", "UnitID", this.GridView1, e))
                {
                    this.Bind();
                }
            }
        }

        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                LinkButton button = (LinkButton) e.Row.FindControl("btnUp");
                LinkButton button2 = (LinkButton) e.Row.FindControl("btnDo");
                // Both buttons carry the row index as CommandArgument, which reaches SetOrders
                // inside the event args of RowCommand.
                button.CommandArgument = e.Row.RowIndex.ToString();
                button2.CommandArgument = e.Row.RowIndex.ToString();
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int val = Convert.ToInt32(this.GridView1.DataKeys[e.RowIndex].Value);
            if (db.Unit.DeleteUnitTran(val))
            {
                swq.Cache.RemoveCache("caUnit");
                this.Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            this.GridView1.EditIndex = e.NewEditIndex;
            this.Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = this.GridView1.Rows[e.RowIndex];
            DropDownList list = (DropDownList) row.FindControl("ddlLockState");
            int val = Convert.ToInt32(this.GridView1.DataKeys[e.RowIndex].Value);
            // Cells[1].Controls[0] assumes the name is the second column and is rendered as a
            // plain TextBox in edit mode; moving that column breaks the cast. The lock state value
            // comes from the ddlLockState template control.
            bool flag = db.Unit.UpdateUnitTran(((TextBox) row.Cells[1].Controls[0]).Text, int.Parse(list.SelectedItem.Value), val);
            if (flag)
            {
                // EditIndex is reset before Bind so that the reloaded grid leaves edit mode.
                this.GridView1.EditIndex = -1;
                swq.Cache.RemoveCache("caUnit");
                this.Bind();
                swq.Web.InsertSysLog(UserEvent.Update);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.CallPurviewGroup(PurviewGroup.仓库管理权限);
            this.CallPurview(Purviews.仓库_仓管_产品单位);
            if (!base.IsPostBack)
            {
                this.Bind();
            }
        }
    }
}
