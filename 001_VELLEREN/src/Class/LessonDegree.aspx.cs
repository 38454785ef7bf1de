/*
 * Lets a user schedule lesson sessions for the one class named by the ClassID query string. First,
 * the user builds a weekly template, and then the page generates dated sessions from it. The
 * template is a DataSet kept in ViewState["ds"]: btnAddTime adds rows to it, and the
 * gvCycPeriodTime handlers edit or remove them. Bind lists the existing sessions and stores the
 * class row in ViewState["ClassInfo"], which the add and generate handlers read later, so Bind
 * must run on the first request before they can work. btnAutoAddLessonDegree_Click passes the
 * template to GetLessonDates, which walks forward day by day, skips holidays and collects matching
 * slots until the chosen lesson count is reached, and then saves the result through
 * db.LessonDegree.InsertLessonDegreeTran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Class
{
    public partial class LessonDegree : autoUserInfo
    {
        /// <summary>
        /// Permission checks and the calendar script run on every request, postbacks included. The
        /// one-time setup runs only on the first GET. Bind is called after ddlTeacher and
        /// ddlClassroom are data-bound, because it preselects the class's own teacher and classroom
        /// in those lists.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_班级浏览);
            swq.JScript.wpCalendar();
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            if (!IsPostBack)
            {
                System.Text.StringBuilder limit = new System.Text.StringBuilder();
                // A link to the time-slot setup page is shown only when no period times exist at
                // all; otherwise Ann1 gets an empty string.
                if (swq.Cache.GetPeriodTime().Rows.Count == 0)
                    limit.AppendFormat("<a href='{0}'>排课前请先设置上课“时间段”</a>。", "PeriodTime.aspx");
                Ann1.Text = limit.ToString();
                // The empty template lives in ViewState. Later handlers cast it back and change
                // that same instance, and the change is saved with the page state at the end of
                // the request.
                ViewState["ds"] = GetDataSet();
                ddlGroupType.DataSource = swq.Cache.Fill(swq.Cache.GetPeriodTimeGroup(), "--▽--");
                // When the user's SchoolID is 0 the filter is an empty string, so every classroom
                // is listed; otherwise only classrooms with the class's own SchoolID are listed.
                // int.Parse throws if ClassID is missing or not numeric.
                ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), UserInfo.SchoolID == 0 ? "" : "SchoolID=" + db.GetValue("Class", "SchoolID", "ClassID", int.Parse(Request.QueryString["ClassID"])), Rs.Strings.请选择);
                // Teachers and assistants are filtered to IsTeacher=1 only when swq.FilterUsers is
                // set. The assistant list gets a single-space first item instead of
                // Rs.Strings.请选择.
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, swq.FilterUsers ? "IsTeacher=1" : "", Rs.Strings.请选择);
                ddlAssistant.DataSource = swq.Cache.FillSchoolUsers(UserInfo, swq.FilterUsers ? "IsTeacher=1" : "", " ");
                ddlGroupType.DataBind();
                ddlClassroom.DataBind();
                ddlTeacher.DataBind();
                ddlAssistant.DataBind();

                Bind();

            }
        }
        /// <summary>
        /// Adds template rows for one chosen weekday, or for all seven. The call is rejected when
        /// ddlLessons is empty, which means no lessons remain to schedule. It also does nothing,
        /// with no message, when the time, classroom or teacher list has value "0" selected.
        /// </summary>
        protected void btnAddTime_Click(object sender, EventArgs e)
        {
            Message limit = new Message();
            if (ddlLessons.SelectedItem == null)
                limit.Add("无可排课时。");
            if (limit.CallValidate())
            {
                DataSet ds = (DataSet)ViewState["ds"];
                DataTable source = ds.Tables[0];
                if (ddlTimes.SelectedItem != null && ddlTimes.SelectedValue != "0" && ddlClassroom.SelectedValue != "0" && ddlTeacher.SelectedValue != "0")
                {
                    // The slot length in minutes comes from the slot's text, and the lesson count
                    // is that length divided by the class LessonMinute using integer division. For
                    // example, a 100-minute slot with 45-minute lessons gives 2, and a 30-minute
                    // slot gives 0 and throws below. A LessonMinute of 0 would make the division
                    // throw.
                    int Minute = swq.Tools.GetMinute(ddlTimes.SelectedItem.Text);
                    int minutes = Convert.ToInt16(((DataTable)ViewState["ClassInfo"]).Rows[0]["LessonMinute"]);
                    int i = Minute / minutes;
                    if (!(i > 0))
                        throw new Exception("时间段选择错误，时间间隔应大于等于一课时！");
                    // The ddlWeek values 0–6 follow DayOfWeek numbering, with Sunday as 0, because
                    // Bind sets the value with ToString("d"). Any value of -1 or below means every
                    // day of the week.
                    if (int.Parse(ddlWeek.SelectedValue) > -1)
                    {
                        // Duplicate guard: nothing is added if the same slot ID and name already
                        // exist for that weekday.
                        if (source.Select(string.Format("Week={0} and PeriodTimeID={1} and PeriodTimeName='{2}'", ddlWeek.SelectedValue, ddlTimes.SelectedValue, ddlTimes.SelectedItem.Text)).Length == 0)
                        {
                            DataRow row = source.NewRow();
                            row["ClassID"] = 0;
                            row["Week"] = ddlWeek.SelectedValue;
                            row["PeriodTimeID"] = ddlTimes.SelectedValue;
                            row["PeriodTimeName"] = ddlTimes.SelectedItem.Text;
                            row["TeacherID"] = ddlTeacher.SelectedValue;
                            row["TeacherName"] = ddlTeacher.SelectedItem.Text;
                            row["AssistantID"] = ddlAssistant.SelectedValue;
                            row["AssistantName"] = ddlAssistant.SelectedItem.Text;
                            row["ClassroomID"] = ddlClassroom.SelectedValue;
                            row["ClassroomName"] = ddlClassroom.SelectedItem.Text;
                            row["Subject"] = tbxSubject.Text.Trim();
                            row["Minute"] = Minute;
                            row["Lessons"] = i;
                            source.Rows.Add(row);
                            gvCycPeriodTime.DataSource = ds;
                            gvCycPeriodTime.DataBind();
                        }
                    }
                    else
                    {
                        // In all-days mode the guard ignores the weekday. If the slot exists on
                        // even one day, none of the seven rows are added.
                        if (source.Select(string.Format("PeriodTimeID={0} and PeriodTimeName='{1}'", ddlTimes.SelectedValue, ddlTimes.SelectedItem.Text)).Length == 0)
                        {
                            // j runs from 0 to 6, matching the DayOfWeek numbers that
                            // GetLessonDates uses to select rows with "Week=".
                            for (int j = 0; j < 7; j++)
                            {
                                DataRow row = source.NewRow();
                                row["ClassID"] = 0;
                                row["Week"] = j;
                                row["PeriodTimeID"] = ddlTimes.SelectedValue;
                                row["PeriodTimeName"] = ddlTimes.SelectedItem.Text;
                                row["TeacherID"] = ddlTeacher.SelectedValue;
                                row["TeacherName"] = ddlTeacher.SelectedItem.Text;
                                row["AssistantID"] = ddlAssistant.SelectedValue;
                                row["AssistantName"] = ddlAssistant.SelectedItem.Text;
                                row["ClassroomID"] = ddlClassroom.SelectedValue;
                                row["ClassroomName"] = ddlClassroom.SelectedItem.Text;
                                row["Subject"] = tbxSubject.Text.Trim();
                                row["Minute"] = Minute;
                                row["Lessons"] = i;
                                source.Rows.Add(row);
                            }
                            gvCycPeriodTime.DataSource = ds;
                            gvCycPeriodTime.DataBind();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reloads the time-slot list for the chosen group. The value "0" lists every period time;
        /// any other value filters on GroupType and sorts by "orders". The slot text must stay in
        /// the format that swq.Tools.GetMinute and SplitTime read.
        /// </summary>
        protected void ddlGroupType_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddl = (DropDownList)sender;
            if (ddl.SelectedValue == "0")
                ddlTimes.DataSource = swq.Cache.Fill(swq.Cache.GetPeriodTime(), "----▽----");
            else
                ddlTimes.DataSource = swq.Cache.Fill(swq.Cache.GetPeriodTime(), "GroupType =" + ddl.SelectedValue, "orders", "----▽----");
            ddlTimes.DataTextField = "PeriodTimeName";
            ddlTimes.DataValueField = "PeriodTimeID";
            ddlTimes.DataBind();
        }
        /// <summary>
        /// The grid is bound straight to the template table in row order, so the grid row index is
        /// also the DataTable row position.
        /// </summary>
        protected void gvCycPeriodTime_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            DataSet ds = (DataSet)ViewState["ds"];
            DataTable source = ds.Tables[0];
            source.Rows.RemoveAt(e.RowIndex);
            gvCycPeriodTime.DataSource = ds;
            gvCycPeriodTime.DataBind();
        }
        protected void gvCycPeriodTime_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            gvCycPeriodTime.EditIndex = -1;
            DataSet ds = (DataSet)ViewState["ds"];
            gvCycPeriodTime.DataSource = ds;
            gvCycPeriodTime.DataBind();
        }
        /// <summary>
        /// Only the lesson count, teacher, assistant, classroom and subject can be edited. Week,
        /// slot and Minute stay as they were, so after an edit Lessons no longer has to match the
        /// slot length.
        /// </summary>
        protected void gvCycPeriodTime_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = gvCycPeriodTime.Rows[e.RowIndex];
            TextBox tbxLessons = (TextBox)row.FindControl("tbxLessons");
            DropDownList ddlteacher = (DropDownList)row.FindControl("ddlTeacher");
            DropDownList ddlAssistant = (DropDownList)row.FindControl("ddlAssistant");
            DropDownList ddlClassroom = (DropDownList)row.FindControl("ddlClassroom");
            TextBox tbxSubject = (TextBox)row.FindControl("tbxSubject");
            DataSet ds = (DataSet)ViewState["ds"];
            DataTable source = ds.Tables[0];
            int lessons = swq.Tools.GetInt(tbxLessons.Text);
            // A blank or non-positive lesson count throws here, before any column of the row is
            // changed.
            if (!(lessons > 0))
                throw new Exception(Rs.Messages.课时不允许小于等于零);
            source.Rows[e.RowIndex]["Lessons"] = lessons;
            source.Rows[e.RowIndex]["TeacherID"] = ddlteacher.SelectedValue;
            source.Rows[e.RowIndex]["TeacherName"] = ddlteacher.SelectedItem.Text;
            source.Rows[e.RowIndex]["AssistantID"] = ddlAssistant.SelectedValue;
            source.Rows[e.RowIndex]["AssistantName"] = ddlAssistant.SelectedItem.Text;
            source.Rows[e.RowIndex]["ClassroomID"] = ddlClassroom.SelectedValue;
            source.Rows[e.RowIndex]["ClassroomName"] = ddlClassroom.SelectedItem.Text;
            source.Rows[e.RowIndex]["Subject"] = tbxSubject.Text.Trim();
            // Setting EditIndex to -1 closes edit mode before the rebind.
            gvCycPeriodTime.EditIndex = -1;
            gvCycPeriodTime.DataSource = ds;
            gvCycPeriodTime.DataBind();
        }
        protected void gvCycPeriodTime_RowEditing(object sender, GridViewEditEventArgs e)
        {
            gvCycPeriodTime.EditIndex = e.NewEditIndex;
            DataSet ds = (DataSet)ViewState["ds"];
            gvCycPeriodTime.DataSource = ds;
            gvCycPeriodTime.DataBind();
        }
        /// <summary>
        /// Shows 15 sessions per page. The 1-based "page" query value becomes a 0-based index, and
        /// ShowTodayPage is on only when no page was requested. After that, the class row drives
        /// the default inputs and the list of lessons that can still be scheduled.
        /// </summary>
        void Bind()
        {
            VirtualRecord vrd = new VirtualRecord();
            vrd.PageSize = 15;
            vrd.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            vrd.AllShow = true;
            vrd.PagerMode = PagerMode.NextPrev;
            vrd.ShowTodayPage = string.IsNullOrEmpty(Request.QueryString["page"]) ? true : false;
            vrd.TodayTopCount = db.LessonDegree.GetTodayLDTopCount(int.Parse(Request.QueryString["ClassID"]));
            GridView1.DataSource = bind(vrd, int.Parse(Request.QueryString["ClassID"]));
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(vrd);
            DataTable dt = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
            fvClass.DataSource = dt;
            fvClass.DataBind();
            // Defaults the weekday picker to the day the class starts. For example, a Wednesday
            // start selects value "3".
            ddlWeek.SelectedValue = ((DateTime)dt.Rows[0]["StartDate"]).DayOfWeek.ToString("d");
            swq.Web.Selected(ddlTeacher, dt.Rows[0]["TeacherID"]);
            swq.Web.Selected(ddlClassroom, dt.Rows[0]["ClassroomID"]);
            // The progress bar spans the class's total lessons (MaxNum) and the lessons already
            // arranged (MinNum).
            Progress1.MaxNum = Convert.ToDecimal(dt.Rows[0]["Lessons"]);
            Progress1.MinNum = Convert.ToDecimal(dt.Rows[0]["ArrangeLessons"]);
            Progress1.DataBind();
            // Later postbacks read LessonMinute from this stored class row, so btnAddTime fails if
            // Bind has not run first.
            ViewState["ClassInfo"] = dt;
            decimal alredy = Convert.ToDecimal(dt.Rows[0]["Lessons"]);
            decimal lastArr = Convert.ToDecimal(dt.Rows[0]["ArrangeLessons"]);
            // The list offers remaining counts from highest to lowest. For example, 40 total
            // lessons with 32 arranged gives 8 down to 1, and with none remaining the list is
            // empty, which the add handlers reject. The (int) cast drops any fractional part.
            ddlLessons.Items.Clear();
            for (int i = (int)(alredy - lastArr); i >= 1; i--)
                ddlLessons.Items.Add(i.ToString());
            // Scheduling starts at the class StartDate when nothing is arranged yet. Otherwise it
            // continues from LastArrangeDate, falling back to StartDate when that column is not a
            // DateTime.
            if (lastArr == 0)
                tbxStartDate.Text = dt.Rows[0]["StartDate"].ToString();
            else
                tbxStartDate.Text = dt.Rows[0]["LastArrangeDate"] is DateTime ? dt.Rows[0]["LastArrangeDate"].ToString() : dt.Rows[0]["StartDate"].ToString();
        }
        /// <summary>
        /// Selects the class's sessions joined to the teacher's user row and the classroom, oldest
        /// first, and lets Pager.accRecord cut out the page described by the record. Because of the
        /// inner joins, a session whose teacher or classroom has no matching row is not listed.
        /// </summary>
        DataTable bind(VirtualRecord record, int ClassID)
        {
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                string sqlSelect = "Select LessonDegree.*,Users.TrueName as TeacherName,Classroom.ClassroomName \r\n                                from LessonDegree,Users,Classroom \r\n                                where LessonDegree.TeacherID = Users.UserID \r\n                                and LessonDegree.ClassroomID = Classroom.ClassroomID and ClassID=" + ClassID + " order by LessonDegree.StartDate asc";
                cmd.CommandText = sqlSelect;
                DataTable dt = Pager.accRecord(cmd, record);
                return dt;
            }
        }
        /// <summary>
        /// The template schema. Column names must match those written by btnAddTime and RowUpdating
        /// and read by GetLessonDates.
        /// </summary>
        DataSet GetDataSet()
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            dt.Columns.Add("ClassID", Type.GetType("System.Int32"));
            dt.Columns.Add("PeriodTimeID", Type.GetType("System.Int32"));
            dt.Columns.Add("PeriodTimeName", Type.GetType("System.String"));
            dt.Columns.Add("Minute", Type.GetType("System.Int32"));
            dt.Columns.Add("Lessons", Type.GetType("System.Int32"));
            dt.Columns.Add("Week", Type.GetType("System.Int32"));
            dt.Columns.Add("TeacherID", Type.GetType("System.Int32"));
            dt.Columns.Add("TeacherName", Type.GetType("System.String"));
            dt.Columns.Add("AssistantID", Type.GetType("System.Int32"));
            dt.Columns.Add("AssistantName", Type.GetType("System.String"));
            dt.Columns.Add("ClassroomID", Type.GetType("System.Int32"));
            dt.Columns.Add("ClassroomName", Type.GetType("System.String"));
            dt.Columns.Add("Subject", Type.GetType("System.String"));
            ds.Tables.Add(dt);
            return ds;
        }
        /// <summary>
        /// Turns the weekly template into dated sessions. It steps one day at a time from startDate
        /// and stops once the summed Lessons reach the target, or when the day reaches the end
        /// bound. A blank endDate leaves the bound at DateTime.MaxValue. Each date returned by
        /// swq.Cache.GetHoliday is skipped whole, compared by date only.
        /// </summary>
        DataTable GetLessonDates(DataTable dataSource, string startDate, string endDate, int Lessons)
        {
            List<DateTime> holiday = swq.Cache.GetHoliday();
            DateTime d1 = Convert.ToDateTime(startDate);
            DateTime d2 = DateTime.MaxValue;
            endDate = swq.Tools.GetDayMaxTime(endDate);
            if (!string.IsNullOrEmpty(endDate.Trim()))
                d2 = DateTime.Parse(endDate);
            int lessons = 0;
            DataTable dt = new DataTable();
            dt.Columns.Add("StartDate", Type.GetType("System.DateTime"));
            dt.Columns.Add("EndDate", Type.GetType("System.DateTime"));
            dt.Columns.Add("Lessons", Type.GetType("System.Int32"));
            dt.Columns.Add("TeacherID", Type.GetType("System.Int32"));
            dt.Columns.Add("AssistantID", Type.GetType("System.Int32"));
            dt.Columns.Add("AssistantName", Type.GetType("System.String"));
            dt.Columns.Add("ClassroomID", Type.GetType("System.Int32"));
            dt.Columns.Add("Subject", Type.GetType("System.String"));
            while (lessons < Lessons)
            {
                // d1 keeps the time of day from startDate. This check therefore compares full
                // date-times against the end value produced by swq.Tools.GetDayMaxTime.
                if (d1 >= d2) break;
                if (!holiday.Contains(d1.Date))
                {
                    // The numeric weekday, 0 for Sunday, is matched against the template's Week
                    // column. A day with no template rows adds nothing.
                    int week = Int16.Parse(d1.DayOfWeek.ToString("d"));
                    DataRow[] rows = dataSource.Select("Week=" + week);
                    for (int j = 0; j < rows.Length; j++)
                    {
                        DataRow row = rows[j];
                        string periodTimeStart = d1.ToShortDateString() + " " + swq.Tools.SplitTime(row["PeriodTimeName"].ToString())[0];
                        string periodTimeEnd = d1.ToShortDateString() + " " + swq.Tools.SplitTime(row["PeriodTimeName"].ToString())[1];
                        // Only slots starting strictly after startDate are taken. On the first
                        // day, a slot that starts at or before that moment is skipped.
                        if (DateTime.Parse(startDate) < DateTime.Parse(periodTimeStart))
                        {
                            DataRow dr = dt.NewRow();
                            dr["StartDate"] = periodTimeStart;
                            dr["EndDate"] = periodTimeEnd;
                            dr["Lessons"] = (int)rows[j]["Lessons"];
                            dr["TeacherID"] = rows[j]["TeacherID"];
                            dr["AssistantID"] = rows[j]["AssistantID"];
                            dr["AssistantName"] = rows[j]["AssistantName"];
                            dr["ClassroomID"] = rows[j]["ClassroomID"];
                            dr["Subject"] = rows[j]["Subject"];
                            dt.Rows.Add(dr);
                            // The total can overshoot the target. For example, with a target of 8
                            // and rows worth 3 lessons each, sessions are added at 3, 6 and 9, and
                            // then both loops stop.
                            lessons = lessons + (int)dr["Lessons"];
                            if (lessons >= Lessons)
                                break;
                        }
                    }
                }
                d1 = d1.AddDays(1);
            }
            return dt;
        }
        /// <summary>
        /// Returns "..." for a database null, and otherwise the value's hour and minute on a
        /// 24-hour clock.
        /// </summary>
        public string EndDate(object d)
        {
            if (Convert.IsDBNull(d))
                return "...";
            else
                return Convert.ToDateTime(d).ToString("HH:mm");
        }
        /// <summary>
        /// Maps a DateTime's weekday to a one-character Chinese day name, with 0 as Sunday. Any
        /// other input gives an empty string.
        /// </summary>
        public string GetWeek(object d)
        {
            if (d is DateTime)
            {
                switch ((int)((DateTime)d).DayOfWeek)
                {
                    case 0: return "日";
                    case 1: return "一";
                    case 2: return "二";
                    case 3: return "三";
                    case 4: return "四";
                    case 5: return "五";
                    case 6: return "六";
                    default: return "";
                }
            }
            return "";
        }
        /// <summary>
        /// Requires remaining lessons, a start date and at least one template row. After
        /// VerifyPost, users without 教务_教务_排课管理 must pass the 教务_排课专员_录入排课 check before anything is
        /// generated or inserted.
        /// </summary>
        protected void btnAutoAddLessonDegree_Click(object sender, EventArgs e)
        {
            Message limit = new Message();
            if (ddlLessons.SelectedItem == null)
                limit.Add("无可排课时。");
            if (tbxStartDate.Text.Trim() == "")
                limit.Add("请设置排课起始日。");
            if (!(gvCycPeriodTime.Rows.Count > 0))
                limit.Add("请设置排课参数。");
            if (limit.CallValidate())
            {

                VerifyPost();
                bool Purview_Create = IsPurview(Purviews.教务_教务_排课管理);
                if (!Purview_Create)
                    CallPurview(0, 0, null, Purviews.教务_排课专员_录入排课);
                DataTable dtClassInfo = (DataTable)ViewState["ClassInfo"];
                // The selected ddlLessons value is the number of lessons to generate. The end date
                // is optional, as GetLessonDates explains.
                DataTable dt = GetLessonDates(((DataSet)ViewState["ds"]).Tables[0], tbxStartDate.Text, tbxEndDate.Text, int.Parse(ddlLessons.SelectedValue));
                db.LessonDegree.InsertLessonDegreeTran(int.Parse(Request.QueryString["ClassID"]), dt, UserInfo.UserID);
                // Redirecting to the same URL reloads the page as a fresh GET, so Bind shows the
                // new sessions. This also discards the template held in ViewState.
                Response.Redirect(Request.Url.PathAndQuery);
            }
        }
        /// <summary>
        /// Holders of either 教务_教务_排课管理 or 教务_排课专员_删除未上课排课 pass. Anyone else goes through
        /// CallPurview for the latter before every session of the class is deleted and the list is
        /// rebound.
        /// </summary>
        protected void btnClearLessonDegree_Click(object sender, EventArgs e)
        {
            bool Purview_Create = IsPurview(Purviews.教务_教务_排课管理);
            bool Purview_Delete = IsPurview(Purviews.教务_排课专员_删除未上课排课);
            if (!Purview_Create && !Purview_Delete)
                CallPurview(Purviews.教务_排课专员_删除未上课排课);
            db.LessonDegree.DeleteLessonDegreesTran(int.Parse(Request.QueryString["ClassID"]));
            Bind();
        }
        /// <summary>
        /// The session ID comes from the grid's DataKeys. Users without 教务_教务_排课管理 are checked
        /// against the delete permission that matches the row's LeStateID: 0 uses the not-yet-held
        /// one, and any other value uses the already-held one.
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int LessonDegreeID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            bool Purview_Create = IsPurview(Purviews.教务_教务_排课管理);
            if (!Purview_Create)
            {
                int state = Convert.ToInt32(db.GetValue("LessonDegree", "LeStateID", "LessonDegreeID", LessonDegreeID));
                CallPurview(0, 0, null, state == 0 ? Purviews.教务_排课专员_删除未上课排课 : Purviews.教务_排课专员_删除已上课排课);
            }
            db.LessonDegree.DeleteLessonDegreeTran(int.Parse(Request.QueryString["ClassID"]), LessonDegreeID);
            Bind();
        }
        /// <summary>
        /// Adds hover styling to every data row. For users without 教务_教务_排课管理, it hides the edit
        /// and delete buttons when they lack the permission matching the row's LeStateID. That
        /// check runs once for each bound row.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
                bool Purview_Create = IsPurview(Purviews.教务_教务_排课管理);
                if (!Purview_Create)
                {
                    DataRowView drv = (DataRowView)e.Row.DataItem;
                    int state = (int)drv["LeStateID"];
                    if (state == 0)
                    {
                        bool Purview_GUID_A = IsPurview(0, 0, null, Purviews.教务_排课专员_编辑未上课排课);
                        bool Purview_GUID_B = IsPurview(0, 0, null, Purviews.教务_排课专员_删除未上课排课);
                        if (!Purview_GUID_A)
                            swq.Web.VisualEditButtons(e.Row);
                        if (!Purview_GUID_B)
                            swq.Web.VisualDelButtons(e.Row);
                    }
                    else
                    {
                        bool Purview_GUID_A = IsPurview(0, 0, null, Purviews.教务_排课专员_编辑已上课排课);
                        bool Purview_GUID_B = IsPurview(0, 0, null, Purviews.教务_排课专员_删除已上课排课);
                        if (!Purview_GUID_A)
                            swq.Web.VisualEditButtons(e.Row);
                        if (!Purview_GUID_B)
                            swq.Web.VisualDelButtons(e.Row);
                    }
                }
            }
        }
        /// <summary>
        /// Opens the single-session page for this class. ClassID is re-parsed as an int, and the
        /// current path and query are URL-encoded as GetUrl.
        /// </summary>
        protected void btnAddOneLessonDegree_Click(object sender, EventArgs e)
        {
            Response.Redirect(string.Concat(
                "PostLessonDegree.aspx?ClassID=", int.Parse(Request.QueryString["ClassID"]), "&GetUrl=", Server.UrlEncode(Request.Url.PathAndQuery)));
        }
        void BindConflict()
        {

        }

    }
}
