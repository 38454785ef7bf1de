/*
 * Pages through lesson times, joined with their class and classroom, filtered by school, lesson
 * type, state, teacher, assistant and month, and lets a user edit two fee values per lesson.
 * Filter values go through the query string: btnSearch_Click writes them, and the first-load
 * branch of Page_Load selects them in the dropdowns before calling Bind. Bind sets the paging
 * options and passes the parsed dropdown values to bind, which joins the conditions into SQL. A
 * postback whose event argument is "sxbind" also forces a rebind, and the edit handlers switch
 * EditIndex and rebind.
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

namespace VELLEREN.Finance
{
    public class LessonTimeDetails : VELLEREN.autoUserInfo
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlYear;
        protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
        protected global::System.Web.UI.WebControls.DropDownList ddlLessonType;
        protected global::System.Web.UI.WebControls.DropDownList ddlLeState;
        protected global::System.Web.UI.WebControls.DropDownList ddlTeacher;
        protected global::VELLEREN.UserCol.SimpleCode SimpleCode1;
        protected global::System.Web.UI.WebControls.DropDownList ddlAssistant;
        protected global::VELLEREN.UserCol.SimpleCode SimpleCode2;
        protected global::System.Web.UI.WebControls.Button btnSearch;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        //教师工资花费
        protected void Page_Load(object sender, EventArgs e)
        {
            // The permission checks and the calendar script registration run on every request,
            // postbacks included.
            this.CallPurviewGroup(PurviewGroup.财务管理权限);
            this.CallPurview(Purviews.财务_财务_财务统计);
            swq.JScript.wpCalendar();
            if (!IsPostBack)
            {
                int CurrentYear = cDateTime.Now.Year;
                // The year list runs from ten years before the current year through nine after it,
                // 20 entries in all.
                for (int YearIndex = 0; YearIndex < 20; YearIndex++)
                {
                    ddlYear.Items.Add((CurrentYear - 10 + YearIndex).ToString());
                }

                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                // Teacher and assistant lists use the same source; the IsTeacher=1 filter is
                // applied only when swq.FilterUsers is set.
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, swq.FilterUsers ? "IsTeacher=1" : ""," ");
                ddlAssistant.DataSource = swq.Cache.FillSchoolUsers(UserInfo, swq.FilterUsers ? "IsTeacher=1" : ""," ");
                ddlSchool.DataBind();
                ddlTeacher.DataBind();
                ddlAssistant.DataBind();
                if (ddlSchool.Enabled)
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                // The current year and month are selected first, so Year and Month from the URL
                // override them when they are present.
                swq.Web.Selected(ddlYear, CurrentYear);
                swq.Web.Selected(ddlMonth, cDateTime.Now.Month);
                swq.Web.Selected(ddlYear, Request.QueryString["Year"]);

                swq.Web.Selected(ddlMonth, Request.QueryString["Month"]);
                swq.Web.Selected(ddlLessonType, Request.QueryString["LessonType"]);
                swq.Web.Selected(ddlLeState, Request.QueryString["LeStateID"]);
                swq.Web.Selected(ddlTeacher, Request.QueryString["TeacherID"]);
                swq.Web.Selected(ddlAssistant, Request.QueryString["AssistantID"]);
                Bind();
            }

            // A postback carrying the event argument "sxbind" rebinds the grid with the current
            // filters. Other arguments fall through with no action.
            string EvntArgment = Request.Params.Get(postEventArgumentID);
            if (!string.IsNullOrEmpty(EvntArgment))
            {
                switch (EvntArgment)
                {
                    case "sxbind":
                        Bind();
                        break;
                }
            }

        }

        private void Bind()
        {
            VirtualRecord record = new VirtualRecord();
            record.PageSize = 15;
            record.AllShow = false;
            record.PagerMode = PagerMode.NextPrev;
            // The today page is shown only when the URL has no page value, so following a pager
            // link turns it off.
            record.ShowTodayPage = string.IsNullOrEmpty(Request.QueryString["page"]);
            // Every dropdown value is parsed with int.Parse, so each list item needs a numeric
            // value or Bind throws.
            GridView1.DataSource = bind(record,int.Parse(ddlSchool.SelectedValue), int.Parse(ddlLessonType.SelectedValue), int.Parse(ddlLeState.SelectedValue), int.Parse(ddlYear.SelectedValue), int.Parse(ddlMonth.SelectedValue), int.Parse(ddlTeacher.SelectedValue),int.Parse(ddlAssistant.SelectedValue));
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(record);

        }

        private DataTable bind(VirtualRecord record,int SchoolID, int LessonType, int LeStateID, int Year, int Month,int TeacherID,int AssistantID)
        {
            using (OleDbConnection Conn = new OleDbConnection(db.ConnectionString))
            {
                Conn.Open();

                OleDbCommand Cmd = new OleDbCommand();
                Cmd.Connection = Conn;
                string Search = "";
                if (SchoolID > 0)
                {
                    // These conditions embed int values straight into the SQL text. Only the two
                    // dates below use OleDb parameters, added StartDate first to match their order
                    // in the text.
                    Search += swq.Data.And(Search) + "Class.SchoolID = " + SchoolID;
                }
                // LessonType and LeStateID use > -1, so 0 is a real filter value and -1 means any;
                // school, teacher and assistant treat 0 as any.
                if (LessonType > -1)
                {
                    Search += swq.Data.And(Search) + "LessonTime.LessonType = " + LessonType;
                }
                if (LeStateID > -1)
                {
                    Search += swq.Data.And(Search) + "LessonTime.LeStateID = " + LeStateID;
                }
                if (TeacherID > 0)
                {
                    Search += swq.Data.And(Search) + "LessonTime.TeacherID = " + TeacherID;
                }
                if (AssistantID > 0)
                {
                    Search += swq.Data.And(Search) + "LessonTime.AssistantID = " + AssistantID;
                }
                if (Year > 0 && Month > 0)
                {
                    DateTime st = new DateTime(int.Parse(ddlYear.SelectedValue), int.Parse(ddlMonth.SelectedValue), 1);
                    DateTime et = swq.Tools.GetMonthEnd(st);
                    // A lesson must start on or after the first of the month and end before
                    // midnight after et. A NULL EndDate never compares as less, so lessons with no
                    // end time drop out whenever a month is chosen.
                    Search += swq.Data.And(Search) + " LessonTime.StartDate >= @StartDate and LessonTime.EndDate < @EndDate";
                    Cmd.Parameters.Add("@StartDate", OleDbType.DBTimeStamp).Value = st.Date.ToString();
                    Cmd.Parameters.Add("@EndDate", OleDbType.DBTimeStamp).Value = et.AddDays(1).Date.ToString();
                }

                // The where clause works as an inner join, so a lesson without a matching class or
                // classroom is not listed; the newest start dates come first.
                string Sql = @"Select LessonTime.*,Classroom.ClassroomName,Class.ClassName 
                                from LessonTime,Class,Classroom 
                                where LessonTime.ClassID = Class.ClassID 
                                and LessonTime.ClassroomID = Classroom.ClassroomID " + (string.IsNullOrEmpty(Search) ? "" : " and " + Search) + " order by LessonTime.StartDate desc"; 
                Cmd.CommandText = Sql;
                DataTable tb = Pager.accRecord(Cmd, record);
                return tb;
            }
        }

        public string EndDate(object d)
        {
            // A missing end time is shown as "..."; otherwise only the 24-hour time is shown, such
            // as "14:05".
            if (Convert.IsDBNull(d))
            {
                return "...";
            }
            else
            {
                return Convert.ToDateTime(d).ToString("HH:mm");
            }
        }

        public string GetWeek(object d)
        {
            // Maps the day of week to a single character, Sunday first. A value that is not a
            // DateTime, such as DBNull, gives an empty string.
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
                }
            }
            return "";
        }
        protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            int i = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            Bind();
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
        }

        protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
        {
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow gr = GridView1.Rows[e.RowIndex];
            int LessonTimeID = Convert.ToInt32(GridView1.DataKeys[e.RowIndex].Value);
            // The two fee values are read from the first control in cells 11 and 12, so moving or
            // adding grid columns before them changes which values are read. Text that GetDecimal
            // cannot read is converted however that helper decides.
            bool Flage = db.LessonFee.UpdateLessonTimeTran(swq.Tools.GetDecimal(((TextBox)gr.Cells[11].Controls[0]).Text), swq.Tools.GetDecimal(((TextBox)gr.Cells[12].Controls[0]).Text), LessonTimeID);
            string LogInfo = string.Format("<员工>于<日期>编辑了{0}号课时提成。", LessonTimeID);
            // The log entry is written and edit mode left whatever UpdateLessonTimeTran returns.
            swq.Web.InsertSysLog(LogInfo, false, UserEvent.Update);
            GridView1.EditIndex = -1;
            Bind();
        }

        protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
        {
            // The new EditIndex only renders after the grid is bound again.
            GridView1.EditIndex = e.NewEditIndex;
            Bind();
        }

        protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
        {
        }
        protected void btnAddOneLessonTime_Click(object sender, EventArgs e)
        {
            // ClassID is parsed as int, so a missing value throws before the redirect. The current
            // path and query are URL-encoded so their own ? and & stay inside the single GetUrl
            // parameter.
            Response.Redirect("PostLessonTime.aspx?ClassID=" + int.Parse(Request.QueryString["ClassID"]) + "&GetUrl=" + Server.UrlEncode(Request.Url.PathAndQuery));
        }
        protected void btnSearch_Click(object sender, EventArgs e)
        {
            UrlParameters arguments = new UrlParameters();
            // Year, Month, lesson type and state are always written. School is added when an item
            // is selected, and teacher and assistant only when something other than "0" is chosen,
            // so Page_Load leaves those lists at their defaults otherwise.
            arguments.Add("Year", ddlYear.SelectedValue);
            arguments.Add("Month", ddlMonth.SelectedValue);
            arguments.Add("LessonType", ddlLessonType.SelectedValue);
            arguments.Add("LeStateID", ddlLeState.SelectedValue);

            if (ddlSchool.SelectedItem != null)
            {
                arguments.Add("SchoolID", ddlSchool.SelectedItem.Value);
            }

            if (ddlTeacher.SelectedValue != "0")
                arguments.Add("TeacherID", ddlTeacher.SelectedValue);
            if (ddlAssistant.SelectedValue != "0")
                arguments.Add("AssistantID", ddlAssistant.SelectedValue);
            arguments.Go();
        }
        protected void ddlTeacher_SelectedIndexChanged(object sender, EventArgs e)
        {

        }


    }
}
