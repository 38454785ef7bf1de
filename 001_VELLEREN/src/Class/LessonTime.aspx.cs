/*
 * Schedules lessons for the single class whose ClassID comes from the query string. The user
 * builds a list of weekly slot parameters in the DataSet held in ViewState["ds"]; each row holds a
 * weekday, period, teacher, assistant, classroom, subject, minutes and lesson count. Every change
 * to that list calls Conflict, which writes the DataSet to a per-user temp file and points the
 * conflict-check URL at it. Bind loads the class record into ViewState["ClassInfo"] and must run
 * before btnAddTime_Click, which reads LessonMinute from it. Auto-scheduling passes the parameter
 * table to AutoCourse, and the grid of stored lessons offers delete and clear actions that rebind
 * and write a log entry.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using System.Data.OleDb;
using VELLEREN;
using VELLEREN.Class;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;
using Msg = VELLEREN.MessageMode;


namespace VELLEREN.Class
{
    public partial class LessonTime : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            //教师时直接跳转到上课安排页面
            if (this.ModuleType == ModuleType.Teacher)
            {
                // Response.Redirect(string) ends the response by default, so a teacher never
                // reaches the code below; the original query string is forwarded so the teacher
                // page gets the same ClassID.
                Response.Redirect("../teacher/lessontime.aspx" + Request.Url.Query);
            }

            //权限验证开始
            //在此检查班级所属学校代号是否与登录用户一致,班级用于教务的权限
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_班级浏览);
            // int.Parse throws if ClassID is missing or not numeric; every handler on the page
            // parses the same value again, so all of them depend on a valid ClassID.
            VSchool(KeyName.ClassID, int.Parse(Request.QueryString["ClassID"]));
            //权限验证结束

            //dropdownlist postback响应
            string posteventsource = Request.Params.Get(postEventSourceID);
            // A postback from the date boxes or the lesson-count dropdown reruns Conflict with the
            // parameters already in ViewState, so the conflict link carries the new range and
            // count.
            switch (posteventsource)
            {
                case "tbxStartDate":
                case "tbxEndDate":
                case "ddlLessons":
                    DataSet ds = (DataSet)ViewState["ds"];
                    Conflict(ds);
                    break;
            }
            string posteventargument = Request.Params.Get(postEventArgumentID);

            //客户端传递时段组参数处理
            if (!string.IsNullOrEmpty(posteventargument))
            {
                // Client script can send "sxsd" or "sxjs" as the event argument to rebind the
                // period or classroom list from the current cache without reloading the page.
                switch (posteventargument)
                {
                    case "sxsd": //刷新时段
                        ddlTimes.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetPeriodTime(), "----▽----");
                        ddlTimes.DataTextField = "PeriodTimeName";
                        ddlTimes.DataValueField = "PeriodTimeID";
                        ddlTimes.DataBind();
                        break;
                    case "sxjs": //刷新教室
                        // A user whose SchoolID is 0 gets no filter and sees every classroom; the
                        // first-load binding below filters by the class's school instead.
                        ddlClassroom.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetClassroom(), UserInfo.SchoolID == 0 ? "" : "SchoolID=" + UserInfo.SchoolID, Rs.Strings.请选择);
                        ddlClassroom.DataBind();
                        break;
                }
            }
            // Tooltip attributes are set on every request, not only the first, so they are present
            // in every render.
            ddlTimes.Attributes.Add("data-toggle", "tooltip");
            ddlTimes.ToolTip = "您可以选择时段组来筛选。";
            btnAddTime.Attributes.Add("data-toggle", "tooltip");
            btnAddTime.ToolTip = "可增加多个参数。";
            btnAddOneLessonTime.Attributes.Add("data-toggle", "tooltip");
            btnAddOneLessonTime.ToolTip = "可单个增加上课记录。";
            btnClearLessonTime.Attributes.Add("data-toggle", "tooltip");
            btnClearLessonTime.ToolTip = "仅清除过期的未上课记录。";
            btnClearAllLessonTime.Attributes.Add("data-toggle", "tooltip");
            btnClearAllLessonTime.ToolTip = "清除所有未上课记录。";
            if (!IsPostBack)
            {

                StringBuilder sb = new StringBuilder();

                // The hint link appears only when no period times are cached; otherwise Ann1 gets
                // an empty string.
                if (seltevio.Cache.GetPeriodTime().Rows.Count == 0)
                {
                    sb.AppendFormat("<a href='{0}'>排课前请先设置上课“时间段”</a>。", "PeriodTime.aspx");
                }
                Ann1.Text = sb.ToString();

                //绑定主排课数据源
                ViewState["ds"] = Kernel.DataFrameworks.AutoCourseFramework();

                //绑定数据源
                ddlGroupType.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetPeriodTimeGroup(), "时段组");

                // On first load, classrooms are filtered by the class's own SchoolID, read from
                // the Class table, unless the user's SchoolID is 0.
                ddlClassroom.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetClassroom(), UserInfo.SchoolID == 0 ? "" : "SchoolID=" + db.GetValue("Class", "SchoolID", "ClassID", int.Parse(Request.QueryString["ClassID"])), Rs.Strings.请选择);
                ddlTeacher.DataSource = seltevio.Cache.FillSchoolUsers(UserInfo, seltevio.FilterUsers ? "IsTeacher=1" : "", Rs.Strings.请选择);
                // The assistant list uses a blank first item instead of the "please select" text,
                // and btnAddTime_Click does not check it, so an assistant is optional.
                ddlAssistant.DataSource = seltevio.Cache.FillSchoolUsers(UserInfo, seltevio.FilterUsers ? "IsTeacher=1" : "", " ");

                //绑定数据源
                ddlGroupType.DataBind();

                ddlClassroom.DataBind();
                ddlTeacher.DataBind();
                ddlAssistant.DataBind();

                // Bind runs after the dropdowns are bound, because it preselects teacher,
                // assistant and classroom from the class record.
                Bind();
            }
        }

        /// <summary>
        /// 添加参数按钮事件，添加本次重复参数
        /// </summary>
        protected void btnAddTime_Click(object sender, EventArgs e)
        {
            // ddlLessons is empty when Bind finds no whole lessons left to schedule, so there is
            // nothing to add parameters for.
            if (ddlLessons.SelectedItem == null)
            {
                Message.Show("无可排课时。", Msg.InformationClose);
                return;
            }
            // A value of "0" is treated as no choice for period, classroom and teacher.
            if (ddlTimes.SelectedItem == null || ddlTimes.SelectedValue == "0")
            {
                Message.Show("请选择时间段。", Msg.InformationClose);
                return;
            }

            if (ddlClassroom.SelectedItem == null || ddlClassroom.SelectedValue == "0")
            {
                Message.Show("请选择教室。", Msg.InformationClose);
                return;
            }
            if (ddlTeacher.SelectedItem == null || ddlTeacher.SelectedValue == "0")
            {
                Message.Show("请选择主讲老师。", Msg.InformationClose);
                return;
            }

            DataSet ds = (DataSet)ViewState["ds"];
            DataTable dt = ds.Tables[0];

            if (ddlTimes.SelectedItem != null && ddlTimes.SelectedValue != "0"
                && ddlClassroom.SelectedValue != "0" && ddlTeacher.SelectedValue != "0"
                )
            {
                // Minutes come from the period text. Lessons are those minutes divided by the
                // class's LessonMinute: 90 / 45 gives 2, and 60 / 45 gives about 1.33. A
                // LessonMinute of 0 makes the decimal division throw.
                int minute = seltevio.Tools.GetMinute(ddlTimes.SelectedItem.Text);
                int max = Convert.ToInt16(((DataTable)ViewState["ClassInfo"]).Rows[0]["LessonMinute"]);

                decimal lessons = ((decimal)minute / max);
                // Non-negative week values add one row for that weekday. A duplicate means a row
                // with the same weekday, period ID and period name, even if the teacher or room
                // differs.
                if (int.Parse(ddlWeek.SelectedValue) > -1)
                {
                    if (dt.Select(string.Format("Week={0} and PeriodTimeID={1} and PeriodTimeName='{2}'", ddlWeek.SelectedValue, ddlTimes.SelectedValue, ddlTimes.SelectedItem.Text)).Length == 0)
                    {
                        DataRow dr = dt.NewRow();
                        dr["ClassID"] = 0;
                        dr["Week"] = ddlWeek.SelectedValue;
                        dr["PeriodTimeID"] = ddlTimes.SelectedValue;
                        dr["PeriodTimeName"] = ddlTimes.SelectedItem.Text;
                        dr["TeacherID"] = ddlTeacher.SelectedValue;
                        dr["TeacherName"] = ddlTeacher.SelectedItem.Text;
                        dr["AssistantID"] = ddlAssistant.SelectedValue;
                        dr["AssistantName"] = ddlAssistant.SelectedItem.Text;
                        dr["ClassroomID"] = ddlClassroom.SelectedValue;
                        dr["ClassroomName"] = ddlClassroom.SelectedItem.Text;
                        dr["Subject"] = tbxSubject.Text.Trim();
                        dr["Minute"] = minute;
                        dr["Lessons"] = lessons;

                        dt.Rows.Add(dr);

                        // ds is the same object stored in ViewState, so the added row is saved
                        // with the page state; the grid is rebound to show it.
                        gvCycPeriodTime.DataSource = ds;
                        gvCycPeriodTime.DataBind();
                    }
                    else
                    {
                        Message.Show("相同参数已存在。", Msg.InformationClose);
                        return;
                    }
                }
                else
                {
                    // A week value of -1 adds seven rows, for weekdays 0 to 6. Its duplicate check
                    // ignores the weekday, so it is rejected if any row already uses this period.
                    if (int.Parse(ddlWeek.SelectedValue) == -1)
                    {
                        if (dt.Select(string.Format("PeriodTimeID={0} and PeriodTimeName='{1}'", ddlTimes.SelectedValue, ddlTimes.SelectedItem.Text)).Length == 0)
                        {
                            for (int j = 0; j < 7; j++)
                            {
                                DataRow dr = dt.NewRow();
                                dr["ClassID"] = 0;
                                dr["Week"] = j;
                                dr["PeriodTimeID"] = ddlTimes.SelectedValue;
                                dr["PeriodTimeName"] = ddlTimes.SelectedItem.Text;
                                dr["TeacherID"] = ddlTeacher.SelectedValue;
                                dr["TeacherName"] = ddlTeacher.SelectedItem.Text;
                                dr["AssistantID"] = ddlAssistant.SelectedValue;
                                dr["AssistantName"] = ddlAssistant.SelectedItem.Text;
                                dr["ClassroomID"] = ddlClassroom.SelectedValue;
                                dr["ClassroomName"] = ddlClassroom.SelectedItem.Text;
                                dr["Subject"] = tbxSubject.Text.Trim();
                                dr["Minute"] = minute;
                                dr["Lessons"] = lessons;
                                dt.Rows.Add(dr);
                            }
                            gvCycPeriodTime.DataSource = ds;
                            gvCycPeriodTime.DataBind();
                        }
                        else
                        {
                            Message.Show("相同参数已存在。", Msg.InformationClose);
                            return;
                        }
                    }
                    else
                    {
                        // A week value below -1 adds a single row carrying that value.
                        if (dt.Select(string.Format("Week={0} and PeriodTimeID={1} and PeriodTimeName='{2}'", ddlWeek.SelectedValue, ddlTimes.SelectedValue, ddlTimes.SelectedItem.Text)).Length == 0)
                        {
                            DataRow dr = dt.NewRow();
                            dr["ClassID"] = 0;
                            dr["Week"] = int.Parse(ddlWeek.SelectedValue);
                            dr["PeriodTimeID"] = ddlTimes.SelectedValue;
                            dr["PeriodTimeName"] = ddlTimes.SelectedItem.Text;
                            dr["TeacherID"] = ddlTeacher.SelectedValue;
                            dr["TeacherName"] = ddlTeacher.SelectedItem.Text;
                            dr["AssistantID"] = ddlAssistant.SelectedValue;
                            dr["AssistantName"] = ddlAssistant.SelectedItem.Text;
                            dr["ClassroomID"] = ddlClassroom.SelectedValue;
                            dr["ClassroomName"] = ddlClassroom.SelectedItem.Text;
                            dr["Subject"] = tbxSubject.Text.Trim();
                            dr["Minute"] = minute;
                            dr["Lessons"] = lessons;
                            dt.Rows.Add(dr);

                            gvCycPeriodTime.DataSource = ds;
                            gvCycPeriodTime.DataBind();
                        }
                        else
                        {
                            Message.Show("相同参数已存在。", Msg.InformationClose);
                            return;
                        }
                    }
                }
            }

            // Only successful additions reach here; every rejection returns earlier without
            // refreshing the conflict link.
            Conflict(ds);
        }

        /// <summary>
        /// 参数改变触发排课冲突验证
        /// </summary>
        /// <param name="ds"></param>
        public void Conflict(DataSet ds)
        {
            // With no parameter rows, the conflict panel ct is hidden and no file is written.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The DataSet is written under data_temp_filename, which is also sent as the key
                // parameter so the conflict page can find the same data.
                Data2File.Write(ds, data_temp_filename);

                string startday = tbxStartDate.Text;
                string endday = tbxEndDate.Text;
                // ddlLessons must have a selection; an empty list gives an empty SelectedValue,
                // and int.Parse throws.
                int lessons = int.Parse(ddlLessons.SelectedValue);
                int schoolid = pi.db.getInt("Select SchoolID from Class where ClassID = " + int.Parse(Request.QueryString["ClassID"]));

                // The conflict URL carries the raw text of both date boxes, the lesson count, the
                // class's school and the temp file key.
                ct.Attributes.Add("data-url", string.Format("../class/timeconflict.aspx?startdate={0}&enddate={1}&lessons={2}&schoolid={3}&key={4}",
                    startday, endday, lessons, schoolid, data_temp_filename));
                ct.Visible = true;
            }
            else
                ct.Visible = false;

        }

        /// <summary>
        /// The name depends only on the user ID, so every call by the same user, from any class
        /// page, uses the same file name.
        /// </summary>
        public string data_temp_filename
        {
            get
            {
                return string.Format("ds_lesson_pram_{0}.tmp", UserInfo.UserID);
            }
        }

        protected void ddlGroupType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The local variable shadows the page field of the same name and refers to the control
            // that raised the event.
            DropDownList ddlGroupType = (DropDownList)sender;
            if (ddlGroupType.SelectedValue == "0")
            {
                ddlTimes.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetPeriodTime(), "----▽----");
            }
            else
            {
                // A group other than "0" limits periods to that GroupType and orders them by start
                // time, then end time; "0" lists all periods unsorted.
                ddlTimes.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetPeriodTime(), "GroupType =" + ddlGroupType.SelectedValue, "StartTime ASC,EndTime ASC", "----▽----");
            }
            ddlTimes.DataTextField = "PeriodTimeName";
            ddlTimes.DataValueField = "PeriodTimeID";
            ddlTimes.DataBind();
        }

        /// <summary>
        /// 删除参数项
        /// </summary>
        protected void gvCycPeriodTime_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            DataSet ds = (DataSet)ViewState["ds"];
            DataTable dt = ds.Tables[0];
            // RemoveAt uses the grid row index as the table row index, so grid rows must stay in
            // the same order as table rows.
            dt.Rows.RemoveAt(e.RowIndex);
            gvCycPeriodTime.DataSource = ds;
            gvCycPeriodTime.DataBind();
            Conflict(ds);
        }

        /// <summary>
        /// 编辑取消
        /// </summary>
        protected void gvCycPeriodTime_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            // The grid is rebound from ViewState after EditIndex changes so that it renders in
            // read-only mode.
            gvCycPeriodTime.EditIndex = -1;
            DataSet ds = (DataSet)ViewState["ds"];
            gvCycPeriodTime.DataSource = ds;
            gvCycPeriodTime.DataBind();
        }

        /// <summary>
        /// 针对ViewState缓存中编辑章节
        /// </summary>
        protected void gvCycPeriodTime_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            // Only lessons, teacher, assistant, classroom and subject can be edited; weekday,
            // period and minutes stay as they were added.
            GridViewRow row = gvCycPeriodTime.Rows[e.RowIndex];

            TextBox tbxLessons = (TextBox)row.FindControl("tbxLessons");
            DropDownList ddlTeacher = (DropDownList)row.FindControl("ddlTeacher");
            DropDownList ddlAssistant = (DropDownList)row.FindControl("ddlAssistant");
            DropDownList ddlClassroom = (DropDownList)row.FindControl("ddlClassroom");
            TextBox tbxSubject = (TextBox)row.FindControl("tbxSubject");

            DataSet ds = (DataSet)ViewState["ds"];
            DataTable dt = ds.Tables[0];

            // Lessons take the typed value from GetDecimal and are not recalculated from the
            // period's minutes.
            decimal lessons = seltevio.Tools.GetDecimal(tbxLessons.Text);
            dt.Rows[e.RowIndex]["Lessons"] = lessons;
            dt.Rows[e.RowIndex]["TeacherID"] = ddlTeacher.SelectedValue;
            dt.Rows[e.RowIndex]["TeacherName"] = ddlTeacher.SelectedItem.Text;
            dt.Rows[e.RowIndex]["AssistantID"] = ddlAssistant.SelectedValue;
            dt.Rows[e.RowIndex]["AssistantName"] = ddlAssistant.SelectedItem.Text;
            dt.Rows[e.RowIndex]["ClassroomID"] = ddlClassroom.SelectedValue;
            dt.Rows[e.RowIndex]["ClassroomName"] = ddlClassroom.SelectedItem.Text;
            dt.Rows[e.RowIndex]["Subject"] = tbxSubject.Text.Trim();


            gvCycPeriodTime.EditIndex = -1;
            gvCycPeriodTime.DataSource = ds;
            gvCycPeriodTime.DataBind();

            Conflict(ds);
        }

        /// <summary>
        /// 编辑章节
        /// </summary>
        protected void gvCycPeriodTime_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // Rebinding after setting EditIndex makes the chosen row render with its edit template
            // controls, which RowUpdating later reads.
            gvCycPeriodTime.EditIndex = e.NewEditIndex;
            DataSet ds = (DataSet)ViewState["ds"];
            gvCycPeriodTime.DataSource = ds;
            gvCycPeriodTime.DataBind();
        }

        #region 班级排课信息
        /// <summary>
        /// 绑定
        /// </summary>
        private void Bind()
        {
            // Stored lessons are shown 15 per page with numeric pager buttons; the starting page
            // uses the Today default and a count from GetTodayLDTopCount for this class.
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 15;
            record.AllShow = false;
            record.PagerMode = PagerMode.NumericPages;
            record.CurrentPageDefalut = CurrentPageDefalut.Today;
            record.TodayTopCount = db.LessonTime.GetTodayLDTopCount(int.Parse(Request.QueryString["ClassID"]));
            GridView1.DataSource = bind(record, int.Parse(Request.QueryString["ClassID"]));
            GridView1.DataBind();
            litPagerButton.Text = VELLEREN.Pager.PagerButton(record);

            //绑定班级信息
            DataTable dt = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));

            // The class row must exist; an empty result makes Rows[0] throw here.
            labTimeRule.Text = "上课规律：" + dt.Rows[0]["TimeRule"].ToString() + "  " + dt.Rows[0]["LessonMinute"].ToString() + "分钟/课时";
            // The weekday is preset to the class start date's DayOfWeek as an integer, from Sunday
            // 0 to Saturday 6, the same numbering as the Week column of parameter rows.
            ddlWeek.SelectedValue = ((int)((DateTime)dt.Rows[0]["StartDate"]).DayOfWeek).ToString("d");

            seltevio.Web.Selected(ddlTeacher, dt.Rows[0]["TeacherID"]);
            // The assistant dropdown is preselected with the class's HeadTeacherID.
            seltevio.Web.Selected(ddlAssistant, dt.Rows[0]["HeadTeacherID"]);  //班级的教师和班主任已绑定 班主任也可排课
            seltevio.Web.Selected(ddlClassroom, dt.Rows[0]["ClassroomID"]);

            // The progress bar gets the total lessons as its maximum and the lessons already
            // arranged as its minimum.
            Progress1.MaxNum = Convert.ToDecimal(dt.Rows[0]["Lessons"]);
            Progress1.MinNum = Convert.ToDecimal(dt.Rows[0]["ArrangeLessons"]);
            Progress1.DataBind();

            // Kept in ViewState because btnAddTime_Click needs LessonMinute on later postbacks
            // without querying again.
            ViewState["ClassInfo"] = dt;

            // These direct casts require the columns to be decimal; the Convert calls above accept
            // other numeric types.
            decimal lessons = (decimal)dt.Rows[0]["Lessons"];
            decimal arrangeLessons = (decimal)dt.Rows[0]["ArrangeLessons"];

            ddlLessons.Items.Clear();
            // The cast truncates the remainder: 20 total minus 12.5 arranged gives 7.5, which
            // lists 7 down to 1. A remainder under 1 leaves the list empty.
            int max = (int)(lessons - arrangeLessons);
            for (int i = max; i >= 1; i--)
            {
                ddlLessons.Items.Add(i.ToString());
            }

            // With nothing arranged yet, scheduling starts at the class StartDate; otherwise it
            // starts at LastArrangeDate, or falls back to StartDate when that column is not a
            // DateTime (for example DBNull).
            if (arrangeLessons == 0)
            {
                tbxStartDate.Text = dt.Rows[0]["StartDate"].ToString();
            }
            else
            {
                tbxStartDate.Text = dt.Rows[0]["LastArrangeDate"] is DateTime ? dt.Rows[0]["LastArrangeDate"].ToString() : dt.Rows[0]["StartDate"].ToString();
            }


        }

        /// <summary>
        /// 绑定授课记录
        /// </summary>
        /// <param name="record"></param>
        /// <param name="ClassID"></param>
        /// <returns></returns>
        private DataTable bind(VirtualRecord record, int ClassID)
        {

            // The using block closes the connection after Pager.accRecord returns the rows for the
            // current page.
            using (OleDbConnection conn = new OleDbConnection(db.ConnectionString))
            {
                conn.Open();
                OleDbCommand Cmd = new OleDbCommand();
                Cmd.Connection = conn;

                // The join in the WHERE clause drops lessons whose ClassroomID has no matching
                // Classroom row; results are in ascending StartDate order.
                string str = @"Select LessonTime.*,Classroom.ClassroomName 
                                from LessonTime,Classroom
                                where LessonTime.ClassroomID = Classroom.ClassroomID and ClassID=" + ClassID + " order by LessonTime.StartDate asc";



                Cmd.CommandText = str;

                DataTable dt = VELLEREN.Pager.accRecord(Cmd, record);

                return dt;
            }
        }

        /// <summary>
        /// 辅助函数：绑定到gridview，结束时间精确到分。
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public string EndDate(object d)
        {
            // A null end time shows as "..."; otherwise only the 24-hour hour and minute are
            // shown.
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
        /// 自动排课
        /// </summary>
        protected void btnAutoAddLessonTime_Click(object sender, EventArgs e)
        {
            if (ddlLessons.SelectedItem == null)
            {
                Message.Show("无可排课时。", Msg.InformationClose);
                return;
            }
            // The start date is required, but the end date may be blank; a blank end date skips
            // the order check and is passed on as empty text.
            if (tbxStartDate.Text.Trim() == "")
            {
                Message.Show("请设置排课起始日。", Msg.InformationClose);
                return;
            }
            if (!(gvCycPeriodTime.Rows.Count > 0))
            {
                Message.Show("请设置排课参数。", Msg.InformationClose);
                return;
            }
            if (tbxEndDate.Text.Trim().Length > 0)
            {
                // Equal dates are also rejected, so the end date must be strictly later than the
                // start date.
                if (seltevio.Tools.GetDateTime(tbxStartDate.Text) >= seltevio.Tools.GetDateTime(tbxEndDate.Text))
                {
                    Message.Show("排课截止日期不能小于等于起始日期。", Msg.InformationClose);
                    return;
                }
            }

            VerifyPost();

            // The scheduling permission is checked only after all input checks pass.
            CallPurview(0, 0, null, Purviews.教务_排课专员_录入排课);

            DataTable ClassInfo = (DataTable)ViewState["ClassInfo"];
            // AutoCourse receives the parameter table together with the date range, the chosen
            // lesson count, the current user and the class.
            Kernel.AutoCourseClass.AutoCourse(((DataSet)ViewState["ds"]).Tables[0], tbxStartDate.Text, tbxEndDate.Text, int.Parse(ddlLessons.SelectedValue), UserInfo.UserID, int.Parse(Request.QueryString["ClassID"]));
            // Redirecting makes a fresh non-postback request, so Bind recalculates the remaining
            // lessons and ViewState["ds"] is replaced with a new, empty framework.
            Response.Redirect(Request.Url.PathAndQuery);
        }
        /// <summary>
        /// 删除排课
        /// </summary>
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The grid's DataKeys hold LessonTimeID, so the row index maps to the stored lesson
            // key.
            int LessonTimeID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);

            int leStateID = Convert.ToInt32(db.GetValue("LessonTime", "LeStateID", "LessonTimeID", LessonTimeID));
            // A LeStateID of 0 requires the delete permission for lessons not yet held; any other
            // state requires the permission for held lessons.
            CallPurview(0, 0, null, leStateID == 0 ? Purviews.教务_排课专员_删除未上课排课 : Purviews.教务_排课专员_删除已上课排课);

            Kernel.LesssonTimeManager.DeleteLessonTimeTran(int.Parse(Request.QueryString["ClassID"]), LessonTimeID);

            // Rebinding after the delete updates the lesson list, the progress bar and the
            // remaining-lessons choices.
            Bind();

            //记录操作日志事务化
            string classname = db.GetValue("Class", "ClassName", "ClassID", int.Parse(Request.QueryString["ClassID"])).ToString();
            // The log entry is written only after the deletion and rebind; it records the class
            // name, the ClassID and the deleted LessonTimeID.
            seltevio.Web.InsertSysLog(string.Format("{0}老师删除了一节课。班级：{1}({2})，排课号：{3}。", UserInfo.TrueName, classname, Request.QueryString["ClassID"], LessonTimeID), false, UserEvent.Delete);

        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                // The cast requires LeStateID to be an int column; state 0 selects the permissions
                // for lessons not yet held.
                int leStateID = (int)drv["LeStateID"];
                if (leStateID == 0)
                {
                    //未上课权限
                    bool edit = IsPurview(0, 0, null, Purviews.教务_排课专员_编辑未上课排课);
                    bool del = IsPurview(0, 0, null, Purviews.教务_排课专员_删除未上课排课);
                    if (!edit)
                    {
                        // Edit and delete buttons are hidden separately, so a user may keep one
                        // button without the other.
                        seltevio.Web.VisualEditButtons(e.Row);
                    }
                    if (!del)
                    {
                        seltevio.Web.VisualDelButtons(e.Row);
                    }
                }
                else
                {
                    //已上课权限
                    bool edit = IsPurview(0, 0, null, Purviews.教务_排课专员_编辑已上课排课);
                    bool del = IsPurview(0, 0, null, Purviews.教务_排课专员_删除已上课排课);
                    if (!edit)
                    {
                        seltevio.Web.VisualEditButtons(e.Row);
                    }
                    if (!del)
                    {
                        seltevio.Web.VisualDelButtons(e.Row);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// 补充排课
        /// </summary>
        protected void btnAddOneLessonTime_Click(object sender, EventArgs e)
        {
            // Reparsing ClassID as an int puts only a number into the URL; GetUrl carries the
            // encoded current path and query for returning.
            Response.Redirect("PostLessonTime.aspx?ClassID=" + int.Parse(Request.QueryString["ClassID"]) + "&GetUrl=" + Server.UrlEncode(Request.Url.PathAndQuery));
        }
        /// <summary>
        /// 清除过期未上课
        /// </summary>
        protected void btnClearLessonTime_Click(object sender, EventArgs e)
        {
            // CallPurview for the same permission is called only when IsPurview reports it
            // missing.
            bool edit = IsPurview(Purviews.教务_排课专员_删除未上课排课);
            if (!edit)
            {
                CallPurview(Purviews.教务_排课专员_删除未上课排课);
            }
            // Passing true limits clearing to expired lessons not yet held, as the button tooltip
            // states; passing false below clears every lesson not yet held.
            Kernel.LesssonTimeManager.DeleteLessonTimesTran(int.Parse(Request.QueryString["ClassID"]), true);
            Bind();

            //记录操作日志事务化
            seltevio.Web.InsertSysLog(string.Format("{0}老师清除了过期且未上课的排课信息。班号：{1}。", UserInfo.TrueName, Request.QueryString["ClassID"]), false, UserEvent.Delete);
        }
        /// <summary>
        /// 清除所有未上课
        /// </summary>
        protected void btnClearAllLessonTime_Click(object sender, EventArgs e)
        {
            bool edit = IsPurview(Purviews.教务_排课专员_删除未上课排课);
            if (!edit)
            {
                CallPurview(Purviews.教务_排课专员_删除未上课排课);
            }
            Kernel.LesssonTimeManager.DeleteLessonTimesTran(int.Parse(Request.QueryString["ClassID"]), false);
            Bind();

            //记录操作日志事务化
            seltevio.Web.InsertSysLog(string.Format("{0}老师清除了未上课的排课信息。班号：{1}。", UserInfo.TrueName, Request.QueryString["ClassID"]), false, UserEvent.Delete);
        }
    }
}
