/*
 * Lists consultation courses from PotCourse in pages of 20 and lets the user add, rename, lock or
 * unlock, and delete them inline. Rows with LockState 1 are the only ones shown when
 * swq.LockedVisible is false. Bind turns the "page" query value into a VirtualRecord, bind runs
 * the query through Pager.accRecord, and the pager markup comes from the same record. The
 * ViewState-backed id names the row in edit mode, and ItemDataBound reads it to switch panels and
 * to disable deleting CourseID 1. Each successful change removes the caPotCourse cache entry.
 */
using VELLEREN.Mobile;
using VELLEREN.Mobile.Consultant;
using VELLEREN.Mobile.User_Col;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace VELLEREN.Mobile.Consultant
{
    public class Course : m.autoUserInfo
    {
        protected HtmlLink mobileCss;
        protected HtmlForm Form1;
        protected col_Header col_Header1;
        protected TextBox tbxCourseName;
        protected Button btnAdd;
        protected Repeater repBlock;
        protected Literal litPagerButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_顾问管理者_咨询课程设置);
            if (!IsPostBack)
            {
                // Binding happens only on the first load; each postback handler rebinds after
                // doing its work.
                Bind();
            }
        }

        /// <summary>
        /// 选中修改行 ID
        /// </summary>
        public int id
        {
            set { ViewState["id"] = value; }
            // A missing ViewState entry reads as -1, meaning no row is in edit mode; because the
            // value is held in ViewState, it survives postbacks.
            get { return Convert.ToInt32(ViewState["id"] == null ? "-1" : ViewState["id"]); }
        }

        /// <summary>
        /// Edit and Cancel only set id, while Update and Delete take the course ID from
        /// CommandArgument. The final Bind runs for every command, so the panels always reflect the
        /// current id.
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
                int tmpCourseID = Convert.ToInt32(e.CommandArgument);
                TextBox tbxCourseNameG = (TextBox)e.Item.FindControl("tbxCourseName");
                DropDownList ddlLockState = (DropDownList)e.Item.FindControl("ddlLockState");
                // The lock state comes from the row's ddlLockState, which must hold an integer
                // value.
                bool flag = db.PotCourse.UpdateCourseTran(tbxCourseNameG.Text.Trim(), int.Parse(ddlLockState.SelectedValue), tmpCourseID);
                if (flag)
                {
                    id = -1;
                    swq.Cache.RemoveCache("caPotCourse");
                    Bind();
                    swq.Web.InsertSysLog(UserEvent.Update);
                }
            }
            else if (e.CommandName == "Delete")
            {
                int courseID = Convert.ToInt32(e.CommandArgument);
                if (db.PotCourse.DeleteCourseTran(courseID))
                {
                    // A successful delete also clears id, so no stale row stays selected for
                    // editing.
                    id = -1;
                    swq.Cache.RemoveCache("caPotCourse");
                    Bind();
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
                string rcourseid = dr["CourseID"].ToString();
                // IDs are compared as strings: with id 4, the row whose CourseID is 4 shows plEdit
                // and the other rows show plItem.
                if (rcourseid != id.ToString())
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                }
                else
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = true;
                }

                DataRowView drv = (DataRowView)e.Item.DataItem;
                // The row with CourseID 1 cannot be deleted from this page: its button is disabled
                // and its container gets the disabled style. The cast requires the column to hold
                // an int.
                if ((int)drv["CourseID"] == 1)
                {
                    LinkButton lbnDelete = (LinkButton)e.Item.FindControl("lbnDelete");
                    HtmlContainerControl controlDelete = (HtmlContainerControl)e.Item.FindControl("divDelete");
                    lbnDelete.Enabled = false;
                    controlDelete.Attributes["class"] = "lab_button disabled";
                }
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            // The page index is zero-based, so ?page=2 gives 1 and no page value gives 0.
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = true;
            record.Mobile = swq.Mobile;

            repBlock.DataSource = bind(record);
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }
        private DataTable bind(VirtualRecord record)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                using (OleDbCommand comm = new OleDbCommand())
                {
                    comm.Connection = conn;
                    // Locked courses are filtered out unless swq.LockedVisible is true; both cases
                    // are ordered by Orders ascending.
                    comm.CommandText = "Select * from PotCourse" +  (swq.LockedVisible ? "" : " where PotCourse.LockState = 1 ") + " order by Orders asc";
                    DataTable table = Pager.accRecord(comm, record);

                    return table;
                }

            }
        }
        protected void btnAdd_Click(object sender, System.EventArgs e)
        {
            // A name that is blank after trimming is rejected with a message; otherwise the
            // trimmed name is inserted.
            if (tbxCourseName.Text.Trim() != "")
            {
                bool flag = db.PotCourse.InsertCourseTran(tbxCourseName.Text.Trim());
                if (flag)
                {
                    // After an insert, the cached course data is dropped and the list is rebound
                    // before the input is cleared.
                    swq.Cache.RemoveCache("caPotCourse");
                    Bind();
                    tbxCourseName.Text = "";
                }
            }
            else
            {
                Message.Show("名称不能空", true);
            }
        }
    }
}
