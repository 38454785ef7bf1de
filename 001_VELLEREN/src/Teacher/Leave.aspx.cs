/*
 * Lists leave records entered by the current user, joined to their students, with optional filters
 * by sign-in ID, student ID and name taken from the query string. The search button puts the
 * entered values into UrlParameters under the keys that Bind reads. Each row's edit and delete
 * buttons are hidden when the user lacks the leave permission for that row's user and school.
 * Deleting checks that permission again before removing the record.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data;
using static VELLEREN.swq;
using static VELLEREN.swq.Web;
using static VELLEREN.swq.Data;

namespace VELLEREN.Teacher
{
    public partial class Leave : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.老师工作台权限);

            if (!IsPostBack)
            {
                Bind();
            }
        }


        #region Grid_Bind
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = false;

            // The current user's ID always restricts the list, and SchoolID 0 turns off the school
            // filter.
            GridView1.DataSource = bind(record, UserInfo.UserID, 0, swq.Tools.GetInt(Request.QueryString["StudentID"])
                                             , Request.QueryString["StudentName"], Request.QueryString["SignInID"]);
            GridView1.DataBind();

            litPagerButton.Text = Pager.PagerButton(record);

        }
        private DataTable bind(VirtualRecord record,
                                int UserID, int SchoolID, int StudentID, string StudentName, string SignInID)
        {
            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                Conn.Open();
                OleDbCommand Cmd = new OleDbCommand();
                Cmd.Connection = Conn;

                // Where starts as null; in C#, appending to null yields just the added text.
                // swq.Data.And receives the text built so far before each clause is added.
                string Where = null;
                if (!string.IsNullOrEmpty(SignInID))
                {
                    Where += swq.Data.And(Where) + "Student.SignInID = @SignInID";
                    Cmd.Parameters.Add("@SignInID", OleDbType.VarChar, 50).Value = SignInID;
                }
                if (UserID > 0)
                {
                    Where += swq.Data.And(Where) + "Leave.UserID = @UserID";
                    Cmd.Parameters.Add("@UserID", OleDbType.Integer).Value = UserID;
                }
                if (SchoolID > 0)
                {
                    Where += swq.Data.And(Where) + "Student.SchoolID = @SchoolID";
                    Cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
                }
                if (StudentID > 0)
                {
                    Where += swq.Data.And(Where) + "Student.StudentID = @StudentID";
                    Cmd.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
                }
                if (!string.IsNullOrEmpty(StudentName))
                {
                    // The name term matches StudentName or PYSimple as a substring, so entering ab
                    // searches for %ab% in both. The value is added twice because each positional
                    // placeholder needs its own parameter.
                    Where += swq.Data.And(Where) + " (Student.StudentName like @StudentName or Student.PYSimple like @PYSimple)";

                    Cmd.Parameters.Add("@StudentName", OleDbType.VarChar, 50).Value = "%" + StudentName + "%";
                    Cmd.Parameters.Add("@PYSimple", OleDbType.VarChar, 50).Value = "%" + StudentName + "%";
                }


                // Any filters are joined to the fixed join condition with and, and records are
                // listed oldest first by DateAndTime.
                string Select = "Select Leave.*,Student.SignInID,Student.SchoolID from Leave,Student where Leave.StudentID = Student.StudentID"
                          + (string.IsNullOrEmpty(Where) ? "" : " and " + Where) + " order by Leave.DateAndTime asc";
                Cmd.CommandText = Select;
                DataTable Table = Pager.accRecord(Cmd, record);
                return Table;
            }
        }
        #endregion


        #region Grid_查询
        protected void btnSelect_Click(object sender, EventArgs e)
        {
            UrlParameters up = new UrlParameters();

            // SignInID and StudentID are tested trimmed but passed as typed, while the name is
            // passed trimmed.
            if (!string.IsNullOrEmpty(tbxSignInID.Text.Trim()))
            {
                up.Add("SignInID", tbxSignInID.Text);
            }

            if (!string.IsNullOrEmpty(tbxStudentID.Text.Trim()))
            {
                up.Add("StudentID", tbxStudentID.Text);
            }

            if (tbxStudentName.Text.Trim() != "")
            {
                up.Add("StudentName", tbxStudentName.Text.Trim());
            }

            up.Go();
        }
        #endregion

        #region Grid_删除
        protected void GridView1_RowDeleting(Object sender, GridViewDeleteEventArgs e)
        {

            int LeaveID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            // The permission check comes after the key is read. The rebind and the log entry
            // happen only when DeleteLeave reports success.
            CallPurview( Purviews.教师_教师_给学员请假);
            bool Success = db.Leave.DeleteLeave(LeaveID);
            if (Success)
            {
                Bind();
                swq.Web.InsertSysLog(UserEvent.Delete);
            }
        }
        #endregion

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");

                DataRowView dr = (DataRowView)e.Row.DataItem;
                int SchoolID = (int)dr["SchoolID"];
                int UserID = (int)dr["UserID"];
                // Permission is judged per row, using that leave's UserID and its student's
                // SchoolID.
                bool EditPurview = IsPurview(UserID, SchoolID, null, Purviews.教师_教师_给学员请假);

                if (!EditPurview)
                {
                    swq.Web.VisualEditButtons(e.Row);
                    swq.Web.VisualDelButtons(e.Row);
                }

            }
        }

        /// <summary>
        /// Formats a leave time for display. A time of exactly 00:00:00 or 23:59:59 shrinks to the
        /// short date, and any other time keeps the full ToString text, so 18:30:00 stays full. The
        /// non-short-circuit &amp; and | give the same result here as &amp;&amp; and ||.
        /// </summary>
        public string ClearZone(object dateTime)
        {
            string NewDateTime = dateTime.ToString();

            DateTime dt = Convert.ToDateTime(dateTime);
            if ((dt.Hour == 0 & dt.Minute == 0 & dt.Second == 0) | (dt.Hour == 23 & dt.Minute == 59 & dt.Second == 59))
            {
                NewDateTime = dt.ToShortDateString();
            }

            return NewDateTime;
        }
    }
}
