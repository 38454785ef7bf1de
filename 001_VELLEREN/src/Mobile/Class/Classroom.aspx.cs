/*
 * Lists classrooms with their school names in pages of 20 and lets the user add, edit, delete and
 * reorder them. Page_Load applies the SchoolID from the query string to ddlSchool and then calls
 * Bind. Bind builds a VirtualRecord from the "page" query value and passes it to bind, which runs
 * the filtered query through Pager.accRecord, and then to Pager.PagerButton for the pager markup.
 * The repeater keeps the row being edited in the ViewState-backed id property, and ItemDataBound
 * reads that property to choose each row's panel. Each successful insert, update or delete removes
 * the caClassroom cache entry before rebinding.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Data.SqlClient;
using VELLEREN.Mobile.User_Col;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Class
{
    public class Classroom : VELLEREN.m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm Form1;
        protected col_Header col_Header1;
        protected TextBox tbxClassroomName;
        protected TextBox tbxSeating;
        protected DropDownList ddlSchool;
        protected Button btnGo;
        protected Button btnAdd;
        protected GridView GridView1;
        protected Repeater repBlock;
        protected Literal litPagerButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_教室管理);
            col_Header1.SelectedModule = Module.jiaowu;
            if (!IsPostBack)
            {
                // Binds the page's own data-binding expressions before the query-string school is
                // selected and before Bind reads ddlSchool.SelectedValue.
                this.DataBind();
                // When ddlSchool is disabled, the SchoolID query value is ignored and the list
                // keeps its current selection.
                if (ddlSchool.Enabled)
                {
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }
                Bind();
            }
        }
        private void Bind()
        {
            // The page size is 20 and the page index is zero-based: ?page=3 gives CurrentPageIndex
            // 2, no page value gives 0, and a non-numeric value makes int.Parse throw.
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = true;
            record.Mobile = swq.Mobile;

            // ddlSchool.SelectedValue must parse as an integer; a value of 0 or less means bind
            // adds no school filter.
            repBlock.DataSource = bind(record, int.Parse(ddlSchool.SelectedValue));
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        private DataTable bind(VirtualRecord record, int SchoolID)
        {
            // The connection is open only while the query runs; both using blocks dispose of it
            // and the command once the table is returned.
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                using (OleDbCommand comm = new OleDbCommand())
                {
                    comm.Connection = conn;
                    string whereString = null;
                    if (!swq.LockedVisible)
                    {
                        whereString = " Classroom.LockState = 1";
                    }
                    if (SchoolID > 0)
                    {
                        // Appends the school filter after any lock-state clause, joined by the
                        // text that swq.Data.And returns for that clause. For example,
                        // LockedVisible false and SchoolID 5 give the LockState = 1 test, the
                        // joiner, then Classroom.SchoolID = @SchoolID, with 5 bound as an integer
                        // parameter.
                        whereString = whereString + swq.Data.And(whereString) + " Classroom.SchoolID = @SchoolID";
                        comm.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                    }
                    // The join condition is always present, so any filter is added after " and ";
                    // with no filter the query keeps only the join and the ordering by
                    // Classroom.Orders.
                    whereString = "Select ClassroomID,ClassroomName,Classroom.SchoolID,SchoolName,Classroom.LockState,Seating,Classroom.Orders from Classroom,School where Classroom.SchoolID = School.SchoolID" + (string.IsNullOrEmpty(whereString) ? "" : " and " + whereString) + " order by Classroom.Orders asc";
                    comm.CommandText = whereString;
                    DataTable table = Pager.accRecord(comm, record);

                    return table;
                }

            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // A name that is blank after trimming is rejected with a message; a non-blank name is
            // passed on untrimmed.
            if (tbxClassroomName.Text.Trim() != "")
            {
                // A school value of 0 or less, which the list filter treats as all schools, cannot
                // receive a new classroom.
                if (Convert.ToInt32(ddlSchool.SelectedItem.Value) > 0)
                {
                    bool flag = db.Classroom.InsertClassroomTran(tbxClassroomName.Text, swq.Tools.GetInt(tbxSeating.Text.Trim()), Convert.ToInt32(ddlSchool.SelectedItem.Value));
                    // When the insert returns false, no message is shown and the inputs keep their
                    // text.
                    if (flag)
                    {
                        swq.Cache.RemoveCache("caClassroom");
                        Bind();
                        tbxClassroomName.Text = "";
                        tbxSeating.Text = "";
                    }
                }
                else
                {
                    Message.Show("请选择校区。", true);
                }
            }
            else
            {
                Message.Show(Rs.Messages.名称不能空, true);
            }
        }
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (ddlSchool.SelectedItem != null)
            {
                // The school filter is carried in the query string, so Page_Load applies it on the
                // new request.
                Response.Redirect(string.Format("Classroom.aspx?SchoolID={0}", ddlSchool.SelectedItem.Value));
            }
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Puts the row into edit mode and rebinds, then finds that row's school list; users
            // whose UserInfo.SchoolID is positive cannot move a classroom to another school.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
            DropDownList ddlSchoolG = (DropDownList)GridView1.Rows[e.NewEditIndex].FindControl("ddlSchool");
            if (UserInfo.SchoolID > 0)
            {
                ddlSchoolG.Enabled = false;
            }
        }
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            DropDownList ddlSchool = (DropDownList)row.FindControl("ddlSchool");
            DropDownList ddlLockState = (DropDownList)row.FindControl("ddlLockState");
            int id = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // Takes the name from the first control in cell 1 and the seating from cell 2, both
            // cast to TextBox, and the key from DataKeys at the same row index.
            bool flag = db.Classroom.UpdateClassroomTran(((TextBox)(row.Cells[1].Controls[0])).Text, swq.Tools.GetInt(((TextBox)row.Cells[2].Controls[0]).Text), int.Parse(ddlSchool.SelectedItem.Value), int.Parse(ddlLockState.SelectedItem.Value), id);
            if (flag)
            {
                GridView1.EditIndex = -1;
                swq.Cache.RemoveCache("caClassroom");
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
            if ((e.CommandName == "Up") || (e.CommandName == "Do"))
            {
                // Up and Do reach SetOrders together with e, which carries the row index that
                // RowCreated placed in each button's CommandArgument.
                bool falg = swq.Web.SetOrders("Classroom", "ClassroomID", GridView1, e);
                if (falg)
                {
                    Bind();
                }
            }
        }
        protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                LinkButton lb_up = (LinkButton)e.Row.FindControl("btnUp");
                LinkButton lb_do = (LinkButton)e.Row.FindControl("btnDo");
                lb_up.CommandArgument = e.Row.RowIndex.ToString();
                lb_do.CommandArgument = e.Row.RowIndex.ToString();
            }
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int id = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            if (db.Classroom.DeleteClassroomTran(id))
            {
                swq.Cache.RemoveCache("caClassroom");
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // On hover, the row's class is saved in the script variable currentClass; on
                // mouse-out it is restored from that variable.
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
            }
        }


        #region 放进Pager里的

        public int id
        {
            set { ViewState["id"] = value; }
            // A missing ViewState entry reads as -1, meaning no repeater row is in edit mode;
            // because the value is held in ViewState, it survives postbacks.
            get { return Convert.ToInt32(ViewState["id"] == null ? "-1" : ViewState["id"]); }
        }
 
   

        /// <summary>
        /// Edit and Cancel only change id, while Update and Delete take the classroom ID from
        /// CommandArgument. Bind runs after every command, so ItemDataBound redraws the panels
        /// against the current id even when nothing was saved.
        /// </summary>
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                id = int.Parse(e.CommandArgument.ToString());
            }
            else if (e.CommandName == "Cancel")
            {
                id = -1;
            }
            else if (e.CommandName == "Update")
            {
                int classroomid = Convert.ToInt32(e.CommandArgument);
                // FindControl on e.Item returns this row's edit controls, not the page-level
                // inputs that share their IDs.
                TextBox tbxClassroomNameG = (TextBox)e.Item.FindControl("tbxClassroomName");
                TextBox tbxSeatingG = (TextBox)e.Item.FindControl("tbxSeating");
                DropDownList ddlSchoolG = (DropDownList)e.Item.FindControl("ddlSchool");
                DropDownList ddlLockState = (DropDownList)e.Item.FindControl("ddlLockState");
                bool flag = db.Classroom.UpdateClassroomTran(tbxClassroomNameG.Text.Trim(), swq.Tools.GetInt(tbxSeatingG.Text), int.Parse(ddlSchoolG.SelectedItem.Value), int.Parse(ddlLockState.SelectedItem.Value), classroomid);
                if (flag)
                {
                    // The row leaves edit mode only after a successful update; on failure it stays
                    // in its edit panel.
                    id = -1;
                    swq.Cache.RemoveCache("caClassroom");
                    swq.Web.InsertSysLog(UserEvent.Update);
                }
            }
            else if (e.CommandName == "Delete")
            {
                int classroomid = Convert.ToInt32(e.CommandArgument);
                if (db.Classroom.DeleteClassroomTran(classroomid))
                {
                    swq.Cache.RemoveCache("caClassroom");
                    swq.Web.InsertSysLog(UserEvent.Delete);
                }
            }
            Bind();
        }

        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                DataRowView dr = (DataRowView)e.Item.DataItem;
                string rclassroomid = dr["ClassroomID"].ToString();
                // IDs are compared as strings: with id 7, the row whose ClassroomID is 7 shows
                // plEdit and the other rows show plItem; with id -1, the rows show plItem.
                if (rclassroomid != id.ToString())
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                }
                else
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = true;
                }
            }
        }
        #endregion
    }
}
