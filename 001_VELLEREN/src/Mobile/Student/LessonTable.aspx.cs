/*
 * Renders one month of a student's lessons as an HTML calendar of whole Monday-to-Sunday weeks,
 * marking lesson days, today and days outside the month. Without StuClassID it shows the class
 * schedule, and lesson days link to LessonDay.aspx. With StuClassID it shows one-to-one lessons,
 * and the coming days within swq.AppointDay link to BookLessonDay.aspx. The month comes from the
 * DateAndTime query value and is kept in tbxDateAndTime. The links and buttons each rebuild the
 * query with a new DateAndTime, so changing month loads the page again.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Web.Security;
using System.Xml.Serialization;
using VELLEREN;
using VELLEREN.Mobile;

namespace VELLEREN.Mobile.Student
{
    public partial class LessonTable : autoStudentInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The __mt_yue script flag tells client script which mode is shown. It is set on every
            // request, postbacks included.
            if (!string.IsNullOrEmpty(Request.QueryString["StuClassID"]))
                swq.JScript.AddJs("_mt_yk", "var __mt_yue = true;");
            else
                swq.JScript.AddJs("_mt_yk", "var __mt_yue = false;");

            labName.Text = StuInfo.StudentName;
            // The photo is applied on every request, so view state for it is turned off.
            face.Style.Add("background-image", "url('" + base64Face() + "');");
            face.EnableViewState = false;
            labSchoolName.Text = swq.SchoolName;
            UrlParameters urlp;
            string next;
            string pre;
            if (!IsPostBack)
            {
                #region 课表
                // In one-to-one mode the StuClass row supplies the ClassID. That class's name,
                // course and teacher are stored in ViewState for the month title.
                if (!string.IsNullOrEmpty(Request.QueryString["StuClassID"]))
                {
                    int classid = (int)db.GetValue("StuClass", "ClassID", "StuClassID", int.Parse(Request.QueryString["StuClassID"]));
                    DataTable tab_class = db.Class.GetClass(classid);
                    // Rows[0] needs GetClass to return at least one row for that ClassID.
                    ViewState["ClassName"] = tab_class.Rows[0]["ClassName"];
                    ViewState["CourseName"] = tab_class.Rows[0]["CourseName"];
                    ViewState["TeacherName"] = tab_class.Rows[0]["TeacherName"];
                }

                // showmonth holds only the month number. Each cell's month is compared with it to
                // mark leading and trailing days from neighbouring months.
                int showmonth = 0;  //显示的月份
                if (Request.QueryString["DateAndTime"] != null)
                {
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                    // In class mode ViewState has no ClassName, so the title is only the year and
                    // month.
                    labMonth.Text = DateTime.Parse(Request.QueryString["DateAndTime"]).ToString("yyyy年M月") + " " + (ViewState["ClassName"] == null ? "" : string.Format("班级：{0}课表", ViewState["ClassName"], ViewState["TeacherName"]));
                    showmonth = DateTime.Parse(Request.QueryString["DateAndTime"]).Month;
                }
                else
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                    labMonth.Text = cDateTime.Now.ToString("yyyy年M月") + " " + (ViewState["ClassName"] == null ? "" : string.Format("班级：{0}课表", ViewState["ClassName"], ViewState["TeacherName"]));
                    showmonth = cDateTime.Now.Month;
                }
                // Both branches end here with a single date to build the grid around.
                DateTime t = DateTime.Parse(tbxDateAndTime.Text);

                DateTime firstday = new DateTime(t.Year, t.Month, 1);
                DateTime lastday = new DateTime(t.Year, t.Month, DateTime.DaysInMonth(t.Year, t.Month));

                //这月的周一
                DateTime firstweek = swq.Tools.GetSunday(firstday.AddDays(-1)).AddDays(1);
                // firstweek is the day after the Sunday that GetSunday returns for the day before
                // the 1st, which makes it the Monday on or before the 1st. lastweek is moved
                // forward a week unless GetSunday of the last day is that day itself, so the grid
                // ends on a Sunday. Example: a 31-day month that starts on a Wednesday gives 2 +
                // 31 + 2 = 35 cells, which is five rows.
                DateTime lastweek = swq.Tools.GetSunday(lastday);
                if (lastweek != lastday)
                {
                    lastweek = lastweek.AddDays(7);
                }

                DataTable tab_lessontime = null;
                bool targeted = false;
                // Both queries span firstweek to the end of lastweek's day, so days shown from
                // neighbouring months also get lesson counts.
                if (string.IsNullOrEmpty(Request.QueryString["StuClassID"]))
                {
                    //班级课表
                    targeted = false;
                    tab_lessontime = db.LessonTime.GetLessonTime_fast(firstweek.ToString(), lastweek.ToString("d") + " 23:59:59", StuInfo.StudentID);
                }
                else
                {
                    //一对一课表
                    targeted = true;
                    tab_lessontime = db.LessonTime.GetLessonTime_fast_forStuClass(firstweek.ToString(), lastweek.ToString("d") + " 23:59:59", StuInfo.StudentID, int.Parse(Request.QueryString["StuClassID"]));
                }

                StringBuilder tab = new StringBuilder();

                // xh counts the cells drawn. Every seventh cell starts a new row, and because the
                // grid starts on a Monday the columns match the 周一 to 周日 header.
                int xh = 0;
                DateTime tempdate = firstweek;
                tab.AppendLine("<table style=\"width:100%;\" class=\"mt-table-s\"><tr><td>周一</td><td>周二</td><td>周三</td><td>周四</td><td>周五</td><td>周六</td><td>周日</td></tr><tr>");
                while (tempdate <= lastweek)
                {
                    if (xh > 0 && xh % 7 == 0)
                    {
                        tab.AppendLine("</tr><tr>");
                    }
                    // Lessons are picked by start time in the half-open range from midnight of
                    // this day to midnight of the next.
                    DataRow[] drs = tab_lessontime.Select(string.Format("StartDate >= '{0}' and StartDate < '{1}'", tempdate.Date, tempdate.Date.AddDays(1)));
                    #region
                    int lessonCount = drs.Length;
                    string click = "";
                    string calendar_day = "calendar_day";
                    if (showmonth != tempdate.Month)
                    {
                        calendar_day = "calendar_day notmonth";
                    }
                    // The count badge appears whenever there are lessons, even on days from a
                    // neighbouring month.
                    string striking = lessonCount == 0 ? "" : "<div class='calendar_day_striking'>" + lessonCount + "</div>";
                    if (lessonCount > 0)
                    {
                        // Only lesson days inside the shown month get the highlight class.
                        if (showmonth == tempdate.Month)
                        {
                            calendar_day += " calendar_day_lesson";
                        }
                        if (!targeted)
                        {
                            // The day is passed URL-encoded, together with the current path and
                            // query as geturl.
                            click = " onclick=\"window.location='LessonDay.aspx?today={0}&geturl={1}';\" ";
                            click = string.Format(click, System.Web.HttpUtility.UrlEncode(tempdate.Date.ToString()), swq.Web.PathAndQuery());
                        }
                    }

                    if (tempdate.Date == cDateTime.Now.Date)
                    {
                        calendar_day += " calendar_today";
                    }

                    if (targeted)
                    {
                        // In one-to-one mode the link depends on the date, not on lessons.
                        // Example: with AppointDay 7, today is excluded and the next seven days
                        // are bookable.
                        if (tempdate.Date > cDateTime.Now.Date && tempdate.Date <= cDateTime.Now.Date.AddDays(swq.AppointDay))
                        {
                            click = " onclick=\"window.location='BookLessonDay.aspx?today={0}&StuClassID={1}&geturl={2}';\" ";
                            click = string.Format(click, System.Web.HttpUtility.UrlEncode(tempdate.Date.ToString()), Request.QueryString["StuClassID"], swq.Web.PathAndQuery());
                            calendar_day += " calendar_mingday";
                        }

                    }

                    tab.Append("<td class='" + calendar_day + "'" + click + ">" + tempdate.Day + striking + "</td>");
                    #endregion
                    tempdate = tempdate.AddDays(1);
                    xh++;
                }

                // lastweek is a Sunday, so the last row is always full before the table closes.
                tab.AppendLine("</tr></table>");
                litContent.Text = tab.ToString();
                #endregion
            }



            #region 导航条

            // The three links are rebuilt on every request, postbacks included, from the current
            // date or from tbxDateAndTime. Mode is always sent empty.
            urlp = new UrlParameters();
            urlp.Add("DateAndTime", cDateTime.Now.ToString());
            urlp.Add("StuClassID", Request.QueryString["StuClassID"]);
            urlp.Add("GetUrl", Request.QueryString["GetUrl"]);
            urlp.Add("Mode", "");
            hlkShow.NavigateUrl = urlp.Query();

            // AddMonths keeps the day within range, so stepping back one month from the 31st into
            // a 30-day month lands on the 30th.
            pre = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(-1).ToShortDateString();
            urlp = new UrlParameters();
            urlp.Add("DateAndTime", pre);
            urlp.Add("StuClassID", Request.QueryString["StuClassID"]);
            urlp.Add("GetUrl", Request.QueryString["GetUrl"]);
            urlp.Add("Mode", "");
            hlkUp.NavigateUrl = urlp.Query();

            next = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(1).ToShortDateString();
            urlp = new UrlParameters();
            urlp.Add("DateAndTime", next);
            urlp.Add("StuClassID", Request.QueryString["StuClassID"]);
            urlp.Add("GetUrl", Request.QueryString["GetUrl"]);
            urlp.Add("Mode", "");
            hlkDown.NavigateUrl = urlp.Query();
            #endregion
        }

        ArrayList al = new ArrayList();
        /// <summary>
        /// Each button builds the same query as its matching link and hands it to Go.
        /// </summary>
        protected void btnShow_Click(object sender, EventArgs e)
        {
            UrlParameters urlp = new UrlParameters();
            urlp.Add("DateAndTime", cDateTime.Now.ToString());
            urlp.Add("StuClassID", Request.QueryString["StuClassID"]);
            urlp.Add("GetUrl", Request.QueryString["GetUrl"]);
            urlp.Add("Mode", "");
            urlp.Go();
        }
        protected void btnUp_Click(object sender, EventArgs e)
        {
            // The new month is written into the text box first, and the query takes its
            // DateAndTime from there.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(-1).ToShortDateString();
            UrlParameters urlp = new UrlParameters();
            urlp.Add("DateAndTime", tbxDateAndTime.Text);
            urlp.Add("StuClassID", Request.QueryString["StuClassID"]);
            urlp.Add("GetUrl", Request.QueryString["GetUrl"]);
            urlp.Add("Mode", "");
            urlp.Go();
        }
        protected void btnDown_Click(object sender, EventArgs e)
        {
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(1).ToShortDateString();
            UrlParameters urlp = new UrlParameters();
            urlp.Add("DateAndTime", tbxDateAndTime.Text);
            urlp.Add("StuClassID", Request.QueryString["StuClassID"]);
            urlp.Add("GetUrl", Request.QueryString["GetUrl"]);
            urlp.Add("Mode", "");
            urlp.Go();
        }
    }
}
