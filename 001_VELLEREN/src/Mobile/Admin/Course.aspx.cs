/*
 * Serves an admin page that lists courses in a paged repeater and lets the user add, edit, lock
 * and delete them. Page_Load checks permissions on every request. On the first load it binds the
 * list, enables unit options by feature flag and sets the price label. Each postback that changes
 * data calls a db.Course routine, removes the "caCourse" cache entry and calls Bind again. The row
 * in edit mode is held in the view-state id property: repBlock_ItemCommand sets it before Bind,
 * and repBlock_ItemDataBound reads it while the repeater rebinds.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Data.OleDb;

using System.Web.Script.Serialization;


namespace VELLEREN.Mobile.Admin
{
    public partial class Course : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both permission checks run before any data is read, on postbacks as well as on the
            // first request.
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_课程管理);
            this.col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.xitong;

            if (!IsPostBack)
            {
                Bind();
                DataBind();

                // Items 2 and 1 of the unit list are disabled by index, depending on the two
                // feature flags, so this relies on the fixed item order in the markup.
                if (!swq.SupportHourClass)
                {
                    ddlUnit.Items[2].Enabled = false;
                }
                if (!swq.BigClass)
                {
                    ddlUnit.Items[1].Enabled = false;
                }
                StringBuilder sb = new StringBuilder();
                // A link to CourseType.aspx asking for a category appears only when the cached
                // course-type table has no rows; otherwise the announcement text is empty.
                if (swq.Cache.GetCourseType().Rows.Count == 0)
                {
                    sb.AppendFormat("<a href='{0}'>请先创建课程分类</a>。", "CourseType.aspx");
                }
                Ann1.Text = sb.ToString();

                // Called directly so the price label matches the unit selected on first load, not
                // only after the user changes the selection.
                ddlUnit_SelectedIndexChanged(ddlUnit, new EventArgs());
            }

        }
        private void Bind()
        {
            VirtualRecord VirtualRecord = new VirtualRecord();
            {
                // The query string page is 1-based and CurrentPageIndex is 0-based, so ?page=3
                // gives index 2. A missing value means page 1; a non-numeric value makes int.Parse
                // throw.
                int map = int.Parse(Request.QueryString["page"] ?? "1");
                VirtualRecord.PageSize = 20;
                VirtualRecord.CurrentPageIndex = map - 1;
                VirtualRecord.AllShow = true;
                VirtualRecord.Mobile = swq.Mobile;

                this.repBlock.DataSource = bind(VirtualRecord, Request.QueryString["CourseName"]);
                this.repBlock.DataBind();
                // The pager markup is built from the same VirtualRecord object that was just
                // handed to accRecord with the query.
                this.litPagerButton.Text = Pager.PagerButton(VirtualRecord);
            }
        }
        private DataTable bind(VirtualRecord VirtualRecord, string courseName)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand comm = new OleDbCommand();
                comm.Connection = conn;

                // strWhere starts as null and swq.Data.And receives the clauses gathered so far
                // before each append; " where " is added to the SQL only if at least one condition
                // was added.
                string strWhere = null;
                if (!string.IsNullOrEmpty(courseName))
                {
                    strWhere += swq.Data.And(strWhere) + "Course.CourseName like @CourseName";
                    // The search text is sent as an OLE DB parameter wrapped in % wildcards, so
                    // entering "art" matches any course name containing "art".
                    comm.Parameters.Add("@CourseName", OleDbType.VarChar).Value = "%" + courseName + "%";
                }
                // When locked records are hidden, only rows with LockState = 1 are listed.
                if (!swq.LockedVisible)
                {
                    strWhere += swq.Data.And(strWhere) + "Course.LockState = 1";
                }

                comm.CommandText = "Select Course.* from Course " + (strWhere == null ? "" : " where " + strWhere) + " order by Orders asc";

                // Paging and reading are left to Pager.accRecord; the connection opened above is
                // disposed when the using block exits after the table is returned.
                DataTable dt = Pager.accRecord(comm, VirtualRecord);
                return dt;
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (ddlCourseType.SelectedIndex == 0)
            {
                Message.Show("请先设置课程分类！", true);
            }
            if (tbxUnitPrice.Text.Trim() == "")
            {
                Message.Show("请设置课程费用！", true);
            }
            if (tbxCourseName.Text.Trim() == "")
            {
                Message.Show("请设置课程名称！", true);
            }

            // The insert branch runs only when the name is non-blank and both the unit and the
            // course type have a selection past index 0.
            if (tbxCourseName.Text.Trim() != "" && ddlUnit.SelectedIndex > 0 && ddlCourseType.SelectedIndex > 0)
            {
                // For unit value "2" (per lesson), a price at or above swq.MaxUnitPrice shows a
                // warning. decimal.Parse throws if the price text is not numeric.
                if (ddlUnit.SelectedValue == "2" && decimal.Parse(tbxUnitPrice.Text) >= swq.MaxUnitPrice)
                {
                    Message.Show("以“课时”为单位，价格填的是每课时的价格！您的输入值似乎过高？请详看注意事项第2条！", true);
                }
                // The duplicate check uses the name together with the major unit ID, so the same
                // name under a different unit passes this check.
                if (db.Course.GetCourseExist(tbxCourseName.Text.Trim(), CourseUnit.getMajorUnitID(ddlUnit.SelectedValue)) == 0)
                {
                    bool b = db.Course.InsertCourseTran(tbxCourseName.Text.Trim(), int.Parse(ddlCourseType.SelectedValue), ddlCourseType.SelectedItem.Text, decimal.Parse(tbxUnitPrice.Text), CourseUnit.getMajorUnitID(ddlUnit.SelectedValue), CourseUnit.getMajorUnitName(ddlUnit.SelectedValue), CourseUnit.getMinorUnitName(ddlUnit.SelectedValue), swq.Tools.GetInt(tbxLessonMinute.Text), "");
                    if (b)
                    {
                        // The cached course table is dropped only after a successful insert, so
                        // later cache reads pick up the new row.
                        swq.Cache.RemoveCache("caCourse");
                        Bind();
                    }
                }
                else
                {
                    Message.Show("课程名称已经存在！", true);
                }
            }
        }
        protected void btnSearch_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Sets the label by unit value: "1" shows a term price, "2" a per-lesson unit price, and
        /// anything else, including an unselected list, a plain price.
        /// </summary>
        protected void ddlUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlUnit.SelectedValue == "1")
            {
                labUnitPrice.Text = "学期价格：";
            }
            else if (ddlUnit.SelectedValue == "2")
            {
                labUnitPrice.Text = "课时单价：";
            }
            else
            {
                labUnitPrice.Text = "价格：";
            }

        }
        protected void gvddlUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddlUnitt = (DropDownList)sender;
        }

        /// <summary>
        /// CourseID of the row shown in edit mode, kept in view state across postbacks; -1, which
        /// is also returned when nothing is stored, means no row is being edited.
        /// </summary>
        public int id
        {
            get
            {
                return Convert.ToInt32(ViewState["id"] ?? "-1");
            }
            set
            {
                ViewState["id"] = value;
            }
        }
        /// <summary>
        /// Edit and Cancel only change id, and the Bind at the end redraws the panels. Update and
        /// Delete also rebind inside their branch when they succeed, so on success the list is
        /// bound twice.
        /// </summary>
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                this.id = int.Parse(e.CommandArgument.ToString());
            }
            else if (e.CommandName == "Cancel")
            {
                this.id = -1;
            }
            else if (e.CommandName == "Update")
            {
                int id = Convert.ToInt32(e.CommandArgument);

                TextBox tbxCourseName = (TextBox)e.Item.FindControl("tbxCourseName");
                DropDownList ddlLockState = (DropDownList)e.Item.FindControl("ddlLockState");
                DropDownList ddlUnit = (DropDownList)e.Item.FindControl("ddlUnit");
                DropDownList ddlTermUnit = (DropDownList)e.Item.FindControl("ddlTermUnit");
                TextBox tbxUnitPrice = (TextBox)e.Item.FindControl("tbxUnitPrice");
                TextBox tbxLessonMinute = (TextBox)e.Item.FindControl("tbxLessonMinute");
                DropDownList ddlCourseType = (DropDownList)e.Item.FindControl("ddlCourseType");

                decimal unitPrice;
                // The && short-circuits: a price that does not parse as a decimal skips the
                // update, and id keeps the row in edit mode. The course type and lock state values
                // go through int.Parse.
                bool b = decimal.TryParse(tbxUnitPrice.Text, out unitPrice) && db.Course.UpdateCourseTran(tbxCourseName.Text.Trim(), int.Parse(ddlCourseType.SelectedValue), ddlCourseType.SelectedItem.Text, unitPrice, CourseUnit.getMajorUnitID(ddlUnit.SelectedValue), CourseUnit.getMajorUnitName(ddlUnit.SelectedValue), CourseUnit.getMinorUnitName(ddlUnit.SelectedValue), swq.Tools.GetInt(tbxLessonMinute.Text), "", int.Parse(ddlLockState.SelectedValue), id);

                if (b)
                {
                    // Resetting id before Bind closes the edit panel on the redrawn row.
                    this.id = -1;
                    swq.Cache.RemoveCache("caCourse");
                    Bind();
                    swq.Web.InsertSysLog(UserEvent.Update);
                }
            }
            else if (e.CommandName == "Delete")
            {
                int id = Convert.ToInt32(e.CommandArgument);
                if (db.Course.DeleteCourseTran(id))
                {
                    this.id = -1;
                    swq.Cache.RemoveCache("caCourse");
                    Bind();
                    swq.Web.InsertSysLog(UserEvent.Delete);
                }
            }
            Bind();
        }
        /// <summary>
        /// 数据绑定其他控件
        /// </summary>
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            //数据模板绑定之后
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView drvSingle = (DataRowView)e.Item.DataItem;
                string strSingleID = drvSingle["CourseID"].ToString();
                // The comparison is between strings, the row's CourseID and the view-state id. The
                // matching row shows plEdit with its course type preselected; every other row
                // shows plItem.
                if (strSingleID != id.ToString())
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                }
                else
                {
                    ((Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = true;
                    swq.Web.Selected((DropDownList)e.Item.FindControl("ddlCourseType"), drvSingle["CourseTypeID"]);
                }
            }
            // Looks up the row's CourseTypeID in the cached course types to decide how the type
            // label is shown.
            DataRowView drv = (DataRowView)e.Item.DataItem;
            int courseTypeID = (int)drv["CourseTypeID"];

            Label labCourseTypeName = (Label)e.Item.FindControl("labCourseTypeName");
            // Rows.Find needs a primary key on the cached table. When the type is not found, the
            // label is greyed out and gets a tooltip marking the category as disabled.
            if (swq.Cache.GetCourseType().Rows.Find(courseTypeID) == null)
            {
                if (labCourseTypeName != null)
                {
                    labCourseTypeName.Enabled = false;
                    labCourseTypeName.ForeColor = System.Drawing.ColorTranslator.FromHtml("#c0c0c0");
                    labCourseTypeName.ToolTip = "已禁用的课程分类";
                }
            }
        }

    }
}
