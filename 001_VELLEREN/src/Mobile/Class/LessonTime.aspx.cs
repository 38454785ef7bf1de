/*
 * Schedules lessons for one class on the mobile site. On the first load Page_Load checks
 * permissions, fills the period, classroom, teacher and assistant dropdowns, stores an empty
 * pattern DataSet in ViewState["ds"] and calls Bind. Bind lists the existing LessonTime rows,
 * shows the class details and progress, and stores the class row in ViewState["ClassInfo"]. The
 * user builds weekly pattern rows with btnAddTime_Click and edits or removes them in
 * repSmallBlock. btnAutoAddLessonTime_Click then expands the pattern into dated lessons with
 * GetLessonDates and inserts them. Handlers read both ViewState entries, so they rely on the first
 * load having run GetDataSet and Bind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Mobile.Class
{
    public partial class LessonTime : autoUserInfo
    {
        /// <summary>
        /// 在本页面也可能获取不同班级
        /// </summary>
        public Int32 indexid { get { return Convert.ToInt32(ViewState["indexid"] ?? "-1"); } set { ViewState["indexid"] = value; } }
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_班级浏览); 
            col_Header1.SelectedModule = Mobile.User_Col.Module.jiaowu;
            col_ClassControlPanel1.SelectedButton = Mobile.User_Col.ClassControlPanelButtons.kaoqin;
            swq.JScript.wpCalendar();
            // wpCalendar is registered on every request, postbacks included, so the end-date box
            // can call showCalendar on focus.
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");


            if (!IsPostBack)
            {
                //排课时指定返回路径，当返回时转到指定的位置
                hlkAdd.NavigateUrl = "PostLessonTime.aspx?classid="+Request.QueryString["ClassID"]+"&geturl=" + swq.Web.PathAndQuery();
                //检查时间段是否设置（时间段在考勤中是一个重要参数）
                StringBuilder sb = new StringBuilder();
                // When no period times exist, Ann1 shows a link to set them up; otherwise it is
                // set to an empty string.
                if (swq.Cache.GetPeriodTime().Rows.Count == 0)
                {
                    sb.AppendFormat("<a href='{0}'>排课前请先设置上课“时间段”</a>。", "../../Class/PeriodTime.aspx");
                }
                this.Ann1.Text = sb.ToString();

                #region 取得界面更新所需的最新数据
                // The empty pattern table is created only once. Rows added on later postbacks
                // build up in the same ViewState object.
                this.ViewState["ds"] = this.GetDataSet();
                ddlGroupType.DataSource = swq.Cache.Fill(swq.Cache.GetPeriodTimeGroup(), "--▽--");
                // When the user's SchoolID is 0 no classroom filter is passed; otherwise
                // classrooms are limited to the SchoolID stored on this class's Class row.
                ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), this.UserInfo.SchoolID == 0 ? "" : "SchoolID=" + db.GetValue("Class", "SchoolID", "ClassID", Int32.Parse(Request.QueryString["ClassID"])), Rs.Strings.请选择);
                // Teacher and assistant lists filter on IsTeacher=1 only when swq.FilterUsers is
                // set. The assistant list starts with a blank entry instead of 请选择.
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(this.UserInfo, swq.FilterUsers ? "IsTeacher=1" : "", Rs.Strings.请选择);
                ddlAssistant.DataSource = swq.Cache.FillSchoolUsers(this.UserInfo, swq.FilterUsers ? "IsTeacher=1" : "", " ");

                ddlGroupType.DataBind();
                ddlClassroom.DataBind();
                ddlTeacher.DataBind();
                ddlAssistant.DataBind();
                #endregion

                this.Bind();
            }
        }

        /// <summary>
        /// 手工添加一条排课记录
        /// </summary>
        protected void btnAddTime_Click(object sender, EventArgs e)
        {
            Message msg = new Message(true);
            if (ddlLessons.SelectedItem == null)
            {
                msg.Add("无可排课时。");
            }
            // The pattern changes only when CallValidate returns true after the check above.
            // Without a period, classroom and teacher chosen, nothing is added and no message is
            // shown.
            if (msg.CallValidate())
            {
                //绑定到这个DataSet
                DataSet ds = (DataSet)ViewState["ds"];
                //--其中一个表
                DataTable dt = ds.Tables[0];
                //判断课次
                if (ddlTimes.SelectedItem != null && ddlTimes.SelectedValue != "0" && ddlClassroom.SelectedValue != "0" && ddlTeacher.SelectedValue != "0")
                {
                    // Minutes come from the period's text and are divided by the class's
                    // LessonMinute using integer division. For example, a 90-minute period with
                    // 40-minute lessons gives 2 and drops 10 minutes. A 30-minute period gives 0
                    // and throws below, and a LessonMinute of 0 throws DivideByZeroException.
                    Int32 minute = swq.Tools.GetMinute(ddlTimes.SelectedItem.Text);
                    Int16 minutePerLesson = Convert.ToInt16(((DataTable)ViewState["ClassInfo"]).Rows[0]["LessonMinute"]);
                    Int32 lessons = minute / minutePerLesson;

                    if (lessons <= 0) { throw new Exception("时间段选择错误，时间间隔应大于等于一课时！"); }

                    // A chosen weekday adds one row for that day. The value -1 adds the period to
                    // all seven days.
                    if (Int32.Parse(ddlWeek.SelectedValue) > -1)
                    {
                        //只需要判断是否重课，班级默认有了一个班班平的默认顺序号，可以不用验证
                        if (dt.Select(string.Format("Week={0} and PeriodTimeID={1} and PeriodTimeName='{2}'", ddlWeek.SelectedValue, ddlTimes.SelectedValue, ddlTimes.SelectedItem.Text)).Length == 0)
                        {
                            // An exact repeat of weekday, period ID and period name is ignored
                            // without a message. Pattern rows always carry ClassID 0.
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
                            // The repeater is rebound from the ViewState DataSet so the new row
                            // shows in the same response.
                            this.repSmallBlock.DataSource = ds;
                            this.repSmallBlock.DataBind();
                        }
                    }
                    else
                    {
                        //没有选择星期，就使用选中的循环时间段
                        //只需要判断是否重课，班级默认有了一个班班平的默认顺序号，可以不用验证
                        if (dt.Select(string.Format("PeriodTimeID={0} and PeriodTimeName='{1}'", ddlTimes.SelectedValue, ddlTimes.SelectedItem.Text)).Length == 0)
                        {
                            // This duplicate test ignores the weekday, so if the period is already
                            // used on any day nothing is added. Otherwise weekdays 0 (Sunday) to 6
                            // get a row each, matching the DayOfWeek numbers GetLessonDates
                            // selects by.
                            for (int i = 0; i < 7; i++)
                            {
                                DataRow dr = dt.NewRow();
                                dr["ClassID"] = 0;
                                dr["Week"] = i;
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
                            this.repSmallBlock.DataSource = ds;
                            this.repSmallBlock.DataBind();
                        }
                    }
                }
            }
        }

        protected void ddlGroupType_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddl = (DropDownList)sender;
            // The value '0' lists all period times without a filter. Any other value filters by
            // GroupType and sorts by start and then end time.
            if (ddl.SelectedValue == "0")
            {
                ddlTimes.DataSource = swq.Cache.Fill(swq.Cache.GetPeriodTime(), "----▽----");
            }
            else
            {
                ddlTimes.DataSource = swq.Cache.Fill(swq.Cache.GetPeriodTime(), "GroupType =" + ddl.SelectedValue, "StartTime ASC,EndTime ASC", "----▽----");
            }
            ddlTimes.DataTextField = "PeriodTimeName";
            ddlTimes.DataValueField = "PeriodTimeID";
            ddlTimes.DataBind();
        }
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 15;
            record.AllShow = false;
            record.Mobile = true;//设置为手机版
            record.PagerMode = PagerMode.NextPrev;
            record.CurrentPageDefalut = CurrentPageDefalut.Today;
            // Pages run 15 rows at a time with next/previous buttons. The page chosen by default
            // is set to CurrentPageDefalut.Today, with TodayTopCount from GetTodayLDTopCount for
            // this class.
            record.TodayTopCount = db.LessonTime.GetTodayLDTopCount(Int32.Parse(Request.QueryString["ClassID"]));
            repBlock.DataSource = this.bind(record, Int32.Parse(Request.QueryString["ClassID"]));
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);

            DataTable dtClass = db.Class.GetClass(Int32.Parse(Request.QueryString["ClassID"]));
            this.fvClass.DataSource = dtClass;
            fvClass.DataBind();
            // The weekday dropdown defaults to the start date's weekday as a number; for example,
            // a Wednesday start selects '3'. The cast needs StartDate to hold a date.
            ddlWeek.SelectedValue = ((DateTime?)dtClass.Rows[0]["StartDate"]).Value.DayOfWeek.ToString("d");//默认排课日为开课日
            swq.Web.Selected(ddlTeacher, dtClass.Rows[0]["TeacherID"]);
            swq.Web.Selected(ddlClassroom, dtClass.Rows[0]["ClassroomID"]);

            // The progress bar runs from the lessons already arranged up to the class total.
            Progress1.MaxNum = Convert.ToDecimal(dtClass.Rows[0]["Lessons"]);
            Progress1.MinNum = Convert.ToDecimal(dtClass.Rows[0]["ArrangeLessons"]);
            Progress1.DataBind();
            // btnAddTime_Click reads LessonMinute from this stored row on later postbacks.
            this.ViewState["ClassInfo"] = dtClass;

            // These direct casts require both columns to come back as decimal.
            decimal lessons = (decimal)dtClass.Rows[0]["Lessons"];
            decimal ArrangeLessons = (decimal)dtClass.Rows[0]["ArrangeLessons"];
            //绑定可排课时Combox
            this.ddlLessons.Items.Clear();
            // The remaining lessons are cut to a whole number and listed in descending order. For
            // example, 30 total with 27.5 arranged gives 2, listed as 2 and then 1. With nothing
            // left the list is empty, which both add handlers report as 无可排课时.
            Int32 needLessons = (int)(lessons - ArrangeLessons);
            for (int i = needLessons; i >= 1; i--)
            {
                ddlLessons.Items.Add(i.ToString());
            }
            // With nothing arranged yet, scheduling starts from StartDate. Otherwise it starts
            // from LastArrangeDate when that holds a date, and falls back to StartDate when it
            // does not.
            if (ArrangeLessons == 0)//未排课
            {
                tbxStartDate.Text = dtClass.Rows[0]["StartDate"].ToString();
            }
            else
            {
                //最后安排日期
                tbxStartDate.Text = dtClass.Rows[0]["LastArrangeDate"] is DateTime ? dtClass.Rows[0]["LastArrangeDate"].ToString() : dtClass.Rows[0]["StartDate"].ToString();
            }
        }
        private DataTable bind(VirtualRecord record, Int32 ClassID)
        {
            using (System.Data.OleDb.OleDbConnection cn = new System.Data.OleDb.OleDbConnection(db.ConnectionString))
            {
                cn.Open();
                System.Data.OleDb.OleDbCommand cm = new System.Data.OleDb.OleDbCommand();
                cm.Connection = cn;

                // ClassID is an Int32, so it is written into the text as a plain number. Lessons
                // whose ClassroomID has no Classroom row are left out by the join.
                string strwhere = @"Select LessonTime.*,Classroom.ClassroomName 
                                from LessonTime,Classroom 
                                where LessonTime.ClassroomID = Classroom.ClassroomID and ClassID=" + ClassID + " order by LessonTime.StartDate asc";

                cm.CommandText = strwhere;
                DataTable dt = Pager.accRecord(cm, record);
                return dt;
            }
        }
        private DataSet GetDataSet()
        {
            // This table holds the weekly pattern. btnAddTime_Click, repSmallBlock_ItemCommand and
            // GetLessonDates all use these column names. Lessons is decimal, so GetLessonDates can
            // cast it directly, and the int count from btnAddTime_Click is converted when stored.
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            dt.Columns.Add("ClassID", Type.GetType("System.Int32"));
            dt.Columns.Add("PeriodTimeID", Type.GetType("System.Int32"));
            dt.Columns.Add("PeriodTimeName", Type.GetType("System.String"));
            dt.Columns.Add("Minute", Type.GetType("System.Int32"));
            dt.Columns.Add("Lessons", Type.GetType("System.Decimal"));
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
        private DataTable GetLessonDates(DataTable dataSource, string startDate, string endDate, decimal Lessons)
        {
            //获取缓存中的关课时间
            List<DateTime> holiDataSource = swq.Cache.GetHoliday();

            // curend starts at DateTime.MaxValue, so a blank end date leaves only the lesson total
            // to stop the loop.
            DateTime curstart = Convert.ToDateTime(startDate);
            DateTime curend = DateTime.MaxValue;
            endDate = swq.Tools.GetDayMaxTime(endDate);
            // The end date passes through GetDayMaxTime before the blank check, and its result is
            // parsed as the cut-off.
            if (!string.IsNullOrEmpty(endDate.Trim())) curend = DateTime.Parse(endDate);
            decimal needLessons = 0;//需要排的课时数
            DataTable dt = new DataTable();
            dt.Columns.Add("StartDate", Type.GetType("System.DateTime"));
            dt.Columns.Add("EndDate", Type.GetType("System.DateTime"));
            dt.Columns.Add("Lessons", Type.GetType("System.Decimal"));
            dt.Columns.Add("TeacherID", Type.GetType("System.Int32"));
            dt.Columns.Add("TeacherName", Type.GetType("System.String"));
            dt.Columns.Add("AssistantID", Type.GetType("System.Int32"));
            dt.Columns.Add("AssistantName", Type.GetType("System.String"));
            dt.Columns.Add("ClassroomID", Type.GetType("System.Int32"));
            dt.Columns.Add("Subject", Type.GetType("System.String"));
            // The loop walks forward one day at a time from the start date, skipping dates in the
            // holiday list. For each pattern row on that weekday it adds a dated row, until the
            // summed Lessons reach the requested total or the end date is reached. For example,
            // asking for 4 with one Monday row of 2 lessons yields the first two Mondays after the
            // start. A requested total of 0 returns an empty table.
            while (needLessons < Lessons)
            {
                if (curstart >= curend) { break; }
                if (!(holiDataSource.Contains(curstart.Date)))
                {
                    // The weekday number 0–6 matches the Week values stored by btnAddTime_Click.
                    Int16 week = Int16.Parse(((int)curstart.DayOfWeek).ToString("d"));
                    DataRow[] drs = dataSource.Select("Week=" + week);
                    for (int i = 0; i < drs.Length; i++)
                    {
                        var dr = drs[i];
                        // SplitTime splits the period text into a start and an end time, and each
                        // is joined to the day's date as text.
                        string st = curstart.ToShortDateString() + " " + swq.Tools.SplitTime(dr["PeriodTimeName"].ToString())[0];
                        string et = curstart.ToShortDateString() + " " + swq.Tools.SplitTime(dr["PeriodTimeName"].ToString())[1];
                        // Only periods starting strictly after the given start are kept. On the
                        // first day, periods at or before the start time are skipped; on later
                        // days the test always holds.
                        if (DateTime.Parse(startDate) < DateTime.Parse(st))
                        {
                            DataRow dr2 = dt.NewRow();
                            dr2["StartDate"] = st;
                            dr2["EndDate"] = et;
                            dr2["Lessons"] = (decimal)drs[i]["Lessons"];
                            dr2["TeacherID"] = drs[i]["TeacherID"];
                            dr2["TeacherName"] = drs[i]["TeacherName"];
                            dr2["AssistantID"] = drs[i]["AssistantID"];
                            dr2["AssistantName"] = drs[i]["AssistantName"];
                            dr2["ClassroomID"] = drs[i]["ClassroomID"];
                            dr2["Subject"] = drs[i]["Subject"];
                            dt.Rows.Add(dr2);
                            // The last row can overshoot the total; for example, with 3 requested
                            // and 2-lesson rows, two rows give 4.
                            needLessons += (decimal)dr2["Lessons"];
                            //超过所需课时，则跳出
                            if (needLessons >= Lessons) break; 
                        }
                    }
                }
                curstart = curstart.AddDays(1);
            }
            return dt;
        }

        public string EndDate(object d)
        {
            // DBNull shows as '...'; any other value shows as HH:mm.
            if (Convert.IsDBNull(d)) { return "..."; } else { return Convert.ToDateTime(d).ToString("HH:mm"); }
        }
        public string GetWeek(object d)
        {
            if (d is DateTime)
            {
                // Any value that is not a DateTime returns an empty string.
                switch (((DateTime)d).DayOfWeek)
                {
                    case DayOfWeek.Sunday: return "周日";
                    case DayOfWeek.Monday: return "周一";
                    case DayOfWeek.Tuesday: return "周二";
                    case DayOfWeek.Wednesday: return "周三";
                    case DayOfWeek.Thursday: return "周四";
                    case DayOfWeek.Friday: return "周五";
                    case DayOfWeek.Saturday: return "周六";
                    default: return "";
                }
            }
            return "";
        }
        protected void btnAutoAddLessonTime_Click(object sender, EventArgs e)
        {
            Message msg = new Message(true);
            if (ddlLessons.SelectedItem == null)
            {
                msg.Add("无可排课时。");
            }
            if (tbxStartDate.Text.Trim() == "")
            {
                msg.Add("请设置排课起始日。");
            }
            // The item count is the number of pattern rows bound to repSmallBlock, so at least one
            // pattern row is required.
            if (this.repSmallBlock.Items.Count <= 0)
            {
                msg.Add("请添加排课参数，系统支持增加多个排课参数。");
            }

            if (msg.CallValidate())
            {
                // Post and permission checks run only after the input checks pass.
                this.VerifyPost();
                this.CallPurview(0, 0, null, Purviews.教务_排课专员_录入排课);
                DataTable dt = (DataTable)ViewState["ClassInfo"];
                // The count chosen in ddlLessons, which is never more than the remaining lessons,
                // caps how many lessons are generated from the ViewState pattern.
                DataTable ldt = this.GetLessonDates(((DataSet)ViewState["ds"]).Tables[0], tbxStartDate.Text, tbxEndDate.Text, Int32.Parse(ddlLessons.SelectedValue));
                db.LessonTime.InsertLessonTimeTran(Int32.Parse(Request.QueryString["ClassID"]), ldt, this.UserInfo.UserID);
                // Redirecting to the same URL reloads the page as a fresh GET. ViewState is
                // rebuilt, so the pattern is emptied and the list, progress and start date show
                // the new rows.
                Response.Redirect(Request.Url.PathAndQuery);
            }
        }

        /// <summary>
        /// 清除可以清除的排课记录
        /// </summary>
        protected void lbnClear_Click(object sender, EventArgs e)
        {
            this.CallPurview(Purviews.教务_排课专员_删除未上课排课);

            // Bind runs afterwards so the list, remaining-lesson choices and start date reflect
            // the deletion.
            LesssonTimeManager.DeleteLessonTimesTran(Int32.Parse(Request.QueryString["ClassID"]), false);
            this.Bind();
        }
        /// <summary>
        /// 手工单独添加排课
        /// </summary>
        protected void btnAddOneLessonTime_Click(object sender, EventArgs e)
        {
            // ClassID is parsed to an int before it goes into the URL, so a value that is not a
            // number throws here. The return path is URL-encoded.
            Response.Redirect("PostLessonTime.aspx?ClassID=" + Int32.Parse(Request.QueryString["ClassID"]) + "&GetUrl=" + Server.UrlEncode(Request.Url.PathAndQuery));
        }
        protected void btnClear_Click(object sender, EventArgs e)
        {
            //清除所有的排课内容
            DataSet ds = (DataSet)this.ViewState["ds"];
            DataTable dt = ds.Tables[0];
            // The rows are removed from the same table object held in ViewState["ds"], so the
            // empty pattern is kept for later postbacks.
            dt.Rows.Clear();
            this.repSmallBlock.DataSource = ds;
            this.repSmallBlock.DataBind();
        }
        private void BindConflict()
        {
        }
        /// <summary>
        /// 正在编辑的行索引
        /// </summary>
        public Int32 id { get { return Convert.ToInt32(ViewState["id"] ?? "-1"); } set { ViewState["id"] = value; } }
        #region 排课信息数据绑定
        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            // Edit and Cancel only set or reset the id property, and Update takes no action.
            switch (e.CommandName)
            {
                case "Edit":
                    id = Int32.Parse(e.CommandArgument.ToString());
                    break;
                case "Cancel":
                    id = -1;
                    break;
                case "Update":
                    break;
                case "Delete":
                    //第一步 数据删除（从表中）
                    int lessonTimeID = Convert.ToInt32(e.CommandArgument);
                    // The lesson's state selects the permission checked: LeStateID 0 needs
                    // 删除未上课排课, and any other state needs 删除已上课排课.
                    int leStateID = Convert.ToInt32(db.GetValue("LessonTime", "LeStateID", "LessonTimeID", lessonTimeID));
                    CallPurview(0, 0, null, leStateID == 0 ? Purviews.教务_排课专员_删除未上课排课 : Purviews.教务_排课专员_删除已上课排课);
                    LesssonTimeManager.DeleteLessonTimeTran(Int32.Parse(Request.QueryString["ClassID"]), lessonTimeID);
                    // The list is rebound before the log entry is written, so the log records the
                    // deletion after it has been carried out.
                    this.Bind();
                    swq.Web.InsertSysLog(string.Format("老师：{0}，删除了班级({1})排课信息。排课号：{2}。", this.UserInfo.TrueName, Request.QueryString["ClassID"], lessonTimeID), UserEvent.Delete);
                    //删除相关记录，状态在本页面不能控制
                    break;
            }
        }
        #endregion

        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            //下列代码用于控制列表删除按钮等上课之后不可点击
            DataRowView drv = (DataRowView)e.Item.DataItem;
            //0未上课，1正在上课 2已经上课
            int LeStateID = (int)drv["LeStateID"];
            // The same rule as delete applies to editing. State 0 checks the 未上课 permissions and
            // other states check the 已上课 ones. A missing permission passes the item to
            // VisualEditButtons or VisualDelButtons.
            if (LeStateID == 0)
            {
                bool ea = IsPurview(0, 0, null, Purviews.教务_排课专员_编辑未上课排课);
                bool ed = IsPurview(0, 0, null, Purviews.教务_排课专员_删除未上课排课);
                if (!ea) swq.Web.VisualEditButtons(e.Item);
                if (!ed) swq.Web.VisualDelButtons(e.Item);
            }
            else
            {
                bool ea = IsPurview(0, 0, null, Purviews.教务_排课专员_编辑已上课排课);
                bool ed = IsPurview(0, 0, null, Purviews.教务_排课专员_删除已上课排课);
                if (!ea) swq.Web.VisualEditButtons(e.Item);
                if (!ed) swq.Web.VisualDelButtons(e.Item);
            }
        }

        #region 以下为小编辑块处理
        protected void repSmallBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "Edit":
                    // The stored index is compared in repSmallBlock_ItemDataBound to show this
                    // row's edit panel when the repeater is bound at the end.
                    indexid = e.Item.ItemIndex;
                    break;
                case "Cancel":
                    indexid = -1;
                    break;
                case "Update":
                    RepeaterItem item = e.Item;
                    TextBox tbxLessons = (TextBox)item.FindControl("tbxLessons");
                    DropDownList ddlTeacher = (DropDownList)item.FindControl("ddlTeacher");
                    DropDownList ddlAssistant = (DropDownList)item.FindControl("ddlAssistant");
                    DropDownList ddlClassroom = (DropDownList)item.FindControl("ddlClassroom");
                    TextBox tbxSubject = (TextBox)item.FindControl("tbxSubject");
                    //绑定到这个DataSet
                    DataSet ds = (DataSet)ViewState["ds"];
                    //--其中一个表
                    DataTable dt = ds.Tables[0];
                    // A count of zero or less throws before any column is changed, so the row
                    // keeps its old values.
                    decimal lessons = swq.Tools.GetDecimal(tbxLessons.Text);
                    if (lessons <= 0) { throw new Exception(Rs.Messages.课时不允许小于等于零); }
                    // ItemIndex is used as the table row index, which relies on the repeater
                    // listing rows in table order.
                    dt.Rows[item.ItemIndex]["Lessons"] = lessons;
                    dt.Rows[item.ItemIndex]["TeacherID"] = ddlTeacher.SelectedValue;
                    dt.Rows[item.ItemIndex]["TeacherName"] = ddlTeacher.SelectedItem.Text;
                    dt.Rows[item.ItemIndex]["AssistantID"] = ddlAssistant.SelectedValue;
                    dt.Rows[item.ItemIndex]["AssistantName"] = ddlAssistant.SelectedItem.Text;
                    dt.Rows[item.ItemIndex]["ClassroomID"] = ddlClassroom.SelectedValue;
                    dt.Rows[item.ItemIndex]["ClassroomName"] = ddlClassroom.SelectedItem.Text;
                    dt.Rows[item.ItemIndex]["Subject"] = tbxSubject.Text.Trim();
                    indexid = -1;
                    break;
                case "Delete":
                    //绑定到这个DataSet
                    DataSet ds2 = (DataSet)ViewState["ds"];
                    //--其中一个表
                    DataTable dt2 = ds2.Tables[0];
                    // Removing a row moves later rows up one index, so indexid is reset to leave
                    // no edit panel on the wrong row.
                    dt2.Rows.RemoveAt(e.Item.ItemIndex);
                    indexid = -1;
                    break;
            }
            //更新数据+在内存中修改
            DataSet dsB = (DataSet)ViewState["ds"];
            // Every command ends by binding again from ViewState, so the panels follow the new
            // indexid.
            repSmallBlock.DataSource = dsB;
            repSmallBlock.DataBind();
            //完成
        }
        protected void repSmallBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header and footer items have no panels and are skipped.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                if (indexid != e.Item.ItemIndex)
                {
                    //不是编辑状态
                    ((Panel)e.Item.FindControl("plItem")).Visible = true;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = false;
                }
                else
                {
                    //编辑状态
                    ((Panel)e.Item.FindControl("plItem")).Visible = false;
                    ((Panel)e.Item.FindControl("plEdit")).Visible = true;
                }
            }
        }
        #endregion
    }
}
