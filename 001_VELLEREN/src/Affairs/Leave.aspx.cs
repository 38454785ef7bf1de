/*
 * Lists leave records joined to their students in a paged grid, filtered by school, sign-in ID,
 * student ID and name. The filters travel in the query string: btnSelect_Click copies the form
 * values into a UrlParameters object and calls its Go method. On a first load, Page_Load fills the
 * school list and calls Bind, which reads the same query values. Bind hands them to bind, which
 * builds the OleDb query and has Pager fetch one page. The module type picks which permission
 * group, row-level permission and delete permission apply, and ClearZone formats dates for
 * display.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web.UI.WebControls;

using static VELLEREN.swq;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Affairs
{
    /// <summary>
    /// Leave 的摘要说明。
    /// </summary>
    public class Leave : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.DropDownList ddlSchool;
        protected System.Web.UI.WebControls.TextBox tbxSignInID;
        protected System.Web.UI.WebControls.TextBox tbxStudentID;
        protected System.Web.UI.WebControls.TextBox tbxStudentName;
        protected System.Web.UI.WebControls.Button btnSelect;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.Literal litPagerButton;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Affairs and default share one body, so every module other than Teacher is checked
            // against the academic-affairs group. Only the teacher view changes the page title.
            switch (this.ModuleType)
            {
                case ModuleType.Affairs:
                default:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    break;
                case ModuleType.Teacher:
                    CallPurviewGroup(PurviewGroup.老师工作台权限);
                    this.Title = "请假查询-老师";
                    break;
            }

            if (!IsPostBack)
            {
                // Runs only on first load. Fill adds an all-schools entry to the list, and the
                // SchoolID query value is preselected only when the list is enabled.
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();
                if (ddlSchool.Enabled)
                {
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }

                Bind();
            }
        }

        /// <summary>
        /// Grid绑定。
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            // The query's page number is 1-based and the pager index is 0-based: no page value
            // gives 0, and page=3 gives 2. A non-numeric value makes int.Parse throw.
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] == null ? "1" : Request.QueryString["page"]) - 1;
            record.AllShow = false;

            // All filters come from the query string rather than the text boxes, except the
            // school, which comes from the list preselected in Page_Load.
            GridView1.DataSource = bind(record, int.Parse(ddlSchool.SelectedValue), swq.Tools.GetInt(Request.QueryString["StudentID"]), Request.QueryString["StudentName"], Request.QueryString["SignInID"]);
            GridView1.DataBind();
            // The pager markup is built from the same record that accRecord paged, so it has to
            // come after the query runs.
            litPagerButton.Text = Pager.PagerButton(record);
        }

        /// <summary>
        /// 绑定
        /// </summary>
        /// <param name="record">记录集对象</param>
        /// <param name="SchoolID">校区ID</param>
        /// <param name="StudentID">学号</param>
        /// <param name="StudentName">学员姓名</param>
        /// <returns>数据集(DataTable)</returns>
        private DataTable bind(VirtualRecord record, int SchoolID, int StudentID, string StudentName, string SignInID)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;

                // Each filter that is set appends one condition and its parameter. OleDb binds
                // parameters by position, so the order of the Add calls must match the order of
                // the placeholders in the text.
                string commandText = null;
                if (!string.IsNullOrEmpty(SignInID))
                {
                    commandText += Data.And(commandText) + "Student.SignInID = @SignInID";
                    cmd.Parameters.Add("@SignInID", OleDbType.VarChar, 50).Value = SignInID;
                }
                // A school value of zero or less adds no school filter, and so does a student ID
                // of zero or less.
                if (SchoolID > 0)
                {
                    commandText += Data.And(commandText) + "Student.SchoolID = @SchoolID";
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                if (StudentID > 0)
                {
                    commandText += Data.And(commandText) + "Student.StudentID = @StudentID";
                    cmd.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                }
                if (!string.IsNullOrEmpty(StudentName))
                {
                    // The name filter matches either StudentName or PYSimple against the same
                    // %-wrapped value, so "li" matches any value containing it. Two parameters are
                    // needed because each placeholder is bound separately.
                    commandText += Data.And(commandText) + " (Student.StudentName like @StudentName or Student.PYSimple like @PYSimple)";
                    cmd.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = "%" + StudentName + "%";
                    cmd.Parameters.Add("@PYSimple", OleDbType.VarChar, 50).Value = "%" + StudentName + "%";
                }

                // The collected conditions are attached to the Leave–Student join with " and "
                // only when there are any. Rows come newest first by Leave.DateAndTime.
                commandText = "Select Leave.*,Student.SignInID,Student.SchoolID from Leave,Student where Leave.StudentID = Student.StudentID" + (string.IsNullOrEmpty(commandText) ? "" : " and " + commandText) + " order by Leave.DateAndTime desc";
                cmd.CommandText = commandText;

                DataTable table = Pager.accRecord(cmd, record);
                return table;
            }
        }

        protected void btnSelect_Click(object sender, EventArgs e)
        {
            // Trimmed text decides whether a filter is sent at all. The module value is added so
            // the same view and permissions apply after the redirect.
            UrlParameters url = new UrlParameters();
            url.Add("SchoolID", ddlSchool.SelectedValue);
            if (!string.IsNullOrEmpty(tbxSignInID.Text.Trim()))
            {
                url.Add("SignInID", tbxSignInID.Text);
            }
            if (!string.IsNullOrEmpty(tbxStudentID.Text.Trim()))
            {
                url.Add("StudentID", tbxStudentID.Text);
            }
            if (tbxStudentName.Text.Trim() != "")
            {
                url.Add("StudentName", tbxStudentName.Text.Trim());
            }

            url.Add("module", (int)this.ModuleType);
            url.Go();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The key is read from the grid's DataKeys for the clicked row, before the permission
            // check for the current module.
            int LeaveID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            switch (this.ModuleType)
            {
                case ModuleType.Affairs:
                default:
                    CallPurview(Purviews.教务_教务_请假处理);
                    break;
                case ModuleType.Teacher:
                    CallPurview(Purviews.教师_教师_给学员请假);
                    break;
            }

            // The grid is rebound and a delete is logged only when DeleteLeave returns true.
            bool ret = db.Leave.DeleteLeave(LeaveID);
            if (ret)
            {
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Affairs checks the leave-handling permission with no user or school. The teacher
                // view passes the row's UserID and SchoolID, so a teacher's rights can differ from
                // row to row. Both columns are cast straight to int.
                bool b = false;
                DataRowView item = (DataRowView)e.Row.DataItem;
                int i = (int)item["SchoolID"];
                int UserID = (int)item["UserID"];

                switch (this.ModuleType)
                {
                    case ModuleType.Affairs:
                    default:
                        b = IsPurview(0, 0, null, Purviews.教务_教务_请假处理);
                        break;
                    case ModuleType.Teacher:
                        b = IsPurview(UserID, i, null, Purviews.教师_教师_给学员请假);
                        break;
                }

                // Rows whose permission check fails are passed to VisualEditButtons and
                // VisualDelButtons.
                if (!b)
                {
                    swq.Web.VisualEditButtons(e.Row);
                    swq.Web.VisualDelButtons(e.Row);
                }
            }
        }

        /// <summary>
        /// 清除时区
        /// </summary>
        public string ClearZone(object dateTime)
        {
            // && binds tighter than ||, so the test is "exactly 00:00:00" or "exactly 23:59:59".
            // Such values show only the short date: a value at 23:59:59 loses its time, while one
            // at 14:30:00 keeps the full ToString text.
            string ret = dateTime.ToString();
            DateTime dt = Convert.ToDateTime(dateTime);
            if (dt.Hour == 0 && dt.Minute == 0 && dt.Second == 0 || (dt.Hour == 23 && dt.Minute == 59 && dt.Second == 59))
            {
                ret = dt.ToShortDateString();
            }

            return ret;
        }
    }
}
