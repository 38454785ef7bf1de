/*
 * Manages the sessions of the class in the ClassID query string. It shows a list paged five at a
 * time with next and previous buttons, opening on today's page. It also shows a class summary: a
 * progress bar, the remaining lesson count and the date scheduling continues from. Sessions can be
 * deleted one at a time or in bulk. Bind rebuilds the list and summary, and runs on the first load
 * and after every delete. ItemDataBound hides each row's buttons according to the purviews
 * matching that session's LeStateID, and the same split picks the purview a delete requires.
 * GetLessonDates turns a weekly pattern shaped like GetDataSet's table into dated sessions,
 * skipping holidays.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

namespace VELLEREN.Mobile.Teacher
{
    public partial class LessonTime : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_查看我的班级);
            col_Header1.SelectedModule = Mobile.User_Col.Module.laoshi;
            col_ClassControlPanel1.SelectedButton = Mobile.User_Col.ClassControlPanelButtons.kaoqin;
            if (!IsPostBack)
            {
                // The add link passes the class and the current path and query, as geturl, to
                // PostLessonTime.aspx.
                hlkAdd.NavigateUrl = "PostLessonTime.aspx?classid=" + Request.QueryString["ClassID"] + "&geturl=" + swq.Web.PathAndQuery();
                // An empty pattern table with GetDataSet's columns is stored in view state only on
                // the first load; postbacks keep it.
                this.ViewState["ds"] = GetDataSet();
                Bind();
            }
        }
        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 5;
            record.AllShow = false;
            record.Mobile = true;
            record.PagerMode = PagerMode.NextPrev;
            // The record starts on the page that holds today's sessions, with TodayTopCount set
            // for the class.
            record.CurrentPageDefalut = CurrentPageDefalut.Today;

            record.TodayTopCount = db.LessonTime.GetTodayLDTopCount(int.Parse(Request.QueryString["ClassID"]));
            repBlock.DataSource = bind(record, int.Parse(Request.QueryString["ClassID"]));
            repBlock.DataBind();

            litPagerButton.Text = Pager.PagerButton(record);

            DataTable dt = db.Class.GetClass(int.Parse(Request.QueryString["ClassID"]));
            fvClass.DataSource = dt;
            fvClass.DataBind();
            // MaxNum is the class total and MinNum the lessons already arranged. Convert accepts
            // any numeric column type here, while the casts below need both columns to hold
            // decimals, not DBNull.
            this.Progress1.MaxNum = Convert.ToDecimal(dt.Rows[0]["Lessons"]);
            this.Progress1.MinNum = Convert.ToDecimal(dt.Rows[0]["ArrangeLessons"]);
            this.Progress1.DataBind();

            this.ViewState["ClassInfo"] = dt;
            decimal all = (decimal)dt.Rows[0]["Lessons"];
            decimal arrange = (decimal)dt.Rows[0]["ArrangeLessons"];
            // For example, 40 lessons with 12.5 arranged shows 27.5, and 30 of 30 shows 0, because
            // 0.## drops trailing zeros.
            decimal unarr = all - arrange;
            labLessons.Text = unarr.ToString("0.##");
            // With nothing arranged, the start date shown is the class StartDate. Otherwise
            // LastArrangeDate is used when it holds a date, and StartDate when it does not.
            if (arrange == 0)
            {
                labStartDate.Text = dt.Rows[0]["StartDate"].ToString();
            }
            else
            {
                labStartDate.Text = (dt.Rows[0]["LastArrangeDate"] is System.DateTime) ? dt.Rows[0]["LastArrangeDate"].ToString() : dt.Rows[0]["StartDate"].ToString();
            }
        }
        /// <summary>
        /// ClassID is an int and is written into the text directly. The where join leaves out
        /// sessions whose ClassroomID has no Classroom row, and ascending StartDate keeps the pages
        /// in time order.
        /// </summary>
        private DataTable bind(VirtualRecord record, int ClassID)
        {
            using (OleDbConnection objConn = new OleDbConnection(db.ConnectionString))
            {
                objConn.Open();
                OleDbCommand aCommand = new OleDbCommand();
                aCommand.Connection = objConn;
                string condition = @"Select LessonTime.*,Classroom.ClassroomName 
                                from LessonTime,Classroom 
                                where LessonTime.ClassroomID = Classroom.ClassroomID and ClassID="+ClassID
                                + " order by LessonTime.StartDate asc" ;
                aCommand.CommandText = condition;

                DataTable tb = Pager.accRecord(aCommand, record);
                return tb;
            }
        }
       
        /// <summary>
        /// Builds one table for a weekly pattern. Its Week column is compared with DayOfWeek
        /// numbers in GetLessonDates, and Lessons holds a decimal per session.
        /// </summary>
        private DataSet GetDataSet()
        {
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
        /// <summary>
        /// Starting at startDate, walks forward one day at a time and skips any date returned by
        /// swq.Cache.GetHoliday. For each pattern row whose Week matches the weekday, it builds a
        /// session from the two times SplitTime returns for PeriodTimeName. Sessions are added
        /// until their Lessons sum reaches the target; a target of zero or less returns an empty
        /// table.
        /// </summary>
        private DataTable GetLessonDates(DataTable dataSource, string startDate, decimal Lessons)
        {
            List<DateTime> dates = swq.Cache.GetHoliday();
            DateTime mydate = Convert.ToDateTime(startDate);
            decimal _TotalLessons = 0;
            DataTable dt = new DataTable();
            dt.Columns.Add("StartDate", Type.GetType("System.DateTime"));
            dt.Columns.Add("EndDate", Type.GetType("System.DateTime"));
            dt.Columns.Add("Lessons", Type.GetType("System.Decimal"));
            dt.Columns.Add("TeacherID", Type.GetType("System.Int32"));
            dt.Columns.Add("AssistantID", Type.GetType("System.Int32"));
            dt.Columns.Add("AssistantName", Type.GetType("System.String"));
            dt.Columns.Add("ClassroomID", Type.GetType("System.Int32"));
            dt.Columns.Add("Subject", Type.GetType("System.String"));
            while (_TotalLessons < Lessons)
            {
                if (!dates.Contains(mydate.Date))
                {
                    // Formatting DayOfWeek with d gives its number, from Sunday 0 through Saturday
                    // 6.
                    short week = short.Parse(mydate.DayOfWeek.ToString("d"));
                    DataRow[] drs = dataSource.Select("Week=" + week);
                    for (int i = 0; i < drs.Length; i++)
                    {
                        DataRow row = drs[i];
                        string tempStartDate = mydate.ToShortDateString() + " " + swq.Tools.SplitTime(row["PeriodTimeName"].ToString())[0];
                        string tempEndDate = mydate.ToShortDateString() + " " + swq.Tools.SplitTime(row["PeriodTimeName"].ToString())[1];
                        // Only sessions starting strictly after startDate count, so a slot at that
                        // exact time on the first day is skipped.
                        if (DateTime.Parse(startDate) < DateTime.Parse(tempStartDate))//大于所选日期
                        {
                            DataRow newrow = dt.NewRow();
                            newrow["StartDate"] = tempStartDate;
                            newrow["EndDate"] = tempEndDate;
                            newrow["Lessons"] = (decimal)drs[i]["Lessons"];
                            newrow["TeacherID"] = drs[i]["TeacherID"];
                            newrow["AssistantID"] = drs[i]["AssistantID"];
                            newrow["AssistantName"] = drs[i]["AssistantName"];
                            newrow["ClassroomID"] = drs[i]["ClassroomID"];
                            newrow["Subject"] = drs[i]["Subject"];
                            dt.Rows.Add(newrow);
                            _TotalLessons = _TotalLessons + (decimal)newrow["Lessons"];
                            // The last session can overshoot: a target of 4 with 1.5-lesson slots
                            // stops after 1.5, 3 and 4.5. The break leaves only the row loop; the
                            // while check then ends the walk.
                            if (_TotalLessons >= Lessons) break;
                        }
                    }
                }
                mydate = mydate.AddDays(1);
            }
            return dt;
        }
        public string EndDate(object d)
        {
            // A null end time shows as an ellipsis, otherwise as HH:mm.
            if (Convert.IsDBNull(d))
            {
                return "...";
            }
            return Convert.ToDateTime(d).ToString("HH:mm");
        }
        public string GetWeek(object d)
        {
            // Returns the 周 label for the weekday, or an empty string for anything that is not a
            // DateTime.
            if (d is System.DateTime)
            {
                switch (((DateTime)d).DayOfWeek)
                {
                    case System.DayOfWeek.Sunday:
                        return "周日";
                    case System.DayOfWeek.Monday:
                        return "周一";
                    case System.DayOfWeek.Tuesday:
                        return "周二";
                    case System.DayOfWeek.Wednesday:
                        return "周三";
                    case System.DayOfWeek.Thursday:
                        return "周四";
                    case System.DayOfWeek.Friday:
                        return "周五";
                    case System.DayOfWeek.Saturday:
                        return "周六";
                    default:
                        return "";
                }
            }
            return "";
        }
        private void BindConflict()
        {
        }
        /// <summary>
        /// Defaults to -1 when view state holds no id. Edit stores the row's argument here and
        /// Cancel resets it.
        /// </summary>
        public int id
        {
            get { return Convert.ToInt32(this.ViewState["id"] ?? "-1"); }
            set { this.ViewState["id"] = value; }
        }

        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Edit")
            {
                id = int.Parse(e.CommandArgument.ToString());
            }
            else if (e.CommandName == "Cancel")
            {
                id = -1;
            }
            else if (e.CommandName == "Update")
            {
            }
            else if (e.CommandName == "Delete")
            {
                // This local id shadows the property, so a delete never changes the stored id.
                int id = Convert.ToInt32(e.CommandArgument);
                // LeStateID 0 requires the 删除未上课排课 purview and any other state requires 删除已上课排课;
                // the check runs before anything is deleted.
                int leStateID = Convert.ToInt32(db.GetValue("LessonTime", "LeStateID", "LessonTimeID", id));
                CallPurview(leStateID == 0 ? Purviews.教师_教师_删除未上课排课 : Purviews.教师_教师_删除已上课排课);
                VELLEREN.Kernel.LesssonTimeManager.DeleteLessonTimeTran(int.Parse(Request.QueryString["ClassID"]), id);
                // The list and summary are rebound before the class name is read for the system
                // log entry.
                Bind();
                string className = db.GetValue("Class", "ClassName", "ClassID", int.Parse(Request.QueryString["ClassID"])).ToString();
                swq.Web.InsertSysLog(string.Format("{0}老师删除了一节课。班级：{1}({2})，排课号：{3}。", UserInfo.TrueName, className, Request.QueryString["ClassID"], id), false, UserEvent.Delete);
            }
        }

        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator items carry no DataItem, so only data rows are checked.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView drv = (DataRowView)e.Item.DataItem;
                int state = (int)drv["LeStateID"];
                // State 0 checks the 未上课 edit and delete purviews, and any other state the 已上课
                // ones. Each missing purview hides its buttons on that row.
                if (state == 0)
                {
                    bool isEdit = IsPurview(0, 0, null, Purviews.教师_教师_编辑未上课排课);
                    bool isDel = IsPurview(0, 0, null, Purviews.教师_教师_删除未上课排课);
                    if (!isEdit) swq.Web.VisualEditButtons(e.Item);
                    if (!isDel) swq.Web.VisualDelButtons(e.Item);
                }
                else
                {
                    bool isEdit = IsPurview(0, 0, null, Purviews.教师_教师_编辑已上课排课);
                    bool isDel = IsPurview(0, 0, null, Purviews.教师_教师_删除已上课排课);
                    if (!isEdit) swq.Web.VisualEditButtons(e.Item);
                    if (!isDel) swq.Web.VisualDelButtons(e.Item);
                }
            }
        }

        protected void lbnClear_Click(object sender, EventArgs e)
        {
            // The bulk clear requires the 删除未上课排课 purview. It then calls DeleteLessonTimesTran
            // with true, rebinds, and logs the class number.
            CallPurview(Purviews.教师_教师_删除未上课排课);
            VELLEREN.Kernel.LesssonTimeManager.DeleteLessonTimesTran(int.Parse(Request.QueryString["ClassID"]), true);
            Bind();
            swq.Web.InsertSysLog(string.Format("{0}老师清除了未上课的排课信息。班号：{1}。", UserInfo.TrueName, Request.QueryString["ClassID"]), false, UserEvent.Delete);
        }
    }
}
