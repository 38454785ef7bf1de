/*
 * Shows one teacher's lessons for a whole month in a two-row HTML table, with one column per day.
 * On the first request, Page_Load reads the school and date from the query string. It loads the
 * lessons that GetLessonTime returns for that month, school and signed-in user, and adds each
 * lesson to the LessonDay control in its day's cell. The three buttons do not redraw the table.
 * They pass the school and date on as query values through UrlParameters, which Page_Load reads on
 * a first request.
 */
using Rs = VELLEREN.SafeConverter;
namespace VELLEREN.Teacher
{
    //教师月课表
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using seltevio = VELLEREN.swq; using static VELLEREN.swq;

    public class TeacherTimeMonth : autoUserInfo
    {
        ArrayList al = new ArrayList();
        protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.DropDownList ddlSchool;
        protected System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected System.Web.UI.WebControls.Button btnShow;
        protected System.Web.UI.WebControls.Button btnUp;
        protected System.Web.UI.WebControls.Button btnDown;
        protected System.Web.UI.WebControls.Button Button1;
        protected System.Web.UI.HtmlControls.HtmlTable tab;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Both permission checks run on every request, postbacks included, before any content
            // is built.
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_查看我的课表);
            tbxDateAndTime.Enabled = true;

            seltevio.JScript.wpCalendar();

            // The table is built only on a first request. Each button handler passes the new
            // school and date on through UrlParameters instead.
            if (!IsPostBack)
            {
                this.ddlSchool.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetSchool(), Rs.Strings.所有校区);
                this.ddlSchool.DataBind();
                tbxDateAndTime.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
                if (Request.QueryString["SchoolID"] != null)
                {
                    // A SchoolID from the query string is applied only while the school list is
                    // enabled.
                    if (ddlSchool.Enabled)
                    {
                        seltevio.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                    }
                }

