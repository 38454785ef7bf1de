/*
 * Lists, adds and deletes lesson-return records for one student course package, picked by the
 * StuCourseID query-string value. Page_Load checks the purview group and purview for the current
 * ModuleType, sets the title, and on the first request fills the school and entry-user lists and
 * the grid. btnPost_Click validates the form, checks the purview again and inserts a record. Row
 * deletion reloads the record to run a per-record purview check. Both rebind the grid afterwards.
 * While rows bind, the delete button is hidden on rows the user may not change.
 */
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Register
{
    #region Imports

    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Data.OleDb;
    using System.Data;

    #endregion

    /// <summary>
    /// 课时包退课时增
    /// </summary>
    public partial class BackLessons : autoUserInfo
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label labStudentName;
        protected System.Web.UI.WebControls.Label labPoints;
        protected System.Web.UI.WebControls.TextBox tbxLessons;
        protected System.Web.UI.WebControls.TextBox tbxRemark;
        protected System.Web.UI.WebControls.DropDownList ddlPostSchool;
        protected System.Web.UI.WebControls.DropDownList ddlUser;
        protected System.Web.UI.WebControls.Button btnPost;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.Literal litPagerButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        /// <summary>
        /// The purview checks run on every request, postbacks included, before any list is filled
        /// or any handler runs.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            switch (ModuleType)
            {
                // Register shares its branch with default, so any ModuleType other than Affairs
                // gets the front-desk group and purview.
                case ModuleType.Register:
                default:
                    //权限验证
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员课时包退课增加);

                    Title = "从课时包退课时-客服";
                    break;
                case ModuleType.Affairs:
                    //权限验证
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_学员课时包退课管理);

                    Title = "从课时包退课时-教务";
                    break;
            }

            // The lists are filled only on the first request, so a postback keeps the user's
            // chosen school and user instead of rebinding them.
            if (!IsPostBack)
            {
                ddlPostSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.请选择);
                ddlPostSchool.DataBind();
                ddlUser.DataSource = swq.Cache.Fill(swq.Cache.GetUsers(), Rs.Strings.请选择);
                ddlUser.DataBind();

                Bind();
            }
        }

        /// <summary>
        /// Shows up to 20 rows per page with AllShow set. The pager text is built after the query,
        /// from the same record object that was passed to it.
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = true;

            GridView1.DataSource = bind(record);
            GridView1.DataBind();

            litPagerButton.Text = Pager.PagerButton(record);
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        private DataTable bind(VirtualRecord record)
        {
            // The connection is closed when the using block ends, after Pager.accRecord has
            // returned its table.
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();

                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                // int.Parse throws if StuCourseID is missing or not numeric, so only a parsed
                // integer reaches the SQL text. Rows come newest first by InsertTime.
                cmd.CommandText = @"Select BackLessons.* 
                        from BackLessons
                        where BackLessons.StuCourseID = " + int.Parse(Request.QueryString["StuCourseID"]) + @" order by BackLessons.InsertTime desc";

                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }

        protected void btnPost_Click(object sender, EventArgs e)
        {
            Message M = new Message();
            // Zero and negative get separate messages: "0" adds only the zero message and "-2"
            // adds only the negative one.
            if (swq.Tools.GetDecimal(tbxLessons.Text) == 0)
            {
                M.Add("课时不能为零！");
            }
            if (swq.Tools.GetDecimal(tbxLessons.Text) < 0)
            {
                M.Add("课时不能为负数！");
            }
            // Each selected value must parse as an integer above zero. int.Parse throws on a value
            // that is not numeric.
            if (!(int.Parse(ddlPostSchool.SelectedValue) > 0))
            {
                M.Add("请选择校区！");
            }
            if (!(int.Parse(ddlUser.SelectedValue) > 0))
            {
                M.Add("请选择录入员！");
            }

            // The insert runs only when no message was added. The same per-module purview as in
            // Page_Load is checked right before it.
            if (M.CallValidate())
            {
                switch (ModuleType)
                {
                    case ModuleType.Register:
                    default:
                        CallPurview(Purviews.客服_前台文员_学员课时包退课增加);
                        break;
                    case ModuleType.Affairs:
                        CallPurview(Purviews.教务_教务_学员课时包退课管理);
                        break;
                }

                // Both the ids and the display texts of the chosen school and user are passed,
                // along with the trimmed remark.
                VELLEREN.Kernel.StuCourseManager.BackLessons.InsertBackLessonTran(int.Parse(Request.QueryString["StuCourseID"]), swq.Tools.GetDecimal(tbxLessons.Text), tbxRemark.Text.Trim(), int.Parse(ddlPostSchool.SelectedValue), ddlPostSchool.SelectedItem.Text, int.Parse(ddlUser.SelectedValue), ddlUser.SelectedItem.Text);
                
                // Rebinding shows the new record at the top, because the query sorts newest first.
                Bind();
            }
        }

        /// <summary>
        /// The grid row supplies only its key. The full record is found by rerunning the same query
        /// and scanning for a row whose first DataKeyNames column equals that key. Its UserID,
        /// PostSchoolID and InsertTime then drive the purview check.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int ID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.AllShow = true;

            DataRow dr = null;
            foreach (DataRow r in bind(record).Rows)
            {
                if (Convert.ToInt32(r[GridView1.DataKeyNames[0]]) == ID)
                {
                    dr = r;
                    break;
                }
            }

            // If no row matches the key, the handler returns without deleting or rebinding.
            if (dr == null)
            {
                return;
            }

            // These direct casts need non-null int and DateTime columns. A DBNull value throws
            // InvalidCastException.
            int UserID = (int)dr["UserID"];
            int SchoolID = (int)dr["PostSchoolID"];
            DateTime time = (DateTime)dr["InsertTime"];

            // Register checks against the record's creator, school and time. Affairs passes 0 as
            // the user and names its purview explicitly.
            switch (ModuleType)
            {
                case ModuleType.Register:
                default:
                    CallPurview(UserID, SchoolID, time);
                    break;
                case ModuleType.Affairs:
                    CallPurview(0, SchoolID, time, Purviews.教务_教务_学员课时包退课管理);
                    break;
            }

            // The grid is rebound and the delete is logged only when DeleteBackLessonTran reports
            // success.
            if (VELLEREN.Kernel.StuCourseManager.BackLessons.DeleteBackLessonTran(ID))
            {
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only data rows carry a DataRowView, so header and footer rows are skipped.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;

                int UserID = (int)drv["UserID"];
                int SchoolID = (int)drv["PostSchoolID"];
                DateTime time = (DateTime)drv["InsertTime"];
                bool EditPrem = false;

                switch (ModuleType)
                {
                    case ModuleType.Register:
                    default:
                        EditPrem = IsPurview(UserID, SchoolID, time);
                        break;
                    case ModuleType.Affairs:
                        // Affairs passes 0 and null, so its per-row check rests on the school
                        // alone.
                        EditPrem = IsPurview(0, SchoolID, null);
                        break;
                }

                // Hiding the button only affects display. RowDeleting still runs its own purview
                // check.
                if (!EditPrem)
                {
                    swq.Web.VisualDelButtons(e.Row);
                }
            }
        }
    }
}
