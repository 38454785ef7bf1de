/*
 * Lists attendance rows whose AtStateID is 4 or 5, joined to their lesson, student-class, teacher
 * and classroom rows, and lets an administrator delete them one at a time or in a batch. Filters
 * travel in the query string: btnPost_Click puts the school and the two dates into a UrlParameters
 * object and calls Go. A first load copies the query values back into the controls and then calls
 * Bind. Bind sets up paging, gets the rows from bind and renders the pager. Both delete handlers
 * call db.Attend.DeleteAttendTran and then call Bind again, so the grid drops the removed rows.
 */
using System;
using Rs = VELLEREN.SafeConverter;


namespace VELLEREN.Admin_Tools {
    public class AutoAbsentClear : autoUserInfo {
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.DropDownList ddlSchool;
        protected System.Web.UI.WebControls.TextBox tbxStartDate;
        protected System.Web.UI.WebControls.TextBox tbxEndDate;
        protected System.Web.UI.WebControls.Button btnPost;
        protected System.Web.UI.WebControls.Button btnExc;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.Literal litPagerButton;

        protected void Page_Load(object sender, EventArgs e) {
            CallPurviewGroup(PurviewGroup.系统设置权限);
            CallPurview(Purviews.系统_系统管理员_管理员工具);
            swq.JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlSchool.DataBind();
                // Without a StartDate in the query, the range defaults to the first day of the
                // current year through the last day of the current month. DaysInMonth handles the
                // month's length, so in February of a leap year the end day is 29. Both dates are
                // written with the current culture's short-date pattern "d".
                if (string.IsNullOrEmpty(Request.QueryString["StartDate"]))
                {
                    tbxStartDate.Text = new DateTime(cDateTime.Now.Year, 1, 1).ToString("d");
                    tbxEndDate.Text = new DateTime(cDateTime.Now.Year, cDateTime.Now.Month, DateTime.DaysInMonth(cDateTime.Now.Year, cDateTime.Now.Month)).ToString("d");

                }
                else
                {
                    // If the query has StartDate but no EndDate, the end box ends up empty and
                    // bind then applies no date filter.
                    tbxStartDate.Text = Request.QueryString["StartDate"];
                    tbxEndDate.Text = Request.QueryString["EndDate"];
                }
                
                if (ddlSchool.Enabled)
                {
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }
                Bind();
                btnExc.OnClientClick = Rs.Messages.确定执行;
            }
        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 20;
            // The query's page number is 1-based while CurrentPageIndex is 0-based: page=3 becomes
            // index 2, and a missing page means index 0. A non-numeric value makes int.Parse
            // throw.
            record.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            record.AllShow = true;

            GridView1.DataSource = bind(record, Request.QueryString["SignInID"], int.Parse(ddlSchool.SelectedValue), swq.Tools.GetInt(Request.QueryString["StudentID"]), tbxStartDate.Text, tbxEndDate.Text);
            GridView1.DataBind();
            litPagerButton.Text = VELLEREN.Pager.PagerButton(record);
        }

