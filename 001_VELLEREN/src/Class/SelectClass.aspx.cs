/*
 * Lists course records that still have lessons left and are not yet placed in a class, filtered by
 * school, course type, course, sign-in ID, student ID or student name. Page_Load calls
 * CallPurviewGroup on every request. On first load it fills the three drop-downs, restores their
 * selections from the query string and calls Bind, which passes those values to bind. bind builds
 * a parameterised OleDb query that Pager.accRecord runs for a 20-row page. The search button does
 * not query at all: it writes the filters into UrlParameters and calls Go, and Page_Load reads the
 * same keys back from Request.QueryString.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Web.UI.WebControls;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Class;

public class SelectClass : autoUserInfo
{
	
		protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
		
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlCourseType;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlCourse;
		
		protected global::VELLEREN.UserCol.SimpleCode SimpleCode1;
		
		protected global::System.Web.UI.WebControls.TextBox tbxSignInID;
		
		protected global::System.Web.UI.WebControls.TextBox tbxStudentID;
		
		protected global::System.Web.UI.WebControls.TextBox tbxStudentName;
		
		protected global::System.Web.UI.WebControls.Button btnSearch;
		
		protected global::System.Web.UI.WebControls.GridView GridView1;
		
		protected global::System.Web.UI.WebControls.Literal litPagerButton;
		
		protected void Page_Load(object sender, EventArgs e)
		{
            // Placed before the IsPostBack check, so it runs on postbacks as well as on first
            // loads.
            CallPurviewGroup(PurviewGroup.教务管理权限);

			if (!IsPostBack)
			{
				ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(),Rs.Strings.请选择);
				ddlSchool.DataBind();
				swq.Web.Selected(ddlSchool,Request.QueryString["SchoolID"]);
				
				ddlCourseType.DataSource = swq.Cache.FillSchoolCourseType(UserInfo, "", " ");
				ddlCourseType.DataBind();
				swq.Web.Selected(ddlCourseType, Request.QueryString["CourseTypeID"]);
				// Called by hand so ddlCourse is filled with the courses of the restored type
				// before the CourseID selection below is applied; in the reverse order there would
				// be nothing to select.
				ddlCourseType_SelectedIndexChanged(ddlCourseType, new EventArgs());
				swq.Web.Selected(ddlCourse,Request.QueryString["CourseID"]);
				// Bind comes last because it reads SelectedValue from all three drop-downs.
				Bind();
			}
		}
		private void Bind()
		{
			VirtualRecord record = new VirtualRecord();
			record.PageSize = 20;
            record.AllShow = true;
            // The text filters come from the query string, not from the text boxes, so results
            // follow the URL written by btnSearch_Click. An ID of 0 means no filter, because bind
            // adds a condition only for values above 0.
            GridView1.DataSource = bind(record, int.Parse(ddlSchool.SelectedValue), int.Parse(ddlCourseType.SelectedValue), int.Parse(ddlCourse.SelectedValue), swq.Tools.GetInt(Request.QueryString["StudentID"]), Request.QueryString["StudentName"], Request.QueryString["SignInID"]);
			GridView1.DataBind();
			litPagerButton.Text = Pager.PagerButton(record);
		}

		/// <summary>
		/// Gathers conditions into selWhere and their parameters into cmd, then wraps selWhere in
		/// the fixed query and hands cmd and record to Pager.accRecord. The using block closes the
		/// connection once the table has been returned.
		/// </summary>
		private DataTable bind(VirtualRecord record, int SchoolID, int CourseTypeID, int CourseID, int StudentID, string StudentName, string SignInID)
		{
			using (System.Data.OleDb.OleDbConnection con = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
			{
				con.Open();

				System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();

				cmd.Connection = con;
				string selWhere = null;
                // OleDb binds parameters by position, not by name, so each parameter is added
                // right after its condition text, in the order the placeholders appear.
                if (!string.IsNullOrEmpty(SignInID))
                {
                    selWhere += swq.Data.And(selWhere) + "Student.SignInID = @SignInID";
                    cmd.Parameters.Add("@SignInID", OleDbType.VarChar, 50).Value = SignInID;
                }
                if (SchoolID > 0)
				{
					selWhere += swq.Data.And(selWhere) + "StuCourse.PostSchoolID = @SchoolID";
					cmd.Parameters.Add("@SchoolID", OleDbType.Integer).Value = SchoolID;
				}
				if (CourseTypeID > 0)
				{
					selWhere += swq.Data.And(selWhere) + "Course.CourseTypeID = @CourseTypeID";
					cmd.Parameters.Add("@CourseTypeID", OleDbType.Integer).Value = CourseTypeID;
                }
                if (CourseID > 0)
                {
                    selWhere += swq.Data.And(selWhere) + "Course.CourseID = @CourseID";
                    cmd.Parameters.Add("@CourseID", OleDbType.Integer).Value = CourseID;
                }
				if (StudentID > 0)
				{
					selWhere += swq.Data.And(selWhere) + "Student.StudentID = @StudentID";
					cmd.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
				}
				if (!string.IsNullOrEmpty(StudentName)) 
				{
                    // The text is matched against either StudentName or PYSimple. Each placeholder
                    // needs its own parameter with the same pattern, so 'li' is sent twice as
                    // '%li%'.
                    selWhere += swq.Data.And(selWhere) + " (Student.StudentName like @StudentName or Student.PYSimple like @PYSimple)";
					cmd.Parameters.Add("@StudentName", System.Data.OleDb.OleDbType.VarChar, 50).Value = "%" + StudentName + "%";
                    cmd.Parameters.Add("@PYSimple", System.Data.OleDb.OleDbType.VarChar, 50).Value = "%" + StudentName + "%";
                }
				// A row qualifies when lessons bought plus BackLessons (the refunded lessons, kept
				// negative) is still more than lessons used, and it sits in no class: StuClassCount
				// is 0 and StuClassID is 0 or less. For example, 20 + (-2) = 18 > 10 used.
				selWhere = @"Select  StuCourse.*,Student.StudentName,Course.CourseTypeID
                                    from StuCourse,Student,Course
                                    where StuCourse.StudentID = Student.StudentID
                                    and StuCourse.CourseID = Course.CourseID

                                    and (StuCourse.Lessons + StuCourse.BackLessons) > StuCourse.ConsumeLessons 
                                    and StuCourse.StuClassCount = 0 
                                    and StuCourse.StuClassID <= 0  
                                    " + (string.IsNullOrEmpty(selWhere) ? "" : " and " + selWhere) + " order by StuCourse.InsertTime desc";
				// selWhere now holds the whole statement. The fixed conditions take no parameters
				// and the user filters follow them, so the positional order still matches.
				cmd.CommandText = selWhere;
				DataTable dt = Pager.accRecord(cmd,record);
				return dt;
			}			
		}

		protected void btnSearch_Click(object sender, EventArgs e)
		{
			// Only text boxes that are not blank become parameters, while all three drop-down
			// values are always sent, 0 included.
			UrlParameters para = new UrlParameters();
			if (tbxSignInID.Text.Trim() != "")
			{
				para.Add("SignInID", tbxSignInID.Text.Trim());
			}
			if (tbxStudentID.Text.Trim() != "")
			{
				para.Add("StudentID", tbxStudentID.Text.Trim());
			}
			if (tbxStudentName.Text.Trim() != "")
			{
				para.Add("StudentName", tbxStudentName.Text.Trim());
			}
			para.Add("SchoolID", ddlSchool.SelectedValue);
			para.Add("CourseID", ddlCourse.SelectedValue);
			para.Add("CourseTypeID", ddlCourseType.SelectedValue);
			para.Go();
		}

		protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
			}
		}

        protected void ddlCourseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // "0" stands for all types and passes an empty filter. Otherwise the type ID becomes
            // the filter text given to FillSchoolCourses.
            if (ddlCourseType.SelectedValue == "0")
            {
                ddlCourse.DataSource = swq.Cache.FillSchoolCourses(UserInfo, "", " ");
                ddlCourse.DataBind();
            }
            else
            {
                ddlCourse.DataSource = swq.Cache.FillSchoolCourses(UserInfo, "CourseTypeID = " + ddlCourseType.SelectedValue, " ");
                ddlCourse.DataBind();
            }
        }
}
