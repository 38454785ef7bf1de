/*
 * Draws a month calendar for one classroom: a header row of day numbers and a row of LessonDay
 * controls, one per day, into which each lesson of the month is placed as a colored block.
 * Everything is built in Page_Load on the first request only. The show, previous-month and
 * next-month buttons all redirect with SchoolID, DateAndTime and ClassroomID in the query string,
 * so the grid is rebuilt from those values. The classroom list is narrowed to the selected school
 * before the grid is built, and lessons are fetched for the whole month of the chosen date.
 */
using System;
using System.Data;
using System.Collections;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Drawing;

using VELLEREN.UserCol;
using static VELLEREN.swq;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Class
{
    public class ClassroomTimeMonth : autoUserInfo
    {
        ArrayList al = new ArrayList();
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected DropDownList ddlSchool;
        protected DropDownList ddlClassroom;
        protected SimpleCode SimpleCode1;
        protected Button btnShow;
        protected TextBox tbxDateAndTime;
        protected Button btnUp;
        protected Button btnDown;
        protected HtmlTable tab;

        /// <summary>
        /// Permission checks run first, on every request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // 权限验证
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_课程总表);
            tbxDateAndTime.Enabled = true;
            JScript.wpCalendar();
            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), Rs.Strings.所有校区);
                ddlSchool.DataBind();
                tbxDateAndTime.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                // A SchoolID from the query string is applied only when it is present and the
                // school list is enabled.
                if (Request.QueryString["SchoolID"] != null)
                    if (ddlSchool.Enabled) swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);

                // A missing DateAndTime defaults to today; whatever is placed here must parse as a
                // date, since DateTime.Parse is applied to it below.
                if (Request.QueryString["DateAndTime"] != null)
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                else
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();

                // The value "0" lists every classroom; any other value is parsed as an integer and
                // turned into a schoolid filter expression.
                if (ddlSchool.SelectedValue == "0")
                { ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), "", ""); }
                //根据校区来过滤教室
                else { ddlClassroom.DataSource = swq.Cache.Fill(swq.Cache.GetClassroom(), "schoolid = " + int.Parse(ddlSchool.SelectedValue), ""); }
                ddlClassroom.DataBind();
                swq.Web.Selected(ddlClassroom, Request.QueryString["ClassroomID"]);

                // Only the year and month of the chosen date matter. Example: 2024-02-17 gives a
                // first day of 2024-02-01 and an EndDate of 2024-02-29 23:59:59, so lessons late
                // on the last day are included.
                DateTime newTime = DateTime.Parse(tbxDateAndTime.Text);
                DateTime firstday = new DateTime(newTime.Year, newTime.Month, 1); //本月的第一天
                DateTime lastday = new DateTime(newTime.Year, newTime.Month, DateTime.DaysInMonth(newTime.Year, newTime.Month)); //本月的最后一天
                string StartDate = firstday.ToString();
                string EndDate = lastday.ToString("d") + " 23:59:59";

                HtmlTableRow tabRow = new HtmlTableRow();
                HtmlTableRow tabRowLesson = new HtmlTableRow();
                int iMonth = DateTime.DaysInMonth(newTime.Year, newTime.Month);
                List<UserCol.LessonDay> lstlesson = new List<LessonDay>();
                // The loop runs one more time than the month has days: cell 0 is the corner label
                // and cells 1 to N are days, so a lesson's day of month is also its cell index. A
                // 30-day month makes 31 cells per row.
                for (int i = 0; i < iMonth + 1; i++)
                {
                    HtmlTableCell tabcell = new HtmlTableCell();
                    HtmlTableCell tabcellLessonTime = new HtmlTableCell();
                    if (i == 0)
                    {
                        tabcell.InnerHtml = "时\\日";
                        tabcell.Width = "40px";//第一列宽度
                    }
                    else
                    {
                        tabcell.InnerHtml = i < 10 ? "0" + i : i.ToString();
                    }
                    tabRow.Cells.Add(tabcell);

                    // Each cell gets its own LessonDay with a unique ID, and only the first column
                    // shows the time title; the list keeps them all for the DataBind pass.
                    LessonDay lesson = (LessonDay)Page.LoadControl("../UserCol/LessonDay.ascx");
                    lesson.ID = "ld_" + i;
                    lesson.TitleVisible = i == 0 ? true : false;
                    lesson.Zoom = 0.5M;
                    tabcellLessonTime.Controls.Add(lesson);
                    tabRowLesson.Cells.Add(tabcellLessonTime);
                    lstlesson.Add(lesson);
                }
                // Row 0 holds the day numbers and row 1 the lesson controls; lessons are placed
                // using these row indexes.
                tab.Rows.Add(tabRow);
                tab.Rows.Add(tabRowLesson);
                // With no classroom selected, the empty grid is shown and no lessons are loaded or
                // bound.
                if (ddlClassroom.SelectedItem == null) return;
                DataTable dtLessonTime = db.LessonTime.GetLessonTime(StartDate, EndDate, int.Parse(ddlSchool.SelectedValue), 0, int.Parse(ddlClassroom.SelectedValue));
                foreach (DataRow r in dtLessonTime.Rows)
                {
                    // Only the third and fourth format arguments are used, so title is the
                    // start~end time in HH:mm.
                    string title = string.Format("{2}~{3}", r["ClassID"], r["ClassName"], ((DateTime)r["StartDate"]).ToString("HH:mm"), ((DateTime)r["EndDate"]).ToString("HH:mm"), r["LeStateID"], r["ClassroomName"], r["ClassroomName"], r["Subject"]);
                    // Block height is the lesson length in minutes, for example 09:00 to 10:30
                    // gives 90.
                    int height = (int)((DateTime)r["EndDate"] - (DateTime)r["StartDate"]).TotalMinutes;
                    // &#13; breaks lines in the tooltip. LessonType 0 is a make-up lesson, and
                    // Place 0 versus other values picks the label.
                    string mes = "时间:" + title + "&#13;" + string.Format("班号:{0}&#13;班名:{1}&#13;讲师:{2}&#13;教室:{3}&#13;主题:{4}&#13;类型:{5}"
                        , r["ClassID"]
                        , Server.HtmlEncode(Convert.ToString(r["ClassName"]))
                        , Server.HtmlEncode(Convert.ToString(r["TeacherName"]))
                        , Server.HtmlEncode(Convert.ToString(r["ClassroomName"]))
                        , Server.HtmlEncode(Convert.ToString(r["Subject"]))
                        , (int)r["LessonType"] == 0 ? (swq.Tools.GetInt(r["Place"]) == 0 ? "补课(本)" : "补课(他)") : "正常"
                        );
                    // The link opens the class panel on this lesson's attendance page and passes
                    // the current path and query, encoded, as GetUrl.
                    string url = string.Format("ClassControlPanel.aspx?ClassID={0}&LessonTimeID={1}&pageindex=2&action=attend&GetUrl={2}"
                        , r["ClassID"]
                        , r["LessonTimeID"]
                        , Server.UrlEncode(Request.Url.PathAndQuery)
                        );
                    // The block goes into Rows[1].Cells[day].Controls[0], which is the LessonDay
                    // added in the loop. Its color is chosen from swq.Tools.GetColor's list using
                    // the ClassID.
                    List<Color> color = swq.Tools.GetColor();

                    ((LessonDay)tab.Rows[1].Cells[((DateTime)r["StartDate"]).Day].Controls[0])
                        .Items.Add("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;", mes, url, height, (DateTime)r["StartDate"], 
                        swq.Tools.GetColor(color, (int)r["ClassID"])  );

                }
                // The controls are bound only after every lesson has been added.
                foreach (LessonDay l in lstlesson)
                {
                    l.DataBind();
                }

            }
        }

        /// <summary>
        /// Mode is always sent empty from this page.
        /// </summary>
        protected void btnShow_Click(object sender, EventArgs e)
        {
            UrlParameters p = new UrlParameters();
            p.Add("SchoolID", ddlSchool.SelectedValue);
            p.Add("DateAndTime", tbxDateAndTime.Text);
            p.Add("ClassroomID", ddlClassroom.SelectedValue);
            p.Add("Mode", "");
            p.Go();
        }

        /// <summary>
        /// Moves the date back one month before redirecting. AddMonths clamps the day, so 31 March
        /// becomes 28 or 29 February; this does no harm because only the year and month are used.
        /// </summary>
        protected void btnUp_Click(object sender, EventArgs e)
        {

            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(-1).ToShortDateString();
            UrlParameters p = new UrlParameters();
            p.Add("SchoolID", ddlSchool.SelectedValue);
            p.Add("DateAndTime", tbxDateAndTime.Text);
            p.Add("ClassroomID", ddlClassroom.SelectedValue);
            p.Add("Mode", "");
            p.Go();
        }

        /// <summary>
        /// Moves the date one month forward and redirects, with the same day clamping as the
        /// previous-month button.
        /// </summary>
        protected void btnDown_Click(object sender, EventArgs e)
        {

            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(1).ToShortDateString();
            UrlParameters p = new UrlParameters();
            p.Add("SchoolID", ddlSchool.SelectedValue);
            p.Add("DateAndTime", tbxDateAndTime.Text);
            p.Add("ClassroomID", ddlClassroom.SelectedValue);
            p.Add("Mode", "");
            p.Go();
        }
    }
}
