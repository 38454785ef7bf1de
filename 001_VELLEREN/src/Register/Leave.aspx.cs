/*
 * Lists student leave records for the current module (front desk, academic affairs or teacher),
 * filtered by school, sign-in ID, student ID and name. Page_Load checks the module's permissions
 * and, on first load, fills the school list and binds the grid from the query string. The search
 * button does not query directly: it writes the filters into URL parameters, and Bind reads them
 * back from Request.QueryString. Deleting a row checks permission against that record's owner,
 * school and insert time before deleting, and rebinds only on success.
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
using static VELLEREN.SafeConverter;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Register
{
    public class Leave : autoUserInfo
    {
        #region 变量定义
        protected HtmlHead Head1;
        protected HtmlLink linkStyle;
        protected HtmlForm Form1;
        protected DropDownList ddlSchool;
        protected TextBox tbxSignInID;
        protected TextBox tbxStudentID;
        protected TextBox tbxStudentName;
        protected Button btnSelect;
        protected GridView GridView1;
        protected Literal litPagerButton;
        #endregion

        #region 事件处理
        protected void Page_Load(object sender, EventArgs e)
        {
            // Register, Finance and any unlisted module share the default branch, so they all get
            // the front-desk permission group and page title.
            switch (ModuleType)
            {
                case ModuleType.Register:
                case ModuleType.Finance:
                default:
                    CallPurviewGroup(PurviewGroup.咨询报名权限);
                    CallPurview(Purviews.客服_前台文员_学员请假登记);
                    Title = "请假列表-客服";
                    break;
                case ModuleType.Affairs:
                    CallPurviewGroup(PurviewGroup.教务管理权限);
                    CallPurview(Purviews.教务_教务_学员请假管理);
                    Title = "请假列表-教务";
                    break;
                case ModuleType.Teacher:
                    CallPurviewGroup(PurviewGroup.老师工作台权限);
                    CallPurview(Purviews.教师_教师_学员请假登记);
                    Title = "请假列表-老师";
                    break;
            }

            // Binding only on first load keeps postbacks from rebinding over the grid; the delete
            // handler rebinds itself after a successful delete.
            if (!IsPostBack)
            {
                //绑定校区下拉框
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();
                // The school from the URL is preselected only when the dropdown is enabled, so a
                // disabled list keeps its bound default.
                if (ddlSchool.Enabled) { swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]); }
                Bind();
            }
        }

        /// <summary>
        /// 绑定
        /// </summary>
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            // Pages are 20 rows. The same record object goes to the query and then to
            // Pager.PagerButton, which builds the pager links.
            record.PageSize = 20;
            record.AllShow = false;
            // SchoolID comes from the dropdown via int.Parse, so its value must be an integer.
            // StudentID goes through swq.Tools.GetInt because it is raw query-string text.
            GridView1.DataSource = bind(record,
                int.Parse(ddlSchool.SelectedValue),
                swq.Tools.GetInt(Request.QueryString["StudentID"]),
                Request.QueryString["StudentName"], Request.QueryString["SignInID"]
             );
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        private DataTable bind(VirtualRecord record, int SchoolID, int StudentID, string StudentName, string SignInID)
        {
            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                Conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = Conn;

                // str holds only the optional filter conditions; swq.Data.And is given the text
                // built so far when each condition is appended.
                string str = null;
                if (!string.IsNullOrEmpty(SignInID))
                {
                    str += swq.Data.And(str) + "Student.SignInID = @SignInID";
                    // OleDb binds parameters by position, not by name, so the Add calls must stay
                    // in the same order as the placeholders appear in the SQL.
                    cmd.Parameters.Add("@SignInID", OleDbType.VarChar, 50).Value = SignInID;
                }
                if (SchoolID > 0)
                {

                    str += swq.Data.And(str) + "Student.SchoolID = @SchoolID";
                    cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                if (StudentID > 0)
                {

                    str += swq.Data.And(str) + "Student.StudentID = @StudentID";
                    cmd.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                }
                if (!string.IsNullOrEmpty(StudentName))
                {
                    // The name filter matches either StudentName or PYSimple. Each placeholder is
                    // bound separately, so the same "%name%" pattern is added twice; typing "li"
                    // matches any value containing "li".
                    str += swq.Data.And(str) + " (Student.StudentName like @StudentName or Student.PYSimple like @PYSimple)";
                    cmd.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = "%" + StudentName + "%";
                    cmd.Parameters.Add("@PYSimple", OleDbType.VarChar, 50).Value = "%" + StudentName + "%";
                }
                // The join condition is always present; filters are appended after " and " only
                // when str has text. With no filters, str stays null and every joined row is
                // returned, newest DateAndTime first.
                str = "Select Leave.*,Student.SignInID,Student.SchoolID from Leave,Student where Leave.StudentID = Student.StudentID" + (string.IsNullOrEmpty(str) ? "" : " and " + str) + " order by Leave.DateAndTime desc";
                cmd.CommandText = str;
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }

        /// <summary>
        /// 搜索点击
        /// </summary>
        protected void btnSelect_Click(object sender, EventArgs e)
        {
            UrlParameters p = new UrlParameters();
            p.Add("SchoolID", ddlSchool.SelectedValue);
            if (!string.IsNullOrEmpty(tbxSignInID.Text.Trim())) { p.Add("SignInID", tbxSignInID.Text); }
            if (!string.IsNullOrEmpty(tbxStudentID.Text.Trim())) { p.Add("StudentID", tbxStudentID.Text); }
            if (tbxStudentName.Text.Trim() != "") { p.Add("StudentName", tbxStudentName.Text.Trim()); }
            p.Add("module", (int)ModuleType);
            p.Go();
        }

        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The row's data key is the LeaveID, used to look up the record's owner, school and
            // insert time for the permission check.
            int LeaveID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            db.PurviewKeyClass pk = db.PurviewKey.GetPurviewKeyData(LeaveID, KeyName.LeaveID);

            switch (ModuleType)
            {
                case ModuleType.Register:
                case ModuleType.Finance:
                default:
                    CallPurview(pk.UserID, pk.SchoolID, pk.InsertTime);
                    break;
                case ModuleType.Affairs:
                    // Affairs passes 0 as the user and names its own permission, so the record's
                    // owner is not used; the other modules pass pk.UserID.
                    CallPurview(0, pk.SchoolID, pk.InsertTime, Purviews.教务_教务_学员请假管理);
                    break;
                case ModuleType.Teacher:
                    CallPurview(pk.UserID, pk.SchoolID, pk.InsertTime); break;
            }

            bool Result = db.Leave.DeleteLeave(LeaveID);
            // Rebinding and the delete log entry happen only when DeleteLeave reports success.
            if (Result)
            {
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                bool Result = false;
                DataRowView drv = (DataRowView)e.Row.DataItem;
                // SchoolID and UserID are cast straight to int, so these columns must be non-null
                // integers in the query result.
                int SchoolID = (int)drv["SchoolID"];
                int UserID = (int)drv["UserID"];

                switch (ModuleType)
                {
                    case ModuleType.Register:
                    case ModuleType.Finance:
                    default:
                        Result = IsPurview(UserID, SchoolID, null, Purviews.客服_前台文员_学员请假登记); break;
                    case ModuleType.Affairs:
                        // Affairs checks with user and school 0, so the result is the same for
                        // every row in that module.
                        Result = IsPurview(0, 0, null, Purviews.教务_教务_学员请假管理); break;
                    case ModuleType.Teacher:
                        Result = IsPurview(UserID, SchoolID, null, Purviews.教师_教师_学员请假登记); break;
                }
                // When the check fails, the row is handed to VisualEditButtons and
                // VisualDelButtons.
                if (!Result)
                {
                    swq.Web.VisualEditButtons(e.Row);
                    swq.Web.VisualDelButtons(e.Row);
                }
            }
        }

        /// <summary>
        /// Used by the page markup to shorten times at day boundaries. A time of 00:00:00 or
        /// 23:59:59 becomes the short date, while 08:30:00 keeps the full ToString text.
        /// </summary>
        public string ClearZone(object dateTime)
        {
            string str = dateTime.ToString();
            //清空时分秒
            DateTime newDateTime = Convert.ToDateTime(dateTime);
            // && binds tighter than ||, so this is (midnight) or (23:59:59).
            if (newDateTime.Hour == 0 &&
                newDateTime.Minute == 0 &&
                newDateTime.Second == 0
                || (newDateTime.Hour == 23 && newDateTime.Minute == 59 && newDateTime.Second == 59)
                )
            {
                str = newDateTime.ToShortDateString();
            }
            return str;
        }
        #endregion

    }
}
