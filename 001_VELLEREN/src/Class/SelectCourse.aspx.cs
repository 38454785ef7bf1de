/*
 * Lists course items from bills whose ServiceState is 0, filtered by school, course type, course,
 * sign-in ID, student ID or student name, and gives each row a link chosen by its state. Page_Load
 * calls CallPurviewGroup, fills and restores the drop-downs on first load, then calls Bind. Bind
 * hands the drop-down values and the query-string filters to bind, which runs a parameterised
 * OleDb query through Pager.accRecord for a 20-row page. btnSearch_Click writes the filters and
 * the module into the query string through UrlParameters.Go. GridView1_RowDataBound then sets each
 * row's hlkState link from its ServiceState.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Web.UI.WebControls;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Class;

public class SelectCourse : autoUserInfo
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
            CallPurviewGroup(PurviewGroup.教务管理权限);

			if (!IsPostBack)
			{
				ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(),Rs.Strings.请选择);
				ddlSchool.DataBind();
				swq.Web.Selected(ddlSchool,Request.QueryString["SchoolID"]);
				
				ddlCourseType.DataSource = swq.Cache.FillSchoolCourseType(UserInfo, "", " ");
				ddlCourseType.DataBind();
				swq.Web.Selected(ddlCourseType, Request.QueryString["CourseTypeID"]);
				// ddlCourse must be filled with courses of the restored type before the CourseID
				// value below can be selected in it.
				ddlCourseType_SelectedIndexChanged(ddlCourseType, new EventArgs());
				swq.Web.Selected(ddlCourse,Request.QueryString["CourseID"]);
				Bind();
			}
		}
		private void Bind()
		{
			VirtualRecord record = new VirtualRecord();
			record.PageSize = 20;
            record.AllShow = true;
            // ID filters of 0 are skipped in bind. Name, student ID and sign-in ID are read from
            // the query string, not from the text boxes.
            GridView1.DataSource = bind(record, int.Parse(ddlSchool.SelectedValue), int.Parse(ddlCourseType.SelectedValue), int.Parse(ddlCourse.SelectedValue), swq.Tools.GetInt(Request.QueryString["StudentID"]), Request.QueryString["StudentName"], Request.QueryString["SignInID"]);
			GridView1.DataBind();
			litPagerButton.Text = Pager.PagerButton(record);
		}

		/// <summary>
		/// Same pattern as a positional OleDb filter build, but school and student conditions apply
		/// to Bill.PostSchoolID and Bill.StudentID. Each parameter is added directly after its
		/// condition, keeping the placeholder order.
		/// </summary>
		private DataTable bind(VirtualRecord record, int SchoolID, int CourseTypeID, int CourseID, int StudentID, string StudentName, string SignInID)
		{
			using (System.Data.OleDb.OleDbConnection con = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
			{
				con.Open();

				System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();

				cmd.Connection = con;
				string selWhere = null;
                if (!string.IsNullOrEmpty(SignInID))
                {
                    selWhere += swq.Data.And(selWhere) + "Student.SignInID = @SignInID";
                    cmd.Parameters.Add("@SignInID", OleDbType.VarChar, 50).Value = SignInID;
                }
                if (SchoolID > 0)
				{
					selWhere += swq.Data.And(selWhere) + "Bill.PostSchoolID = @SchoolID";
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
					selWhere += swq.Data.And(selWhere) + "Bill.StudentID = @StudentID";
					cmd.Parameters.Add("@StudentID", OleDbType.Integer).Value = StudentID;
				}
				if (!string.IsNullOrEmpty(StudentName)) 
				{
                    selWhere += swq.Data.And(selWhere) + " (Student.StudentName like @StudentName or Student.PYSimple like @PYSimple)";
					cmd.Parameters.Add("@StudentName", System.Data.OleDb.OleDbType.VarChar, 50).Value = "%" + StudentName + "%";
                    cmd.Parameters.Add("@PYSimple", System.Data.OleDb.OleDbType.VarChar, 50).Value = "%" + StudentName + "%";
                }
				// Only items of bills with BillTypeID 1, ProductType 1 and ServiceState 0 are
				// listed, and ProductID is joined to Course.CourseID. TotalPrice adds Discount as
				// stored, e.g. 150 × 10 + (−100) = 1400. Rows sort by ServiceState, then newest
				// bill first.
				selWhere = @"Select  BillItem.BillItemID, BillItem.BillID, BillItem.ProductID, BillItem.ProductName,
                                    BillItem.UnitPrice, BillItem.Amount, BillItem.UnitName, BillItem.ServiceState, BillItem.SellID, 
                                    BillItem.ProductType, BillItem.ServiceID, BillItem.UnitID, BillItem.ContinueReg, BillItem.Discount,
                                    (BillItem.UnitPrice * BillItem.Amount + BillItem.Discount) as TotalPrice,
                                    Bill.DateAndTime,Course.CourseTypeID,Bill.StudentID,Bill.StudentName, Bill.Remark 
                                    from Bill,BillItem,Course,Student
                                    where Bill.BillID = BillItem.BillID 
                                    and BillItem.ProductID = Course.CourseID 
                                    and Bill.StudentID = Student.StudentID
                                    and Bill.BillTypeID = 1
                                    and BillItem.ProductType = 1 
                                    and BillItem.ServiceState in (0) " + (string.IsNullOrEmpty(selWhere) ? "" : " and " + selWhere) + " order by BillItem.ServiceState asc,Bill.DateAndTime desc";
				// The user filters come after fixed conditions that take no parameters, so the
				// positional parameter order still matches.
				cmd.CommandText = selWhere;
				DataTable dt = Pager.accRecord(cmd,record);
				return dt;
			}			
		}

		protected void btnSearch_Click(object sender, EventArgs e)
		{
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
			// Adds ModuleType as an integer to the same query string as the filters.
			para.Add("module", (int)ModuleType);
			para.Go();
		}

		protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
		{
            if (e.Row.RowType == DataControlRowType.DataRow)
			{
                // ServiceState and ProductID are cast straight to int, so these columns must hold
                // integer values in the table returned by bind.
                DataRowView dr = (DataRowView)e.Row.DataItem;
                int State = (int)dr["ServiceState"];
                HyperLink hlkState = (HyperLink)e.Row.FindControl("hlkState");
                int Unit = db.Course.GetCourseUnit((int)dr["ProductID"]);
                // State chooses the label, button class and target of hlkState. State 1 links to
                // StuClass.aspx with module=1. State 0 links to PostStuCourse.aspx with the
                // current ModuleType and geturl2=true. State −1 disables the link. Any other value
                // leaves hlkState untouched.
                switch (State)
                {
                    case 1:
                        hlkState.Text = "已创建课时包";
                        hlkState.CssClass = "btn btn-success";
                        // GetUrl carries the current path and query from swq.Web.PathAndQuery,
                        // after the student, product and bill item IDs of this row.
                        hlkState.NavigateUrl = string.Format("../Register/StuClass.aspx?module=1&StudentID={0}&ProductID={1}&BillItemID={2}&GetUrl={3}",
                            dr["StudentID"], dr["ProductID"], dr["BillItemID"], swq.Web.PathAndQuery());
                        break;
                    case 0:
                        hlkState.Text = "未创建课时包";
                        hlkState.CssClass = "btn btn-warning";
                        hlkState.NavigateUrl = string.Format("../Register/PostStuCourse.aspx?module={0}&StudentID={1}&ProductID={2}&BillItemID={3}&GetUrl={4}&geturl2=true", (int)this.ModuleType, dr["StudentID"], dr["ProductID"], dr["BillItemID"], swq.Web.PathAndQuery());
                        break;
                    case -1:
                        hlkState.Text = "已退";
                        hlkState.CssClass = "btn btn-default";
                        hlkState.Enabled = false;
                        break;
                }
			}
		}

        protected void ddlCourseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // "0" fills ddlCourse with all courses. Any other value is passed as the CourseTypeID
            // filter text to FillSchoolCourses.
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
