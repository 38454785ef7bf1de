/*
 * Draws the signed-in user's lessons for one month as an HTML calendar of whole weeks, with Monday
 * first. On the first load, the month comes from the DateAndTime query string or from
 * cDateTime.Now. One table covering the whole grid is fetched, and each day cell counts its rows
 * by filtering that table in memory. Days with lessons get a click handler that opens
 * LessonDay.aspx for that day. The three buttons pass a new DateAndTime through UrlParameters, and
 * the grid is built only when the page is not posted back.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using VELLEREN.Mobile.User_Col;
using VELLEREN.Kernel;

namespace VELLEREN.Mobile.Teacher
{
    public partial class LessonTable : m.autoUserInfo
    {
        private ArrayList al = new ArrayList();
        protected void Page_Load(object sender, EventArgs e)
        {
            col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.laoshi;
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_查看我的课表);
            if (!IsPostBack)
            {
                // selectedmonth holds only the month number; it dims days of neighbouring months
                // and limits the lesson highlight.
                int selectedmonth = 0;
                if (Request.QueryString["DateAndTime"] != null)
                {
                    tbxDateAndTime.Text = Request.QueryString["DateAndTime"];
                    labMonth.Text = DateTime.Parse(Request.QueryString["DateAndTime"]).ToString("yyyy年M月");
                    DateTime t = DateTime.Parse(Request.QueryString["DateAndTime"]);
                    selectedmonth = t.Month;
                }
                else
                {
                    tbxDateAndTime.Text = cDateTime.Now.ToShortDateString();
                    labMonth.Text = cDateTime.Now.ToString("yyyy年M月");
                    DateTime t = cDateTime.Now;
                    selectedmonth = t.Month;
                }
                // tbxDateAndTime.Text is parsed back so both branches feed the same grid math. The
                // box also keeps the date that the month buttons shift.
                DateTime current = DateTime.Parse(tbxDateAndTime.Text);
                DateTime firstDay = new DateTime(current.Year, current.Month, 1);
                DateTime lastDay = new DateTime(current.Year, current.Month, DateTime.DaysInMonth(current.Year, current.Month));
                // The grid starts on the day after the Sunday found for the day before the 1st,
                // which matches the header row beginning with 周一.
                DateTime beginDay = swq.Tools.GetSunday(firstDay.AddDays(-1));
                DateTime startDay = beginDay.AddDays(1);
                DateTime endDay = swq.Tools.GetSunday(lastDay);
                // When the Sunday found for the last day is not that day itself, a week is added
                // so the final row runs past the month end.
                if (endDay != lastDay)
                {
                    endDay = endDay.AddDays(7);
                }
                // The end bound gets 23:59:59 so lessons on the last grid day are included; this
                // one query serves every cell.
                DataTable dt = db.LessonTime.GetLessonTime_fast(startDay.ToString(), endDay.ToString("d") + " 23:59:59", UserInfo.SchoolID, UserInfo.UserID);
                StringBuilder sb = new StringBuilder();
                int i = 0;
                //列标记
                DateTime tempday = startDay;
                sb.AppendLine(@"<table style=""width:100%;"" class=""mt-table-s""><tr><td>周一</td><td>周二</td><td>周三</td><td>周四</td><td>周五</td><td>周六</td><td>周日</td></tr><tr>");

                while (tempday <= endDay)
                {
                    // i counts cells. At 7, 14 and so on, the current row is closed and a new one
                    // opened, which gives seven cells per row.
                    if (i > 0 && i % 7 == 0)
                    {
                        sb.AppendLine("</tr><tr>");
                    }
                    // Each cell keeps rows whose StartDate falls from that day's midnight up to,
                    // but not including, the next midnight.
                    string filt = string.Format("StartDate >= '{0}' and StartDate < '{1}'", tempday.Date.ToString(),   //过滤数据集
                        tempday.Date.AddDays(1).ToString());
                    DataRow[] drs = dt.Select(filt);
                    int count = drs.Length;
                    string url = "";
                    string tdclass = "calendar_day";
                    // Days outside the selected month are styled notmonth and never get
                    // calendar_day_lesson, though they still show their count and link.
                    if (!(selectedmonth == tempday.Month))
                    {
                        tdclass = "calendar_day notmonth";
                    }
                    string strCount = (count == 0) ? "" : string.Format("<div class='calendar_day_striking'>{0}</div>", count);
                    if (count > 0)
                    {

                        if (selectedmonth == tempday.Month)
                        {
                            tdclass += " calendar_day_lesson";
                        }
                        // The day is URL-encoded into the today parameter that LessonDay.aspx
                        // parses, and geturl carries the current path and query.
                        url = string.Format(" onclick=\"window.location='LessonDay.aspx?today={0}&geturl={1}';\" ",
                            HttpUtility.UrlEncode(tempday.Date.ToString()), swq.Web.PathAndQuery());
                    }
                    // Today's cell is marked whatever month is shown.
                    if (tempday.Date == cDateTime.Now.Date)
                    {
                        tdclass += " calendar_today";
                    }
                    //列数据
                    sb.Append(string.Concat("<td class='", tdclass, "'", url, ">", tempday.Day, strCount, "</td>"));

                    tempday = tempday.AddDays(1);
                    i++;
                }
                //列尾
                sb.AppendLine("</tr></table>");

                litContent.Text = sb.ToString();
            }
        }
        protected void btnShow_Click(object sender, EventArgs e)
        {
            // Returns to the current month by passing the current time as DateAndTime.
            UrlParameters url = new UrlParameters();
            url.Add("DateAndTime", cDateTime.Now.ToString());
            url.Add("Mode", "");
            url.Go();
        }
        protected void btnUp_Click(object sender, EventArgs e)
        {
            // AddMonths clamps the day, so the 31st steps to the last day of a shorter month. Only
            // the month matters to the grid.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(-1).ToShortDateString();
            UrlParameters url = new UrlParameters();
            url.Add("DateAndTime", tbxDateAndTime.Text);
            url.Add("Mode", "");
            url.Go();
        }

        protected void btnDown_Click(object sender, EventArgs e)
        {
            // Same as btnUp_Click, one month forward.
            tbxDateAndTime.Text = Convert.ToDateTime(tbxDateAndTime.Text).AddMonths(1).ToShortDateString();
            UrlParameters url = new UrlParameters();
            url.Add("DateAndTime", tbxDateAndTime.Text);
            url.Add("Mode", "");
            url.Go();
        }
    }
}
