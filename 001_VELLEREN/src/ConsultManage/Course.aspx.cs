/*
 * Lists course records in a grid and lets a permitted user add, rename, lock or unlock, reorder
 * and delete them. Each write goes through a db.PotCourse transaction method. Only when that
 * method returns true does the page remove the "caPotCourse" cache entry and rebind the grid, and
 * updates and deletes then log a system event. Reads query the PotCourse table directly through
 * Pager.accRecord.
 */
using System;
using System.Data;
using System.Web;
using System.Data.OleDb;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace VELLEREN.ConsultManage
{
    public partial class Course : autoUserInfo
    {
        /// <summary>
        /// Both permission checks run on every request, postbacks included, and come before any
        /// data is bound.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_顾问管理者_咨询课程设置);
            if (!IsPostBack)
            {
                Bind();
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        /// <summary>
        /// The name is the trimmed text of the second control in cell 1, cast to TextBox, so
        /// reordering the template breaks the cast. The key comes from DataKeys, not from the
        /// cells.
        /// </summary>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            DropDownList ddlLockState = (DropDownList)row.FindControl("ddlLockState");
            int id = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            bool b = db.PotCourse.UpdateCourseTran(
                ((TextBox)row.Cells[1].Controls[1]).Text.Trim(),
                int.Parse(ddlLockState.SelectedItem.Value),
                id
            );

            // On a false result nothing is reset, so the row stays in edit mode with the user's
            // input still shown.
            if (b)
            {
                GridView1.EditIndex = -1;
                swq.Cache.RemoveCache("caPotCourse");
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
            // Only the Up and Do commands are handled here; Edit and Delete reach their own row
            // events.
            if (e.CommandName == "Up" || e.CommandName == "Do")
            {
                if (swq.Web.SetOrders("PotCourse", "CourseID", GridView1, e))
                {
                    Bind();
                }
            }
        }

        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // Stamps each row's up and down buttons with the row index, so RowCommand can tell
            // SetOrders which row was clicked.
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
            int id = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            if (db.PotCourse.DeleteCourseTran(id))
            {
                swq.Cache.RemoveCache("caPotCourse");
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        private void Bind()
        {
            // PageSize is 20 with AllShow set. PagerButton reads the same record instance that
            // accRecord was given, so it must run after bind.
            VirtualRecord record;

            record = new VirtualRecord();
            record.PageSize = 20;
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
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;
                // When swq.LockedVisible is false, only rows with LockState 1 are listed.
                // Ascending Orders gives the display order.
                comm.CommandText = "Select * from PotCourse " + (!swq.LockedVisible ? " where PotCourse.LockState = 1 " : "") + " order by Orders asc";
                DataTable dt = Pager.accRecord(comm, record);
                return dt;
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // Blank or whitespace-only names are rejected with a message. The text box is cleared
            // only after a successful insert, so failed input stays for another try.
            if (tbxCourseName.Text.Trim() != "")
            {
                bool b = db.PotCourse.InsertCourseTran(tbxCourseName.Text.Trim());
                if (b)
                {
                    swq.Cache.RemoveCache("caPotCourse");
                    Bind();
                    tbxCourseName.Text = "";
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
                DataRowView row = (DataRowView)e.Row.DataItem;
                int id;

                id = (int)row["CourseID"];
                // The course with CourseID 1 is the only row passed to swq.Web.VisualDelButtons.
                if (id == 1)
                {
                    swq.Web.VisualDelButtons(e.Row);
                }
            }
        }
    }
}
