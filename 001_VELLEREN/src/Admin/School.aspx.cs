/*
 * Runs the school administration grid. After two permission checks, the first request fills
 * GridView1 with a 20-row page of School records ordered by Orders, and later postbacks act
 * through the grid's row events. Edit, cancel, update, delete and up/down reordering each change
 * the grid or the database and then call Bind again to redraw. Successful adds, updates and
 * deletes remove the "caSchool" cache entry before rebinding, and updates and deletes also write a
 * system log entry. New schools are limited by swq.SchoolCount, which is checked when the Add
 * button is rendered and again when it is clicked.
 */
using System;
using System.Data;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using System.Web;

namespace VELLEREN.Admin
{
    public class School : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.TextBox tbxSchoolName;
        protected System.Web.UI.WebControls.Button btnAdd;
        protected GridView GridView1;
        protected Literal litPagerButton;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Both checks run on every request, postbacks included, before any data is loaded.
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_校区管理);

            // Binding only on the first request lets postback events see the grid as it was
            // posted; each handler that changes the grid rebinds on its own.
            if (!IsPostBack)
            {
                Bind();
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Setting EditIndex and rebinding makes that row render with its edit template, which
            // RowUpdating later reads.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            DropDownList ddlLockSate = (DropDownList)row.FindControl("ddlLockState");

            // ClassID holds the school's key from the grid's DataKeys for the edited row.
            int ClassID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            //卡显示坐标拆分
            string[] CardX_Y = ((TextBox)row.Cells[5].Controls[1]).Text.Trim().Split(',');

            // Both coordinates default to 0 and are parsed only when the text splits into exactly
            // two parts: "12.5,30" gives 12.5 and 30, while "12.5" or "1,2,3" leave both at 0.
            decimal CardX = 0, CardY = 0;
            if (CardX_Y.Length == 2)
            {
                CardX = swq.Tools.GetDecimal(CardX_Y[0], 0/*default value*/);
                CardY = swq.Tools.GetDecimal(CardX_Y[1], 0/*default value*/);
            }

            // Cells 1 to 4 are read through Controls[1], so the column order and template layout
            // in the markup decide which value goes to which argument; only the cell 2 text passes
            // through swq.Tools.ToDBC.
            bool Bool = db.School.UpdateSchoolTran(((TextBox)row.Cells[1].Controls[1]).Text.Trim(), swq.Tools.ToDBC(((TextBox)row.Cells[2].Controls[1]).Text.Trim()), ((TextBox)row.Cells[3].Controls[1]).Text.Trim(),
                 ((TextBox)row.Cells[4].Controls[1]).Text.Trim(),CardX ,CardY,
                int.Parse(ddlLockSate.SelectedItem.Value), ClassID);
            // When the update returns false, the row stays in edit mode and no log entry is
            // written.
            if (Bool)
            {
                GridView1.EditIndex = -1;
                // The entry is dropped before Bind, which reads the cached school table for its
                // limit check.
                swq.Cache.RemoveCache("caSchool");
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
            // Only the "Up" and "Do" commands from the row buttons are handled; any other command
            // name falls through untouched.
            if (e.CommandName == "Up" || e.CommandName == "Do")
            {
                // SetOrders gets the table and key column names plus the event, whose argument is
                // the row index set in RowCreated; reordering rebinds but does not remove the
                // cache entry.
                if (swq.Web.SetOrders("School", "SchoolID", GridView1, e))
                {
                    Bind();
                }
            }
        }

        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                LinkButton btnUp = (LinkButton)e.Row.FindControl("btnUp");
                LinkButton btnDo = (LinkButton)e.Row.FindControl("btnDo");
                // RowCreated also runs when the grid is rebuilt on postback, so each data row's up
                // and down buttons carry their current row index.
                btnUp.CommandArgument = e.Row.RowIndex.ToString();
                btnDo.CommandArgument = e.Row.RowIndex.ToString();
            }
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int ClassID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // On a failed delete nothing is rebound or logged.
            if (db.School.DeleteSchoolTran(ClassID))
            {
                swq.Cache.RemoveCache("caSchool");
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }
        private void Bind()
        {
            // PagerButton is called after bind, so it renders from the same record object that
            // Pager.accRecord was given.
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = true;
            GridView1.DataSource = bind(record);
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
            //校区数量达到限制后，不允许添加。
            if (swq.SchoolCount > 0)
            {
                // Only rows with LockState = 1 are counted. With SchoolCount 3 and three such
                // rows, the Add button is disabled; a SchoolCount of 0 or less applies no limit.
                int schoolCount = swq.Cache.GetSchool().Select("LockState = 1").Length;
                if (schoolCount >= swq.SchoolCount)
                {
                    btnAdd.Enabled = false;
                }
            }

        }
        /// <summary>
        /// When swq.LockedVisible is false, only rows with LockState = 1 are listed. The connection
        /// is disposed when the using block ends, so accRecord must finish reading before it
        /// returns.
        /// </summary>
        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;

                cmd.CommandText = "Select * from School " + (!swq.LockedVisible ? " where School.LockState = 1 " : "") + " order by Orders asc";
                DataTable myTable = Pager.accRecord(cmd, record);
                return myTable;
            }
        }
        protected void btnAdd_Click(object sender, System.EventArgs e)
        {
            // A name made only of spaces counts as empty and shows the message instead of
            // inserting.
            if (tbxSchoolName.Text.Trim() != "")
            {
                // ValidateSchool repeats the limit check at click time, because the button state
                // was set on an earlier request; VerifyPost runs next, before the insert.
                ValidateSchool();
                VerifyPost();
                // Only the name is inserted; the other columns are filled later through the grid's
                // edit row.
                bool Bool = db.School.InsertSchoolTran(tbxSchoolName.Text.Trim());
                if (Bool)
                {
                    swq.Cache.RemoveCache("caSchool");
                    Bind();
                    tbxSchoolName.Text = "";
                }
            }
            else
            {
                Message.Show("名称不能空");
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                int SchoolID = (int)drv["SchoolID"];
                // Only the row with SchoolID 1 is passed to swq.Web.VisualDelButtons; the cast
                // needs SchoolID to come back as an int.
                if (SchoolID == 1) swq.Web.VisualDelButtons(e.Row);
            }
        }

        /// <summary>
        /// Uses the same rule as Bind: with SchoolCount 5 and five rows with LockState = 1, it
        /// calls Message.ShowTransfer(303).
        /// </summary>
        private void ValidateSchool()
        {
            if (swq.SchoolCount > 0)
            {
                int schoolCount = swq.Cache.GetSchool().Select("LockState = 1").Length;
                if (schoolCount >= swq.SchoolCount)
                {
                    Message.ShowTransfer(303);
                }
            }

        }
    }
}