        private System.Data.DataTable bind(VirtualRecord record, string SignInID, int SchoolID, int StudentID, string StartDate, string EndDate){
            using (System.Data.OleDb.OleDbConnection con = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                con.Open();
                System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand();
                cmd.Connection = con;

                // Each active filter appends its condition after whatever swq.Data.And returns for
                // the text built so far. In C#, appending to a null string behaves like appending
                // to an empty one.
                string SqlWhere = null;
                
                // OleDb binds parameters by position, not by name, so each Parameters.Add must
                // come in the same order as its placeholder in the final SQL. The filters are
                // appended after the fixed query in exactly this order, so the two orders match. A
                // filter placed elsewhere in the text needs its Add moved to match.
                if (!string.IsNullOrEmpty(SignInID))
                {
                    SqlWhere += swq.Data.And(SqlWhere) + "StuClass.StudentID in (Select StudentID From Student where SignInID = @SignInID)";
                    cmd.Parameters.Add("@SignInID", System.Data.OleDb.OleDbType.VarChar, 50).Value = SignInID;
                }
                if (SchoolID > 0)
                {
                    SqlWhere += swq.Data.And(SqlWhere) + "StuClass.SchoolID = @SchoolID";
                    cmd.Parameters.Add("@SchoolID", System.Data.OleDb.OleDbType.Integer).Value = SchoolID;
                }
                if (StudentID > 0)
                {
                    SqlWhere += swq.Data.And(SqlWhere) + "StuClass.StudentID = @StudentID";
                    cmd.Parameters.Add("@StudentID", System.Data.OleDb.OleDbType.Integer).Value = StudentID;
                }
                // The date filter needs both ends. The end gets " 23:59:59" appended so that
                // lessons starting at any time on the end day still match: an end day D becomes D
                // 23:59:59, and the range is inclusive at both ends.
                if (!string.IsNullOrEmpty(StartDate) && !string.IsNullOrEmpty(EndDate))
                {
                    SqlWhere += swq.Data.And(SqlWhere) + " LessonDegree.StartDate >= @StartDate and LessonDegree.StartDate <= @EndDate";
                    cmd.Parameters.Add("@StartDate", System.Data.OleDb.OleDbType.DBTimeStamp).Value = StartDate;
                    cmd.Parameters.Add("@EndDate", System.Data.OleDb.OleDbType.DBTimeStamp).Value = EndDate + " 23:59:59";
                }
                
                // SqlWhere is reused to hold the whole statement. The fixed joins across the five
                // tables and the state test come first, followed by " and " plus the collected
                // conditions when there are any.
                SqlWhere = @"Select 
                StuClass.StuClassID,
                StuClass.ScStateID,
                StuClass.CourseProgress,
                StuClass.Lessons,
                StuClass.DateAndTime,
                StuClass.ExpiryDate,
                StuClass.QuantifiedType,
                StuClass.ClassID,
                StuClass.ClassName,
                StuClass.StudentID,
                StuClass.StudentName,
                StuClass.SchoolID,

                LessonDegree.LessonDegreeID,
                LessonDegree.LeStateID,
                LessonDegree.Subject,
                LessonDegree.StartDate,
                LessonDegree.EndDate,
                LessonDegree.LessonType,
                LessonDegree.ClassroomID,
                LessonDegree.Lessons as thisLessons,
                LessonDegree.TeacherID,
                                        

                Attend.Lessons as CurrentLessons,
                Attend.AttendID,
                Attend.AtStateID,
                Attend.Remark,

                Users.TrueName as TeacherName,
                Classroom.ClassroomName

                from LessonDegree,Attend,StuClass,Users,Classroom
                where 
                LessonDegree.LessonDegreeID =  Attend.LessonDegreeID
                and Attend.StuClassID = StuClass.StuClassID
                and LessonDegree.TeacherID = Users.UserID
                and LessonDegree.ClassroomID = Classroom.ClassroomID
                and LessonDegree.ClassID = StuClass.ClassID
                and Attend.AtStateID in (4,5) " + (string.IsNullOrEmpty(SqlWhere) ? "" : " and " + SqlWhere);

                cmd.CommandText = SqlWhere;
                
                System.Data.DataTable dt = Pager.accRecord(cmd, record);

                return dt;
            }
        }

        /// <summary>
        /// Only SchoolID, StartDate and EndDate go into the URL, so a search drops any page,
        /// StudentID or SignInID the current URL carried.
        /// </summary>
        protected void btnPost_Click(object sender, EventArgs e)
        {
            UrlParameters url = new UrlParameters();
            if (ddlSchool.SelectedItem != null)
            {
                url.Add("SchoolID", ddlSchool.SelectedItem.Value);
            }
            url.Add("StartDate", tbxStartDate.Text.Trim());
            url.Add("EndDate", tbxEndDate.Text.Trim());
            url.Go();
        }
        protected void btnExc_Click(object sender, EventArgs e)
        {
            // StringID turns the posted id field into ints. Each one is deleted in turn, and the
            // grid is rebound once afterwards. Nothing happens when no id was posted.
            if (!string.IsNullOrEmpty(Request.Form["id"]))
            {
                StringID S_ID = new StringID(Request.Form["id"]);
                foreach (int id in S_ID.Items)
                {
                    db.Attend.DeleteAttendTran(id);
                }
                Bind();
            }
        }
        protected void GridView1_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            if(e.Row.RowType == System.Web.UI.WebControls.DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
            }
        }
        protected void GridView1_RowDeleting(object sender, System.Web.UI.WebControls.GridViewDeleteEventArgs e)
        {
            // The row's first data key is the record id. It is deleted only when it is an int, so
            // a null or differently typed key does nothing.
            object id = GridView1.DataKeys[e.RowIndex][0];
            if (id is int)
            {
                db.Attend.DeleteAttendTran((int)id);
                Bind();
            }
        }

        /// <summary>
        /// 上课时间-HH:mm
        /// </summary>
        /// <param name="d">DataBinder数据对象</param>
        public string EndDate(object d)
        {
            // Only DBNull becomes "..."; any other value goes through Convert.ToDateTime and is
            // printed in 24-hour form, so 7:05 PM shows as 19:05.
            if (Convert.IsDBNull(d))
            {
                return "...";
            }
            else
            {
                return Convert.ToDateTime(d).ToString("HH:mm");
            }
        }
        /// <summary>
        /// Turns a DateTime into the single Chinese character used for its weekday, Sunday through
        /// Saturday. Any other value, DBNull included, gives an empty string.
        /// </summary>
        public string GetWeek(object d)
        {
            if (d is DateTime)
            {
                switch (((DateTime)d).DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        return "日";
                    case DayOfWeek.Monday:
                        return "一";
                    case DayOfWeek.Tuesday:
                        return "二";
                    case DayOfWeek.Wednesday:
                        return "三";
                    case DayOfWeek.Thursday:
                        return "四";
                    case DayOfWeek.Friday:
                        return "五";
                    case DayOfWeek.Saturday:
                        return "六";
                    default:
                        return "";
                }
            }
            return "";
        }
    }
}