                //日期
                if (Request.QueryString["DateAndTime"] != null)
                {
                    // The date text is taken from the query string as is. DateTime.Parse below
                    // throws FormatException if it is not a date.
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                }
                else
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                }

                DateTime date = DateTime.Parse(tbxDateAndTime.Text);
                // d1 and d2 are the first and last days of the month that contains the chosen
                // date, whichever day was picked.
                DateTime d1 = new DateTime(date.Year, date.Month, 1);
                DateTime d2 = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));

                string StartDate = d1.ToString();
                // EndDate is pushed to 23:59:59 so that lessons on the last day fall inside the
                // range. For a 30-day month the range runs from day 1 at 00:00:00 to day 30 at
                // 23:59:59.
                string EndDate = d2.ToString("d") + " 23:59:59";


                HtmlTableRow tr1 = new HtmlTableRow();
                HtmlTableRow tr2 = new HtmlTableRow();
                var nDays = DateTime.DaysInMonth(date.Year, date.Month);

                List<UserCol.LessonDay> lds = new List<UserCol.LessonDay>();
                // The loop runs nDays + 1 times. Cell 0 holds the 时\日 column and cells 1 to nDays
                // hold the days, so a cell's index equals its day of the month. A 30-day month
                // gives 31 cells.
                for (int i = 0; i < nDays + 1; i++)
                {
                    HtmlTableCell td1 = new HtmlTableCell();
                    HtmlTableCell td2 = new HtmlTableCell();
                    if (i == 0)
                    {
                        td1.InnerHtml = "时\\日";
                        td1.Width = "40px";
                    }
                    else
                    {
                        // Day numbers are padded to two digits, so 7 becomes 07.
                        td1.InnerHtml = (i < 10 ? "0" + i : i.ToString());
                    }
                    tr1.Cells.Add(td1);

                    // Each cell gets its own LessonDay control. lds keeps them so they can be
                    // data-bound once all lessons have been added.
                    UserCol.LessonDay ld = (UserCol.LessonDay)this.Page.LoadControl("../UserCol/LessonDay.ascx");

                    ld.ID = "ld_" + i;
                    // Only the control in column 0 shows its title.
                    ld.TitleVisible = i == 0 ? true : false;
                    ld.Zoom = (decimal)0.5;
                    td2.Controls.Add(ld);
                    tr2.Cells.Add(td2);
                    lds.Add(ld);
                }
                // The rows go into tab before any lessons are read, because the loop below finds
                // each day's control through tab.Rows[1].
                tab.Rows.Add(tr1);
                tab.Rows.Add(tr2);

                // int.Parse requires the selected school value to be numeric.
                DataTable dt = VELLEREN.db.LessonTime.GetLessonTime(StartDate, EndDate,
                    int.Parse(ddlSchool.SelectedValue), this.UserInfo.UserID);
                foreach (DataRow dr in dt.Rows)
                {
                    // Only arguments {2} and {3} are used, giving start and end times such as
                    // 08:30~10:00.
                    string show = string.Format("{2}~{3}",
                                                    dr["ClassID"], dr["ClassName"],
                                                    ((DateTime)dr["StartDate"]).ToString("HH:mm"),
                                                    ((DateTime)dr["EndDate"]).ToString("HH:mm"),
                                                    dr["LeStateID"], dr["ClassroomName"], dr["TeacherName"], dr["Subject"]);
                    // span is the lesson length in whole minutes, so 08:30 to 10:00 gives 90.
                    var span = (int)((DateTime)dr["EndDate"] - (DateTime)dr["StartDate"]).TotalMinutes;
                    // Tooltip lines are joined with &#13;. A LessonType of 0 is labelled by Place
                    // (0 gives 补课(本), anything else 补课(他)), and any other type is labelled 正常.
                    var tip = "时间:" + show + "&#13;" +
                                 string.Format("班号:{0}&#13;班名:{1}&#13;讲师:{2}&#13;教室:{3}&#13;主题:{4}&#13;类型:{5}",
                                                    dr["ClassID"], dr["ClassName"],
                                                    dr["TeacherName"], dr["ClassroomName"], dr["Subject"],
                                                    ((int)dr["LessonType"]) == 0 ? (seltevio.Tools.GetInt(dr["Place"]) == 0 ? "补课(本)" : "补课(他)") : "正常");
                    // GetUrl carries the current path and query, URL-encoded, so the control panel
                    // receives the address of this month view.
                    string url = string.Format("../class/ClassControlPanel.aspx?ClassID={0}&LessonTimeID={1}" +
                                                    "&pageindex=2&action=attend&GetUrl={2}&module=3"
                                                    , dr["ClassID"], dr["LessonTimeID"], Server.UrlEncode(Request.Url.PathAndQuery));
                    // The cell in row 1 at the lesson's start day holds that day's control as
                    // Controls[0]. The item colour comes from GetColor, given the palette and the
                    // ClassID.
                    var colors = seltevio.Tools.GetColor();
                    ((UserCol.LessonDay)tab.Rows[1].Cells[((DateTime)dr["StartDate"]).Day].Controls[0])
                        .Items.Add("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;", tip, url, span, (DateTime)dr["StartDate"], seltevio.Tools.GetColor(colors, (int)dr["ClassID"]));
                }

                // DataBind runs only after every lesson has been added, so each control binds all
                // the items for its day.
                foreach (UserCol.LessonDay ld in lds)
                {
                    ld.DataBind();
                }
            }
        }

        protected void btnShow_Click(object sender, EventArgs e)
        {
            // Mode is sent empty, next to the chosen school and date.
            UrlParameters up = new UrlParameters();
            up.Add("SchoolID", ddlSchool.SelectedValue);
            up.Add("DateAndTime", tbxDateAndTime.Text);
            up.Add("Mode", "");
            up.Go();
        }

        protected void btnUp_Click(object sender, EventArgs e)
        {
            // AddMonths keeps the day where it can and clamps it otherwise, so the 31st moved back
            // into a 30-day month becomes the 30th. Page_Load uses only the month and year.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(-1).ToShortDateString();
            UrlParameters up = new UrlParameters();
            up.Add("SchoolID", ddlSchool.SelectedValue);
            up.Add("DateAndTime", tbxDateAndTime.Text);
            up.Add("Mode", "");
            up.Go();
        }

        protected void btnDown_Click(object sender, EventArgs e)
        {
            // Same steps as btnUp_Click, but one month forward.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(1).ToShortDateString();
            UrlParameters up = new UrlParameters();
            up.Add("SchoolID", ddlSchool.SelectedValue);
            up.Add("DateAndTime", tbxDateAndTime.Text);
            up.Add("Mode", "");
            up.Go();
        }
    }
}
